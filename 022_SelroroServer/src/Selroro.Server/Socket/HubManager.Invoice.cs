/*
 * Pushes invoice data: a single invoice read with a false flag and addressed with a device uuid;
 * the invoice list; and a "QRcodeOrder" message carrying the given invoice.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Service.Implementation.Invoice;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushInvoice(int id, string device_uuid, InvoiceService invoiceService)
    {
        Push("Invoice", invoiceService.Read(id, false), device_uuid);
    }

    public static void PushInvoices(InvoiceService invoiceService)
    {
        Push("Invoices", invoiceService.Read());
    }

    public static void PushQRcodeOrder(Invoice invoice, InvoiceProcessService invoiceProcessService)
    {
        Push("QRcodeOrder", invoice);
    }
}
