/*
 * Plain record of one coupon redemption: the invoice and license it belongs to, and when it was
 * redeemed (null if not yet).
 */
using Newtonsoft.Json;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Models
{
    public class CouponUsage
    {
        public int invoice_id { get; set; }
        public int license_id { get; set; }
        public DateTime? redeemed_at { get; set; }

        /// <summary>
        /// Json.NET skips this flag when reading and writing JSON.
        /// </summary>
        [JsonIgnore]
		public virtual bool is_delete { get; set; }
    }
}
