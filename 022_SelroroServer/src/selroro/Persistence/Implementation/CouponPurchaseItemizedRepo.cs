/*
 * Reads itemized coupon purchases through RepoBase and adds one query for entries that are
 * generated and not deleted.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.OrmLite;
using ServiceStack.Data;
using System.Collections.Generic;
using System.Data;

namespace Selroro.Server.Persistence.Implementation
{
    public class CouponPurchaseItemizedRepo : RepoBase<CouponPurchaseItemizedEntity>
    {
        public CouponPurchaseItemizedRepo() : base(true)
        {
        }

        public List<CouponPurchaseItemizedEntity> ReadByGeneration()
        {
            var result = new List<CouponPurchaseItemizedEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // The interpolated true becomes the text True in the SQL; the result replaces the
                // empty list, so the method returns whatever Select returns.
                result = conn.Select<CouponPurchaseItemizedEntity>($"is_generated = {true} AND is_delete = 0");
            }

            return result;
        }
    }
}
