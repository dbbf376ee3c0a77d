/*
 * Reads the users of itemized invoice lines by passing their ids, joined with commas, to another
 * Read overload.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public partial class InvoiceItemizedUserService
    {
        public List<InvoiceItemizedUserModel> Read(List<InvoiceItemizedModel> itemized_lst, bool all = false, bool is_delete = false)
        {
            return Read(string.Join(",", itemized_lst.Select(x => x.id)), all, is_delete);
        }
    }
}
