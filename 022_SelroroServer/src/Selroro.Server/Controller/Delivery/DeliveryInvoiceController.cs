/*
 * Receives a posted invoice on the delivery invoice route and passes it unchanged to the delivery
 * order service, returning that service's customer response.
 */
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Middleware;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Service.Model.Invoice;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [System.Web.Http.RoutePrefix("api/v3/delivery/invoice")]
    public class DeliveryInvoiceController : BaseController
    {
        private readonly DeliveryOrderService _deliveryOrderService = new DeliveryOrderService();

        [DeliveryBasicAuth]
        [System.Web.Http.Route]
        [System.Web.Http.HttpPost]
        public CustomerResponseModel Process(InvoiceModel invoice)
        {
            // There is no try/catch here, so any exception from the service leaves through the Web
            // API pipeline instead of becoming a response model.
            return _deliveryOrderService.Process(invoice);
        }
    }
}
