/*
 * Loads the itemized lines of a set of spend-history records from the repository and turns them
 * into models through Reader.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Customer;

public partial class CustomerSpendHistoryItemizedService
{
    private List<CustomerSpendHistoryItemizedModel> Read(List<CustomerSpendHistoryModel> spend_lst, bool all = false, bool is_delete = false)
    {
        var ids = spend_lst.Select(x => x.id).ToList();
        // When all is true, is_delete is ignored and both deleted and live rows come back.
        // Otherwise only rows whose is_delete equals the argument are returned, so the defaults
        // give live rows.
        var customer_spent_itm_lst = all ? _customerSpendIHistoryItemizedRepo.Select(x => ids.Contains(x.customer_spend_id)) : _customerSpendIHistoryItemizedRepo.Select(x => ids.Contains(x.customer_spend_id) && x.is_delete == is_delete);
        return Reader(customer_spent_itm_lst);
    }
}
