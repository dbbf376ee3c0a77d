/*
 * Root controller base that adds API-controller behaviour and the named "MyPolicy" CORS policy.
 */
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

namespace Selroro.Server.Controllers.Abstract;

[ApiController, EnableCors("MyPolicy")]
public class BaseController : ControllerBase
{
}
