/*
 * On POST api/Sale, builds a sale service from the posted request and returns the master data it
 * reads.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Service.Implementation.Sale;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Sale")]
    public class SaleController : AuthBaseController
    {
        [HttpPost]
        [Route("")]
        public MasterDataModel Read(RequestBase req)
        {
            // The service takes the request in its constructor, so a new one is built for each
            // call, with both flags false and the number 0.
            var ser = new SaleService(req, false, false, 0);
            return ser.Read();
        }
    }
}
