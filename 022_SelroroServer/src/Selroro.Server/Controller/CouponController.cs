/*
 * Coupon endpoints at api/Coupon: POST sends itemized coupon purchases to CouponProcessService,
 * and GET lists coupons from CouponService.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Coupon;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Coupon")]
    public class CouponController : AuthBaseController
    {
        private readonly CouponService _couponService = new CouponService();
        private readonly CouponProcessService _couponProcessService = new CouponProcessService();

        [HttpPost]
        [Route("")]
        public object Process(CouponPurchaseItemizedModels m)
        {
            return _couponProcessService.Process(m);
        }

        [HttpGet]
        [Route("")]
        public CouponModels Read()
        {
            return _couponService.Read();
        }
    }
}
