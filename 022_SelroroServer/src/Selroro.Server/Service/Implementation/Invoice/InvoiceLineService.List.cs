/*
 * Reads the lines of several invoices in one repo query, by their ids joined with commas, and
 * passes them with the same flags to Reader.
 */
namespace Selroro.Server.Service.Implementation.Invoice
{
    public partial class InvoiceLineService
    {
        public List<Domain.Entities.InvoiceLine> Read(List<Domain.Entities.Invoice> inv_list, bool all = false, bool is_delete = false, bool with_item = true)
        {
            return Reader(_invoiceLineRepo.Read("invoice_id", string.Join(",", inv_list.Select(x => x.id)), all, is_delete), all, is_delete, with_item);
        }
    }
}
