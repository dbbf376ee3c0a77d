/*
 * Stores itemized coupon spends and checks whether a row links a customer to a given coupon
 * purchase.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;

namespace Selroro.Server.Persistence.Implementation
{
    public class CouponSpendItemizedRepo : RepoBase<CouponSpendItemizedEntity>
    {
        public CouponSpendItemizedRepo() : base(true)
        {
        }

        /// <summary>
        /// Builds the filter from both ids and passes it to the RepoBase Exist overload that takes
        /// a where clause.
        /// </summary>
        public bool Exist(int customer_id, int purchase_id)
        {
            var query = $"customer_id = {customer_id} AND coupon_purchase_itemized_id = {purchase_id}";

            return Exist(query);
        }
    }
}
