/*
 * Serves a hidden GET endpoint that fetches one delivery customer by a fixed id through
 * DeliveryCustomerService and returns it. On failure it returns the exception text instead.
 */
using System;
using System.Web.Http;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Service.Model.Customer;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [RoutePrefix("api/v3/delivery/test")]
    public class DeliveryTestController : BaseController
    {
        private readonly DeliveryCustomerService _customerService = new DeliveryCustomerService();

        public DeliveryTestController()
        {
        }

        [Route("")]
        [HttpGet]
        public object Test()
        {
            try
            {
                var customer = _customerService.Get(3);
                return customer;
            }
            catch (Exception e)
            {
                // Every exception is caught, and its full ToString text, stack trace included,
                // becomes the response body with no error status.
                return e.ToString();
            }
        }
    }
}
