using System.Collections.Generic;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Socket;

namespace Selroro.Server.Domain.Entities
{
    public partial class Invoice
    {
        /// <summary>
        /// Sends this invoice, as the kitchen sees it, to the kitchen displays.
        /// </summary>
        public void PushKitchenInvoices(InvoiceService invoiceService)
        {
            HubManager.Push("Kitchen", invoiceService.ReadKitchenInvoices(new List<int> { id }));
        }
    }
}
