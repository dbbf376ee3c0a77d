/*
 * Registers a delivery customer: a POST to the delivery register route passes the request to the
 * delivery customer service's Register and returns its customer response.
 */
using System;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [System.Web.Http.RoutePrefix("api/v3/delivery/register")]
    public class DeliveryRegisterController : BaseController
    {
        private readonly DeliveryCustomerService _deliveryCustomerService = new DeliveryCustomerService();

        [System.Web.Http.Route]
        [System.Web.Http.HttpPost]
        public CustomerResponseModel Post(DeliveryRegisterRequestModel req)
        {
            try
            {
                return _deliveryCustomerService.Register(req);
            }
            catch (Exception e)
            {
                // The exception is logged and replaced with a response model carrying Error
                // status, so the client sees a failed registration rather than a server fault.
                Log._logger.Error(e);
                return new CustomerResponseModel(CustomerResponseStatus.Error);
            }
        }
    }
}
