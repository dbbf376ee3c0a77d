/*
 * Extends the invoice line discount row with a field-by-field copy constructor and a constructor
 * that records a redeemed coupon purchase as a discount on a single invoice line.
 */
using Selroro.Server.Domain.Entities;
using System;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class InvoiceLineDiscountModel : InvoiceLineDiscountEntity
    {
        public InvoiceLineDiscountModel() { }

        public InvoiceLineDiscountModel(InvoiceLineDiscountModel m)
        {
            id = m.id;
            invoice_line_id = m.invoice_line_id;
            name = m.name;
            discount_calc_type = m.discount_calc_type;
            discount_percent = m.discount_percent;
            discount_amount = m.discount_amount;
            datetime_create = m.datetime_create;
            is_delete = m.is_delete;
        }

        /// <summary>
        /// Percent and calculation type come from the coupon and the applied amount from the
        /// caller. id stays 0, so the auto-increment key is assigned on insert, and line,
        /// coupon_purchase and its coupon must be non-null.
        /// </summary>
        public InvoiceLineDiscountModel(InvoiceLineModel line, CouponPurchaseItemizedModel coupon_purchase, decimal discount_amount)
        {
            invoice_line_id = line.id;
            coupon_purchase_itemized_id = coupon_purchase.id;
            name = coupon_purchase.coupon.name;
            discount_calc_type = coupon_purchase.coupon.discount_calc_type;
            discount_percent = coupon_purchase.coupon.discount_percent;
            this.discount_amount = discount_amount; 
            datetime_create = DateTime.Now;
            is_delete = false;
        }

    }

}
