/*
 * Reads the payments of a list of invoices. The invoice ids are joined into a comma-separated
 * string, so ids 3 and 8 become "3,8", and passed to the string overload of Read.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Payment;

public partial class PaymentService
{
    public List<PaymentModel> Read(List<Selroro.Server.Domain.Entities.Invoice> inv_lst, bool all = false, bool is_delete = false)
    {
        return Read(string.Join(",", inv_lst.Select(x => x.id)), all, is_delete);
    }
}
