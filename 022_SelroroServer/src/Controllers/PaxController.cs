/*
 * Handles GET api/Pax by returning the PaxCapacityModels collection from PaxCapacityService.Read,
 * unchanged by the controller.
 */
using System.Net.Http;
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Kitchen;
using Selroro.Server.Service.Implementation.Layout.Pax;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Pax")]
    public class PaxController : AuthBaseController
    {
        private readonly PaxCapacityService _service = new PaxCapacityService();

        public PaxController()
        {
        }

        [Route("")]
        [HttpGet]
        public PaxCapacityModels Read()
        {
            var readAll = _service.Read();
            return readAll;
        }
    }
}
