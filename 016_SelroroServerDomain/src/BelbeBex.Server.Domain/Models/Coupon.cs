using Selroro.Server.Domain.Entities;
using System;

namespace Selroro.Server.Domain.Models
{
    /// <summary>The coupon that a coupon itemized row refers to; the row is CouponEntity's.</summary>
    [Serializable]
    public class Coupon : CouponEntity
    {
        public Coupon()
        {
        }

        public Coupon(Coupon m)
        {
            InitInhertedProperties(m);
        }
    }
}
