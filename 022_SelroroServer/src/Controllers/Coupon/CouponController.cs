/*
 * Exposes discount coupons through three services. Posting an itemized purchase runs it through
 * the coupon process service, GET lists coupons, and a customer route returns that customer's
 * coupon purchases.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Domain.Shared;
using Selroro.Interfaces;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Coupon;

namespace Selroro.Server.Controllers;

// Indirim Kuponu
[ApiExplorerSettings(IgnoreApi = true)]

public class CouponController(CouponService couponService, CouponProcessService couponProcessService, CouponPurchaseItemizedService couponPurchaseItemizedService) : AuthBaseController
{
    private readonly CouponService _couponService = couponService;
    private readonly CouponProcessService _couponProcessService = couponProcessService;
    private readonly CouponPurchaseItemizedService _couponPurchaseItemizedService = couponPurchaseItemizedService;

    [Route("api/Coupon")]
    [HttpPost]
    public object Process(CouponPurchaseItemizedModels m)
    {
        var res = _couponProcessService.Process(m);
        return res;
    }

    [Route("api/Coupon")]
    [HttpGet]
    public CouponModels Read()
    {
        var res = _couponService.Read();
        return res;
    }

    /// <summary>
    /// The int route constraint means a non-numeric customer segment does not match this action at
    /// all.
    /// </summary>
    [Route("api/customers/{customerId:int}/coupons")]
    [HttpGet]
    public IActionResult GetPurchaseHistory([FromRoute] int customerId)
    {
        // Results are wrapped in an ObjectsResponse under data and sent with status 200, even when
        // the list is empty.
        var response = new ObjectsResponse<CouponPurchaseItemizedModel>();

        response.data = _couponPurchaseItemizedService.FindByCustomerId(customerId);

        return Ok(response);
    }
}
