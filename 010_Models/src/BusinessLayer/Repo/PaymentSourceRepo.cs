/*
 * Repository for PaymentSource rows that adds one operation: making a single source the user's
 * default.
 */
using Microsoft.Extensions.Options;
using Selroro.Payment.Models;
using Selroro.Persistence.Shared;
using ServiceStack.OrmLite;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selroro.Payment.Repo
{
    public class PaymentSourceRepo : InheritedRepoBase<PaymentSource>
    {
        public PaymentSourceRepo(IOptions<PaymentExtendedOptions> extOptions)
                    : base(extOptions)
        {}

        /// <summary>
        /// Runs two raw updates on one connection. IsDefault is marked IgnoreOnUpdate and
        /// IgnoreOnInsert, so ORM writes skip it and only SQL like this changes the column.
        /// </summary>
        public async Task SetDefaultAsync(int id, int userId, CancellationToken token = default)
        {
            using var db = await DbConnection().OpenAsync(token);
            // The clear must run first. If it ran second, it would also reset the row just marked
            // whenever that row belongs to userId.
            await db.ExecuteSqlAsync(string.Format("UPDATE {0} SET is_default = @isDefault where user_id = @userId", ReadDatabaseTableName<PaymentSource>()), new { isDefault = false, userId }, token);
            await db.ExecuteSqlAsync(string.Format("UPDATE {0} SET is_default = @isDefault WHERE id = @id",  ReadDatabaseTableName<PaymentSource>()), new { isDefault = true, id }, token);
        }
    }
}
