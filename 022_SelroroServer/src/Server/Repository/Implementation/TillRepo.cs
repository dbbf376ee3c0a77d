/*
 * Reads till rows by invoice and totals till amounts for one operation history.
 */
using System;
using System.Linq;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Implementation
{
    public class TillRepo : RepoBase<TillEntity>
    {
        public TillEntity ReadByInvoiceId(int id)
        {
            // Takes the first row with that invoice_id, or the default when there is none. This
            // filter has no is_delete condition.
            var list = Read($"invoice_id = {id}");
            return list.FirstOrDefault();
        }

        public decimal Sum(int id)
        {
            // Sums only non-deleted amounts, and when _stores is false it counts only rows for the
            // current _store_id.
            var query = _stores ? $"SELECT SUM(amount) FROM {ReadDatabaseTableName<TillEntity>()} WHERE operation_history_id = {id} AND is_delete = 0" :  $"SELECT SUM(amount) FROM {ReadDatabaseTableName<TillEntity>()} WHERE operation_history_id = {id} AND is_delete = 0 AND store_id = {_store_id}";
            var value = Single<decimal>(query);
            return value;
        }

        public TillRepo() : base(true) { }
    }
}
