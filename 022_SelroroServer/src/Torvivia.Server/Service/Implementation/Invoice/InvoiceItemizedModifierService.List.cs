/*
 * Reads the modifiers of invoice lines. Each overload picks a different parent column, one for
 * plain itemized lines and one for combo itemized lines.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Invoice;

public partial class InvoiceItemizedModifierService
{
    public List<InvoiceItemizedModifierModel> Read(List<InvoiceItemizedModel> itemized_lst, bool all = false, bool is_delete = false)
    {
        // The line ids go to the repository as one comma-separated string, so ids 4 and 7 become
        // "4,7". The column name tells it which key to match.
        return Reader(_invoiceItemizedModifierRepo.Read("invoice_itemized_id", string.Join(",", itemized_lst.Select(x => x.id)), all, is_delete));
    }

    public List<InvoiceItemizedModifierModel> Read(List<InvoiceComboItemizedModel> cb_itemized_lst, bool all = false, bool is_delete = false)
    {
        // The query is the same as the other overload, but the ids are matched against the
        // combo-line column instead.
        return Reader(_invoiceItemizedModifierRepo.Read("invoice_combo_itemized_id", string.Join(",", cb_itemized_lst.Select(x => x.id)), all, is_delete));
    }
}
