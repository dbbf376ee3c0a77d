/*
 * Extends the coupon purchase entity with an action, its spend records and the coupon detail, and
 * offers two ways to fill a new issued-coupon record. The customer constructor issues one unique
 * five-character code of upper-case letters and digits to a customer and clears the expiry, spend
 * and generated flags. The template constructor ties the record to a user id instead. It keeps the
 * template's code type, and its code when one is given. Both start validity at local now, end it
 * coupon.duration days later and zero the usage count. CouponPurchaseItemizedModels carries a
 * batch of such records with one shared action.
 */
using MlkPwgen;
using Selroro.Identity.Models;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class CouponPurchaseItemizedModel : CouponPurchaseItemizedEntity
    {
        public CouponAction action { get; set; }
        public List<CouponSpendItemizedModel> coupon_spend_itemized { get; set; }

        public CouponModel coupon { get; set; }

        public CouponPurchaseItemizedModel() { }


        public void Redeem(CouponPurchaseItemizedModel m)
        {
        }

        public CouponPurchaseItemizedModel(CouponModel coupon, Customer customer)
        {
            this.coupon_id = coupon.id;
            this.customer_id = customer.Id;
            this.promo_code_type = UsageType.Unique; // default Unique
            this.promo_code = PasswordGenerator.Generate(5, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
            this.promo_code_type = UsageType.Unique;
            this.datetime_start = DateTime.Now;
            // Example: a coupon with duration 30 issued now gets datetime_end exactly 30 days
            // after datetime_start.
            this.datetime_end = DateTime.Now.AddDays(coupon.duration);

            this.quantity = 1;
            this.is_expired = false;
            this.is_spend = false;
            this.is_generated = false;
            this.usage_count = 0;
        }

        /// <summary>
        /// Builds a generated issue from template m and tags it with the issuing user; customer_id
        /// is not set here, and is_generated is true, unlike the customer constructor.
        /// </summary>
        public CouponPurchaseItemizedModel(CouponPurchaseItemizedModel m, CouponModel coupon, int user_id)
        {
            this.coupon_id = coupon.id;
            this.user_id = user_id;
            this.promo_code_type = m.promo_code_type;
            // Keeps the code supplied in the template; only a null or empty one is replaced by a
            // freshly generated five-character code.
            this.promo_code = string.IsNullOrEmpty(m.promo_code) ? PasswordGenerator.Generate(5, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789") : m.promo_code;
            this.datetime_start = DateTime.Now;
            this.datetime_end = DateTime.Now.AddDays(coupon.duration);
            // A unique code always gets quantity 1 whatever the template says; for example, a
            // template quantity of 50 is kept only for a non-unique type.
            if (m.promo_code_type == UsageType.Unique)
            {
                this.quantity = 1;
            }
            else
            {
                this.quantity = m.quantity;
            }
            this.is_expired = false;
            this.is_spend = false;
            this.is_generated = true;
            this.usage_count = 0;
        }
    }

    public class CouponPurchaseItemizedModels
    {
        public List<CouponPurchaseItemizedModel> coupon { get; set; }
        public CouponAction action { get; set; }
        public CouponPurchaseItemizedModels() { }
    }
}
