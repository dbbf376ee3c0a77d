/*
 * A single issued copy of a coupon, stored in the coupon_itemized table through ServiceStack data
 * annotations and linked to its Coupon by coupon_id. Each new instance gets a fresh guid and a
 * random five-character promo code from its field initializers. The copy constructor overwrites
 * these, and the ids, with the source's values. IgnoreOnUpdate keeps is_multi_stores, usage and
 * promo_code out of UPDATE statements, and JsonIgnore hides the internal ids and flags from JSON
 * output.
 */
using System;
using Newtonsoft.Json;
using ServiceStack.DataAnnotations;
using Selroro.Domain.Shared;
using MlkPwgen;

namespace Selroro.Server.Domain.Models
{
    [Alias("coupon_itemized")]
    public class CouponItemized : ModelBase
    {
        [Index]
        public string guid { get; set; } = System.Guid.NewGuid().ToString();

        public CouponItemized()
        {
        }

        /// <summary>
        /// Copies every field from the source. The coupon is rebuilt through Coupon's own copy
        /// constructor, while the id and guid are kept, so the copy has the same identity as the
        /// source row.
        /// </summary>
        public CouponItemized(CouponItemized couponToClone)
        {
            this.id = couponToClone.id;
            this.guid = couponToClone.guid;
            this.coupon_id = couponToClone.coupon_id;
            this.coupon = new Coupon(couponToClone.coupon);
            this.primary_license_id = couponToClone.primary_license_id;
            this.is_multi_stores = couponToClone.is_multi_stores;
            this.license_id = couponToClone.license_id;
            this.usage = couponToClone.usage;
            this.user_id = couponToClone.user_id;
            this.is_expired = couponToClone.is_expired;
            this.is_redeemed = couponToClone.is_redeemed;
            this.is_generated = couponToClone.is_generated;
            this.promo_code = couponToClone.promo_code;
        }

        [PrimaryKey]
        [AutoIncrement]
        [JsonIgnore]
        public int id { get; set; }

        [Index]
        [References(typeof(Coupon))]
        [JsonIgnore]
        public int coupon_id { get; set; }

        /// <summary>
        /// A [Reference] property is not a column. It is filled only when the ORM loads references,
        /// and coupon_id holds the stored link.
        /// </summary>
        [Reference]
        public Coupon coupon { get; set; }

        [JsonIgnore]
        public int primary_license_id { get; set; }

        // IgnoreOnUpdate is essential -> otherwise already created coupons at other branches will become false if marketer changes the setting
        [IgnoreOnUpdate]
        [JsonIgnore]
        public bool? is_multi_stores { get; set; }

        [JsonIgnore]
        public int license_id { get; set; }

        /// <summary>
        /// Stored as text in a MEDIUMTEXT column and left out of updates, so the value written on
        /// insert stays.
        /// </summary>
        [CustomField("MEDIUMTEXT")]
        [IgnoreOnUpdate]
        public CouponUsage usage { get; set; }

        [Index]
        [JsonIgnore]
        public int user_id { get; set; }
		
		[IgnoreOnUpdate]
        public string promo_code { get; set; } = PasswordGenerator.Generate(5, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");

        public bool is_expired { get; set; }
        public bool is_redeemed { get; set; }

        public bool is_generated { get; set; }
    }
}
