/*
 * Exposes the delivery coupon endpoints, both hidden from the API explorer: GET lists coupons, and
 * POST validates or purchases itemized coupons. A POST is checked here first, then passed to
 * CouponProcessService, whose integer status decides the outcome. On success CustomerService
 * supplies the response payload. The controller keeps no state beyond its three service instances.
 */
using System;
using System.Web.Http;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Coupon;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Account;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [RoutePrefix("api/v3/delivery/coupon")]
    [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
    public class DeliveryCouponController : BaseController
    {
        private readonly CouponService couponService = new CouponService();
        private readonly CouponProcessService couponProcessService = new CouponProcessService();
        private readonly CustomerService customerService = new CustomerService();

        [Route("")]
        [HttpGet]
        public CouponModels Read()
        {
            try
            {
                return couponService.Read();
            }catch(Exception ex)
            {
                // Any failure while reading is logged, and null is returned to the client.
                Log._logger.Error(ex);
                return null;
            }
        }

        [Route("")]
        [HttpPost]
        public CustomerResponseModel Process(CouponPurchaseItemizedModels data)
        {
            if (data == null) return new CustomerResponseModel(CustomerResponseStatus.Failure);
            // Only Validate and Purchase are accepted; any other action yields Failure before any
            // service is called.
            if (data.action != CouponAction.Validate && data.action != CouponAction.Purchase) return new CustomerResponseModel(CustomerResponseStatus.Failure);
            int status = couponProcessService.Process(data);
            // Zero is the only status treated as failure; any nonzero value counts as success.
            if(status==0) return new CustomerResponseModel(CustomerResponseStatus.Failure);
            CustomerResponseModel res = new CustomerResponseModel(CustomerResponseStatus.Suceess);
            // The customer to return comes only from the first coupon entry.
            int customer_id = data.coupon[0].customer_id;
            // The customer is read after Process has run, so the payload shows the record as
            // processing left it.
            CustomerModel c = customerService.Read(customer_id, false);
            res.payload = c;
            return res;

        }
    }
}
