/*
 * Loads the itemized lines of a list of purchase history records in one query by purchase id.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Customer
{
    public partial class CustomerPurchaseHistoryItemizedService
    {
        public List<CustomerPurchaseHistoryItemizedModel> Read(List<CustomerPurchaseHistoryModel> pur_lst, bool all = false, bool is_delete = false)
        {
            var ids = pur_lst.Select(x => x.id).ToList();
            // With all set, the is_delete filter is dropped and both live and deleted lines come
            // back; otherwise only lines whose is_delete equals the flag are returned.
            var e_lst = all ? _customerPurchaseHistoryItemizedRepo.Select(x => ids.Contains(x.customer_purchase_id)) : _customerPurchaseHistoryItemizedRepo.Select(x => ids.Contains(x.customer_purchase_id) && x.is_delete == is_delete);

            return Reader(e_lst);
        }
    }
}
