/*
 * Reads customer purchase history through RepoBase and adds a lookup of the undeleted rows that
 * belong to one invoice.
 */
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using System.Collections.Generic;
using System.Data;

namespace Selroro.Server.Persistence.Implementation
{
    public class CustomerPurchaseHistoryRepo : RepoBase<CustomerPurchaseHistoryEntity>
    {
        public CustomerPurchaseHistoryRepo() : base(true)
        {
        }

        public List<CustomerPurchaseHistoryEntity> Read(Invoice invoice)
        {
            var result = new List<CustomerPurchaseHistoryEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // Matches on invoice.id only; invoice must not be null, and an invoice with no
                // rows yields an empty list.
                result = conn.Select<CustomerPurchaseHistoryEntity>($"invoice_id = {invoice.id} AND is_delete = 0");
            }

            return result;
        }

    }
}
