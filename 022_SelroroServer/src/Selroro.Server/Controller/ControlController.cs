/*
 * Accepts a posted control request on the Version route and returns whatever
 * ControlService.Process yields.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Service.Implementation.License;

namespace Selroro.Server.Controller
{
    [System.Web.Mvc.RoutePrefix("api/Control")]
    public class ControlController : AuthBaseController
    {
        private readonly ControlService _controlService = new ControlService();

        [System.Web.Mvc.HttpPost]
        [System.Web.Mvc.Route("Version")]
        public object Version(ControlRequest req)
        {
            return _controlService.Process(req);
        }
    }
}
