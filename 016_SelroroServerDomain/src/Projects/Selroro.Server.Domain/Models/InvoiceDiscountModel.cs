/*
 * Extends the invoice discount row with two ways to build one. One copies another discount model
 * field by field. The other turns a redeemed coupon purchase into a discount on an invoice.
 */
using Selroro.Server.Domain.Entities;
using System;

namespace Selroro.Server.Domain.Models
{
    public class InvoiceDiscountModel : InvoiceDiscountEntity
    {
        public InvoiceDiscountModel() { }

        public InvoiceDiscountModel(InvoiceDiscountModel m)
        {
            id = m.id;
            invoice_id = m.invoice_id;
            name = m.name;
            discount_calc_type = m.discount_calc_type;
            discount_percent = m.discount_percent;
            discount_amount = m.discount_amount;
            datetime_create = m.datetime_create;
            is_delete = m.is_delete;
        }

        /// <summary>
        /// Takes the name, calculation type and percent from coupon_purchase.coupon but the amount
        /// from the caller, so the amount must already be worked out. invoice, coupon_purchase and
        /// its coupon must be non-null.
        /// </summary>
        public InvoiceDiscountModel(InvoiceModel invoice, CouponPurchaseItemizedModel coupon_purchase, decimal discount_amount)
        {
            id = 0;
            invoice_id = invoice.id;
            coupon_purchase_itemized_id = coupon_purchase.id;
            name = coupon_purchase.coupon.name;
            discount_calc_type = coupon_purchase.coupon.discount_calc_type;
            this.discount_amount = discount_amount;
            discount_percent = coupon_purchase.coupon.discount_percent;
            // DateTime.Now stamps local server time, not UTC.
            datetime_create = DateTime.Now;
            is_delete = false;
        }

    }

}
