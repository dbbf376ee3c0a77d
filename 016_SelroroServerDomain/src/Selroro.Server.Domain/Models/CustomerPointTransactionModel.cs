/*
 * Builds point-ledger rows in two ways. One comes from an invoice, with a caller-chosen amount and
 * transaction type. The other comes from a coupon bought with points.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
    public class CustomerPointTransactionModel : CustomerPointTransactionEntity
    {
        public CustomerPointTransactionModel() { }

        public CustomerPointTransactionModel(Invoice invoice, decimal point, TransactionType type)
        {
            this.invoice_id = invoice.id;
            this.customer_id = invoice.customer_id;
            this.type = type;
            this.point = point;
            this.is_delete = false;
        }

        /// <summary>
        /// Records the points paid for a coupon as a negative Spent entry. For example, a coupon
        /// priced at 200 points gives point -200. invoice_id 0 means no invoice, and
        /// purchase.coupon must be loaded or this throws.
        /// </summary>
        public CustomerPointTransactionModel(CouponPurchaseItemizedModel purchase)
        {
            this.id = 0;
            this.invoice_id = 0;
            this.coupon_purchase_itemized_id = purchase.id;
            this.customer_id = purchase.customer_id;
            this.type = TransactionType.Spent;
            this.point = purchase.coupon.price_point * -1;
            this.is_delete = false;
        }
    }
}
