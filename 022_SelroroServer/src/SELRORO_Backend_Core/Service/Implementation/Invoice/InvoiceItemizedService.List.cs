/*
 * Reads itemized rows for several invoice lines by joining their ids with commas, so ids 7 and 12
 * give "7,12", for the string overload.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Invoice;

public partial class InvoiceItemizedService
{
    public List<InvoiceItemizedModel> Read(List<InvoiceLine> inv_ln_list, bool all = false, bool is_delete = false)
    {
        return Read(string.Join(",", inv_ln_list.Select(x => x.id)), all, is_delete);
    }
}
