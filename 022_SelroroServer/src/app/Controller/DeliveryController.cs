/*
 * Processes, lists and fetches invoice deliveries and triggers a hub push. POST hands the model to
 * DeliveryProcessService and returns its int result. The GET routes read through
 * InvoiceDeliveryService, and Sync calls HubProcessor.PushDelivery.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Model.Invoice;
using Selroro.Server.Socket;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Delivery")]
    public class DeliveryController : AuthBaseController
    {
        private readonly DeliveryProcessService _processService = new DeliveryProcessService();
        private readonly InvoiceDeliveryService _invoiceDeliveryService = new InvoiceDeliveryService();


        public DeliveryController()
        {
        }

        [HttpPost]
        [Route("")]
        public int Process(InvoiceDeliveryModel m)
        {
            var response = _processService.Process(m);

            return response;
        }

        [Route("")]
        [HttpGet]
        public InvoiceDeliveryModels ReadAll()
        {
            var response = _invoiceDeliveryService.Read();
            return response;
        }

        [Route("{id}")]
        [HttpGet]
        public InvoiceDeliveryModel Read(string id)
        {
            // The route id arrives as a string, so "12" reads record 12, while "abc" makes
            // int.Parse throw FormatException before any service call.
            var response = _invoiceDeliveryService.Read(int.Parse(id));
            return response;
        }

        [HttpGet]
        [Route("Sync")]
        public int Sync()
        {
            HubProcessor.PushDelivery();
            // Always returns 1 once PushDelivery returns; the value carries no count or status.
            return 1;
        }
    }
}
