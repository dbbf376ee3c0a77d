/*
 * Provides a GET endpoint that throws on every call, with a message saying it tests Sentry, so it
 * never returns a result.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QRCoder;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Utils;
using System;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class TestController : BaseController
    {
        [Route("api/test")]
        [HttpGet]
        public object Get()
        {
            throw new Exception("this is to test sentry");
        }
    }
}
