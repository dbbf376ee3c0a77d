/*
 * Stores delivery SMS authorisation rows and reads every row held for one phone number.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;

namespace Selroro.Server.Persistence.Implementation
{
    public class DeliveryAuthSmsRepo : RepoBase<DeliveryAuthSmsEntity>
    {
        public DeliveryAuthSmsRepo() : base(true)
        {
        }

        public List<DeliveryAuthSmsEntity> Read(string phone_no)
        {
            var result = new List<DeliveryAuthSmsEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // Exact match on a bound parameter; deleted rows are not filtered out, and no
                // match gives an empty list.
                result = conn.Select<DeliveryAuthSmsEntity>("phone_no = @phone_no", new { phone_no });
            }

            return result;
        }

    }
}
