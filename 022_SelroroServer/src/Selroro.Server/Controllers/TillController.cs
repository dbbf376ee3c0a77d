/*
 * Accepts till operations through a single POST endpoint. It passes the till model to the
 * operation manager and returns that manager's integer result unchanged. The controller derives
 * from AuthBaseController and catches no exceptions.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service;
using Sentry;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class TillController : AuthBaseController
    {
        private readonly OperationManager _operationManager;
        public TillController(OperationManager operationManager)
        {
            _operationManager = operationManager;
        }
        [Route("api/till")]
        [HttpPost]
        public int Post(TillModel model)
        {
            return _operationManager.ProcessTill(model);
        }


    }
}
