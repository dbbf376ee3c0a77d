/*
 * Reads undeleted customer spend history rows that are linked either to a purchase history model
 * or to an invoice.
 */
using System.Collections.Generic;
using System.Data;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;

namespace Selroro.Server.Persistence.Implementation
{
    public class CustomerSpendHistoryRepo : RepoBase<CustomerSpendHistoryEntity>
    {
        public CustomerSpendHistoryRepo() : base(true)
        {
        }

        public List<CustomerSpendHistoryEntity> Read(CustomerPurchaseHistoryModel model)
        {
            var result = new List<CustomerSpendHistoryEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // Matches model.id against customer_purchase_id and skips deleted rows; model must
                // not be null.
                result = conn.Select<CustomerSpendHistoryEntity>($"customer_purchase_id = {model.id} AND is_delete = 0");
            }

            return result;
        }

        public List<CustomerSpendHistoryEntity> Read(Invoice invoice)
        {
            var result = new List<CustomerSpendHistoryEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // The same filter keyed by invoice_id; both overloads return an empty list when
                // nothing matches.
                result = conn.Select<CustomerSpendHistoryEntity>($"invoice_id = {invoice.id} AND is_delete = 0");
            }

            return result;
        }

    }
}
