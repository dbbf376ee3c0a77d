/*
 * Defines three ServiceStack table mappings for coupons: the coupon definition, itemized purchases
 * of a coupon by a customer, and itemized spends that tie a purchase row to an invoice. Purchase
 * rows reference a coupon through coupon_id, and spend rows reference a purchase through
 * coupon_purchase_itemized_id, each with an index. Heavy use of IgnoreOnUpdate means a generic
 * update through these classes rewrites only a few columns, and everything else keeps the value
 * written at insert.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("coupon")]
    public class CouponEntity : EntityBase
    {
        /// <summary>
        /// Stored in the coupon_id column, the same name the purchase table uses to refer back to
        /// it.
        /// </summary>
        [PrimaryKey, AutoIncrement, Alias("coupon_id")]
        public int id { get; set; }
        [Index, IgnoreOnUpdate]
        public int item_id { get; set; }
        [IgnoreOnUpdate]
        public string name { get; set; }
        [IgnoreOnUpdate]
        public string alias { get; set; }
        [IgnoreOnUpdate]
        public string description { get; set; }
        [IgnoreOnUpdate]
        public string description_alias { get; set; }
        /// <summary>
        /// Default(1) becomes the column default in the created table; it does not change the C#
        /// property's starting value, which is still the enum's zero value.
        /// </summary>
        [IgnoreOnUpdate, Default(1)]
        public ApplyingType applying_product_type { get; set; }
        [IgnoreOnUpdate]
        public string applying_item_ids { get; set; }
        [IgnoreOnUpdate]
        public string applying_category_ids { get; set; }
        [IgnoreOnUpdate, Default(1)]
        public ApplyingType applying_customer_group_type { get; set; }
        [IgnoreOnUpdate]
        public string applying_customer_group_ids { get; set; }
        [IgnoreOnUpdate]
        public decimal discount_amount { get; set; }
        [IgnoreOnUpdate]
        public decimal discount_percent { get; set; }
        [IgnoreOnUpdate]
        public CalcType discount_calc_type { get; set; }
        [IgnoreOnUpdate, Default(1)]
        public int type { get; set; }
        /// <summary>
        /// This is one of the few coupon columns an update rewrites, together with usage_count,
        /// is_disable, color, timestamp_update and datetime_expiry; every other non-key column
        /// stays as it was inserted.
        /// </summary>
        [Default(30)]
        public int duration { get; set; }
        /// <summary>
        /// Held as an int here, while the purchase rows below hold usage_count as a decimal.
        /// </summary>
        public int usage_count { get; set; }
        [IgnoreOnUpdate]
        public int usage_limit_per_invoice { get; set; }
        [IgnoreOnUpdate]
        public decimal above_invoice_amount { get; set; }
        [IgnoreOnUpdate]
        public decimal below_invoice_amount { get; set; }
        [IgnoreOnUpdate]
        public bool is_delivery_free { get; set; }
        [IgnoreOnUpdate]
        public bool is_individual_use { get; set; }
        [IgnoreOnUpdate]
        public bool is_purchase { get; set; }
        [IgnoreOnUpdate]
        public bool is_redeem { get; set; }
        [IgnoreOnUpdate]
        public decimal price_point { get; set; }
        public bool is_disable { get; set; }
        public string color { get; set; }
        public long timestamp_update { get; set; }
        [IgnoreOnUpdate]
        public DateTime datetime_create { get; set; }
        public DateTime datetime_expiry { get; set; }
    }

    [Alias("coupon_purchase_itemized")]
    public class CouponPurchaseItemizedEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement, Alias("coupon_purchase_itemized_id")]
        public int id { get; set; }
        /// <summary>
        /// An update cannot move a purchase row to another coupon or user, but customer_id has no
        /// IgnoreOnUpdate and stays updatable.
        /// </summary>
        [IgnoreOnUpdate,  Index]
        public int coupon_id { get; set; }
        [Index]
        public int customer_id { get; set; }
        [IgnoreOnUpdate, Index]
        public int user_id { get; set; }
        [IgnoreOnUpdate]
        public UsageType promo_code_type { get; set; }
        [IgnoreOnUpdate]
        public string promo_code { get; set; }
        /// <summary>
        /// The start and end times can be rewritten by updates, unlike the promo code fields above.
        /// </summary>
        public DateTime datetime_start { get; set; }
        public DateTime datetime_end { get; set; }
        public decimal quantity { get; set; }
        public decimal usage_count { get; set; }
        [IgnoreOnUpdate]
        public DateTime datetime_create { get; set; }
        public long timestamp_update { get; set; }
        public bool is_expired { get; set; }
        public bool is_spend { get; set; }
        [IgnoreOnUpdate]
        public bool is_generated { get; set; }
    }

    [Alias("coupon_spend_itemized")]
    public class CouponSpendItemizedEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement, Alias("coupon_spend_itemized_id")]
        public int id { get; set; }
        [Index]
        public int customer_id { get; set; }
        [Index]
        public int invoice_id { get; set; }
        [Index]
        public int coupon_purchase_itemized_id { get; set; }
        public decimal quantity { get; set; }
        public long timestamp_update { get; set; }
        /// <summary>
        /// Unlike the other creation times in this file, this one has no IgnoreOnUpdate, so an
        /// update rewrites it with whatever the object holds.
        /// </summary>
        public DateTime datetime_create { get; set; }
    }
}
