/*
 * Loads the spend-history rows that belong to a set of purchase-history records and turns them
 * into models through Reader.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Customer;

public partial class CustomerSpendHistoryService
{
    public List<CustomerSpendHistoryModel> Read(List<CustomerPurchaseHistoryModel> pur_lst, bool all = false, bool is_delete = false)
    {
        var ids = pur_lst.Select(x => x.id).ToList();
        // When all is true, is_delete is ignored and rows come back whatever their flag. Otherwise
        // only rows whose is_delete equals the argument are returned, so the defaults give live
        // rows.
        var spend_lst = all ? _customerSpendHistoryRepo.Select(x => ids.Contains(x.customer_purchase_id)) : _customerSpendHistoryRepo.Select(x => ids.Contains(x.customer_purchase_id) && x.is_delete == is_delete);
        return Reader(spend_lst);
    }
}
