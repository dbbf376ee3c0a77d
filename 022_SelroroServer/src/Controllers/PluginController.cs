/*
 * Handles GET api/plugin by returning the result of PluginService.Read.
 */
using System;
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Utils;
using ServiceStack.OrmLite;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/plugin")]
    public class PluginController : BaseController
    {
        private readonly PluginService _service = new PluginService();

        public PluginController()
        {
             
        }

        [Route("")]
        [HttpGet]
        public object Read()
        {
            object data = null;

            try
            {
                data = _service.Read();
            }
            catch (Exception ex)
            {
                Log._logger.Error(ex);
                // A first failure is logged and Read is tried exactly once more; if that call
                // throws too, the exception leaves the action unhandled.
                data = _service.Read();

            }
            return data;
        }
    }
}
