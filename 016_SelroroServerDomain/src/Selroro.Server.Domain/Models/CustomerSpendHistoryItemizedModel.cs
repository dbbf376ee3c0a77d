/*
 * Item-level spend line that also carries the purchase it draws from, so each spend can be traced
 * back to a purchase history header.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class CustomerSpendHistoryItemizedModel : CustomerSpendIHistoryItemizedEntity
    {
        public int customer_purchase_id { get; set; }

        public CustomerSpendHistoryItemizedModel() { }

        /// <summary>
        /// Spends quantity units of the item bought in purchase line p; customer_spend_id is left
        /// at its default.
        /// </summary>
        public CustomerSpendHistoryItemizedModel(CustomerPurchaseHistoryItemizedModel p, decimal quantity)
        {
            this.customer_purchase_id = p.customer_purchase_id;
            this.item_id = p.item_id;
            this.quantity = quantity;
            this.is_delete = false;
        }

        /// <summary>
        /// Field-by-field copy that also keeps the purchase link.
        /// </summary>
        public CustomerSpendHistoryItemizedModel(CustomerSpendHistoryItemizedModel m)
        {
            this.id = m.id;
            this.customer_spend_id = m.customer_spend_id;
            this.item_id = m.item_id;
            this.quantity = m.quantity;
            this.is_delete = m.is_delete;
            this.customer_purchase_id = m.customer_purchase_id;
        }
    }
}
