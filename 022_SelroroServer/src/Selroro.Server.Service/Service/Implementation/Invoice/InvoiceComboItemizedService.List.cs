/*
 * Loads combo itemized rows for several invoice lines in one read by invoice_line_id; all and
 * is_delete are passed to the repository unchanged.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public partial class InvoiceComboItemizedService
    {
        public List<InvoiceComboItemizedModel> Read(List<InvoiceLine> inv_ln_list, bool all = false, bool is_delete = false)
        {
            return Reader(_invoiceComboItemizedRepo.Read("invoice_line_id", string.Join(",", inv_ln_list.Select(x => x.id)), all, is_delete));
        }
    }
}
