/*
 * Serves POST api/v3/delivery/Auth, hidden from the API explorer, by passing the request to
 * DeliveryAuthService and returning its CustomerResponseModel.
 */
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Utils;
using System;
using System.Net.Http;
using System.Web.Http;

namespace Selroro.Server.Controller.Delivery
{
    [RoutePrefix("api/v3/delivery/Auth")]
    [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
    public class DeliveryAuthController : Abstract.BaseController
    {

        private readonly DeliveryAuthService authService = new DeliveryAuthService();

        [Route("")]
        [HttpPost]
        public Domain.Enum.Response.CustomerResponseModel Process(Domain.Enum.Request.DeliveryAuthRequestModel req)
        {
            try
            {
                return authService.Process(req);
            }catch(Exception ex)
            {
                // A failure is logged and turned into an Error response carrying the full
                // exception text, so the client still gets a response model rather than an HTTP
                // error.
                Log._logger.Error(ex);
                return new Domain.Enum.Response.CustomerResponseModel(Domain.Enum.Response.CustomerResponseStatus.Error, ex.ToString());
            }
        }
    }
}
