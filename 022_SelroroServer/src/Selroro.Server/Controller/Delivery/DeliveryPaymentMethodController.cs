/*
 * Lists payment methods for delivery clients on a GET to the delivery payment method route,
 * returning whatever the payment method service's Read with false yields.
 */
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [System.Web.Http.RoutePrefix("api/v3/delivery/payment")]
    public class DeliveryPaymentMethodController : BaseController
    {
        private readonly PaymentMethodService _paymentMethodService = new PaymentMethodService();

        [System.Web.Http.Route("method")]
        [System.Web.Http.HttpGet]
        public PaymentMethodModels Read()
        {
            // Exceptions from the service are not caught here.
            var res = _paymentMethodService.Read(false);

            return res;
        }
    }
}
