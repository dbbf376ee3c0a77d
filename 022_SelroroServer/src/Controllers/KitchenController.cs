/*
 * Serves kitchen data under api/kitchen to authenticated callers: POST itemizeds hands a list of
 * invoice line items to KitchenService.Select and returns its result, while GET invoices returns
 * whatever InvoiceService.ReadAllKitchenInvoices yields.
 */
using System.Collections.Generic;
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Kitchen;
using Selroro.Server.Service.Model.Invoice;

namespace Selroro.Server.Controller
{
     [RoutePrefix("api/kitchen")]
    public class KitchenController : AuthBaseController
    {
        private readonly KitchenService _service = new KitchenService();

        private readonly InvoiceService _invoice = new InvoiceService();

        public KitchenController()
        {
        }

        [HttpPost]
        [Route("itemizeds")]
        public List<InvoiceItemizedBase> Select(List<InvoiceItemizedBase> itemized_list)
        {
            return _service.Select(itemized_list);
        } 

        [HttpGet]
        [Route("invoices")]
        public List<InvoiceModel> GetAllKitchenInvoices()
        {
            return _invoice.ReadAllKitchenInvoices();
        }
    }
}
