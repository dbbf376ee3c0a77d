/*
 * Stores itemized invoice rows and sets the kitchen status of one row, found by its guid.
 */
using System.Data;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.OrmLite;
using ServiceStack.Data;
using Selroro.Interfaces;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceItemizedRepo : RepoBase<InvoiceItemizedEntity>
    {
        public InvoiceItemizedRepo() : base(true)
        {
        }

        public void UpdateStatus(KitchenItemStatus status, string guid)
        {
            // Writes the integer value of status into the mapped table; the guid is bound, and a
            // guid with no match leaves every row unchanged without error.
            var sql = $"UPDATE {base.ReadDatabaseTableName<InvoiceItemizedEntity>()} SET status = {(int)status} WHERE guid = @guid ";

            using (IDbConnection conn = DbConnection().Open())
            {
                conn.ExecuteSql(sql, new { guid });
            }
        }
    }
}
