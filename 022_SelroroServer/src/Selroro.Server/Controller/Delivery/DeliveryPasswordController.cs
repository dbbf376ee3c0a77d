/*
 * Takes a delivery password request on a POST to the delivery password route and forwards it to
 * the delivery customer password service, returning that service's customer response.
 */
using System;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    
    [System.Web.Http.RoutePrefix("api/v3/delivery/password")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class DeliveryPasswordController : BaseController
    {
        private readonly DeliveryCustomerPasswordService _deliveryCustomerPasswordService = new DeliveryCustomerPasswordService();

        [System.Web.Http.Route]
        [System.Web.Http.HttpPost]
        public CustomerResponseModel Process(DeliveryPasswordRequestModel req)
        {
            try
            {
                return _deliveryCustomerPasswordService.Process(req);
            }
            catch (Exception e)
            {
                // Any exception is logged and turned into a response model with Error status, so
                // callers always get a model back rather than a server fault.
                Log._logger.Error(e);
                return new CustomerResponseModel(CustomerResponseStatus.Error);
            }
           
        }
    }
}
