/*
 * Records how much of an issued coupon one invoice consumes, linked to the purchase record and its
 * customer.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Models
{
    public class CouponSpendItemizedModel : CouponSpendItemizedEntity
    {
        public CouponSpendItemizedModel() { }

        /// <summary>
        /// id is reset to 0 and the link is taken from m.id, so m must already carry its own id;
        /// quantity is the amount this invoice uses.
        /// </summary>
        public CouponSpendItemizedModel(CouponPurchaseItemizedModel m, int invoice_id, decimal quantity)
        {
            this.id = 0;
            this.customer_id = m.customer_id;
            this.invoice_id = invoice_id;
            this.coupon_purchase_itemized_id = m.id;
            this.quantity = quantity;
            this.datetime_create = DateTime.Now;
            this.is_delete = false;
        }
    }
}
