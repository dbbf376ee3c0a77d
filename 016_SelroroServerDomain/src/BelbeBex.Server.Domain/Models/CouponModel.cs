/*
 * A coupon entity with the id lists of the items and categories it applies to. A wrapper class
 * holds many coupons.
 */
using ServiceStack.DataAnnotations;
using Selroro.Server.Domain.Entities;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Selroro.Server.Domain.Models
{
    public class CouponModel : CouponEntity
    {
        public List<int> applying_item_list { get; set; }

        public List<int> applying_category_list { get; set; }
    }

    public class CouponModels
    {
        public List<CouponModel> coupon { get; set; }

        /// <summary>
        /// Starts the coupon list empty, so callers can add to it without a null check.
        /// </summary>
        public CouponModels()
        {
            coupon = new List<CouponModel>();
        }
    }
}
