/*
 * Writes discount settings onto many item rows at once with OrmLite UpdateOnly, changing only
 * discount_calc_type, discount_amount and discount_percent. SetDiscount copies those values from a
 * DiscountModel, and ResetDiscount sets all three to zero for a list of ids of the same kind.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.OrmLite;
using System.Linq.Expressions;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using ServiceStack;

namespace Selroro.Server.Persistence.Implementation
{
    public class ItemRepo : RepoBase<ItemEntity>
    {
        public void SetDiscount(DiscountModel discount, List<int> applying_item_list)
        {
            using (var db = DbConnection().Open())
            {                
                // The Contains call in the where lambda becomes an IN list over the given ids. The
                // returned row count is discarded.
                _ = db.UpdateOnly(() =>
                    new ItemEntity
                    {
                        discount_calc_type = discount.discount_calc_type,
                        discount_amount = discount.discount_amount,
                        discount_percent = discount.discount_percent,
                    },
                    where: x=> applying_item_list.Contains(x.id));

            }
        }

        public void ResetDiscount(List<int> applying_item_list)
        {
            using (var db = DbConnection().Open())
            {
                // Setting the three fields to zero returns the items to no discount, and every
                // other item column is left as it was.
                _ = db.UpdateOnly(() =>
                    new ItemEntity
                    {
                        discount_calc_type = 0,
                        discount_amount = 0,
                        discount_percent = 0,
                    },
                    where: x => applying_item_list.Contains(x.id));

            }
        }

        public ItemRepo() : base(true) { }
        
    }
}
