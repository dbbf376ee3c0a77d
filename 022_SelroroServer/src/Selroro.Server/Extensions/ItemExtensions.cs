using Selroro.Interfaces;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Extensions
{
    public static class ItemExtensions
    {
        /// <summary>
        /// Gives the item the repriced unit price of a rule, for as many units as the rule's quota allows
        /// for the quantity ordered of the items that carry the rule (no quota: unlimited).
        /// </summary>
        public static void Append(this ItemModel item, Repricing repricing, decimal quantity)
        {
            repricing.amount = repricing.discount_calc_type == CalcType.Percentage
                ? item.price - item.price * repricing.discount_percent / 100
                : item.price - repricing.discount_amount;
            repricing.is_unlimited = repricing.quota == 0;
            repricing.quota *= quantity;
            item.repricing = repricing;
        }
    }
}
