/*
 * Tests buying, validating, redeeming and undoing coupons against the database through
 * CouponProcessService, CouponPurchaseItemizedService and CouponController. Each test adds its own
 * coupons and purchases under a random customer id, so listings and checks see only what that test
 * made. A purchase is turned into a spend request with Use, then either sent to Process with the
 * Validate action or attached to a new invoice for Redeem. Validate returns 1 when the request is
 * accepted and 0 when it is refused. Redeem and Undo change the stored purchase, and the tests
 * read it back to check is_spend.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Selroro.Domain.Shared;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Coupon;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.User;
using Xunit;

namespace Selroro.Tests.Customer
{
    /// <summary>Coupons bought, validated and redeemed on invoices (job S12: CouponController, CouponProcessService).</summary>
    [Collection("Database")]
    public class CouponTests
    {
        /// <summary>
        /// This one instance is shared by the purchase, spend and process services. Instance field
        /// initializers cannot read other instance fields, which is why _purchases and _process are
        /// set in the constructor instead.
        /// </summary>
        private readonly CouponService _coupons = new CouponService(new CouponRepo());
        private readonly CouponPurchaseItemizedService _purchases;
        private readonly CouponProcessService _process;
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test draws its own
        /// customer id of at least 1,000,000. The single-row listing in the first test depends on
        /// that id having no older purchases.
        /// </summary>
        private readonly int _customer = Random.Shared.Next(1_000_000, int.MaxValue);

        public CouponTests()
        {
            _purchases = new CouponPurchaseItemizedService(new CouponPurchaseItemizedRepo(), _coupons);
            // The whole service graph is built by hand, and the user service gets an empty
            // MemoryCache for each test instance.
            _process = new CouponProcessService(_coupons, _purchases, new CouponSpendItemizedService(new CouponSpendItemizedRepo(), _coupons),
                new IdentityService(new CustomerPointTransactionService(new CustomerPointTransactionRepo())),
                new UserService(new UserRepo(), new MemoryCache(new MemoryCacheOptions())));
        }

        /// <summary>
        /// Inserts a redeemable coupon with a unique name, valid for 30 days, and returns its new
        /// id. The default price_point of 0 makes it free to buy, which the last test relies on.
        /// </summary>
        private static int NewCoupon(decimal price_point = 0) => (int)new CouponRepo().Create(new CouponEntity
        {
            name = Guid.NewGuid().ToString("N"), is_redeem = true, price_point = price_point, duration = 30,
            datetime_create = DateTime.Now, datetime_expiry = DateTime.Now.AddDays(30)
        });

        /// <summary>
        /// Stores a purchase of a new coupon for this test's customer. Use and Read need m.id
        /// afterwards, so Create is expected to set it on the model.
        /// </summary>
        private CouponPurchaseItemizedModel NewPurchase(UsageType type, decimal quantity, bool is_expired = false)
        {
            var m = new CouponPurchaseItemizedModel
            {
                coupon_id = NewCoupon(), customer_id = _customer, promo_code_type = type, quantity = quantity, is_expired = is_expired,
                datetime_start = DateTime.Now, datetime_end = DateTime.Now.AddDays(30)
            };
            _purchases.Create(m);
            return m;
        }

        /// <summary>
        /// Builds a request to spend the given quantity of an existing purchase. It copies the id,
        /// coupon, customer and usage type, and leaves the dates and the expiry flag unset.
        /// </summary>
        private static CouponPurchaseItemizedModel Use(CouponPurchaseItemizedModel m, decimal quantity) => new CouponPurchaseItemizedModel
        {
            id = m.id, coupon_id = m.coupon_id, customer_id = m.customer_id, promo_code_type = m.promo_code_type, quantity = quantity
        };

        private int Validate(params CouponPurchaseItemizedModel[] coupon) =>
            _process.Process(new CouponPurchaseItemizedModels { action = CouponAction.Validate, coupon = coupon.ToList() });

        /// <summary>
        /// Redeem works on the invoice it is given. The tests read coupon_redeem and use_coupon
        /// back from it to see which requests were kept.
        /// </summary>
        private Invoice Redeem(int customer_id, params CouponPurchaseItemizedModel[] coupon)
        {
            var invoice = new Invoice { id = Random.Shared.Next(1_000_000, int.MaxValue), customer_id = customer_id, use_coupon = true, coupon_redeem = coupon.ToList() };
            _process.Redeem(invoice);
            return invoice;
        }

        [Fact]
        public void A_coupon_is_redeemed_once_and_given_back_when_its_invoice_undoes_it()
        {
            var purchase = NewPurchase(UsageType.OneTimeUsage, 1);
            var controller = new CouponController(_coupons, _process, _purchases);

            // A single listed row whose coupon is the one just bought only holds because this
            // customer id is new.
            var listed = ((ObjectsResponse<CouponPurchaseItemizedModel>)Assert.IsType<OkObjectResult>(controller.GetPurchaseHistory(_customer)).Value).data;
            Assert.Equal(purchase.coupon_id, Assert.Single(listed).coupon.id);
            Assert.Equal(1, Validate(Use(purchase, 1)));

            // For a one-time coupon of quantity 1, a redeem marks the purchase as spent, and the
            // same request no longer validates.
            var invoice = Redeem(_customer, Use(purchase, 1));
            Assert.True(invoice.use_coupon);
            Assert.Single(invoice.coupon_redeem);
            Assert.True(_purchases.Read(purchase.id).is_spend);
            Assert.Equal(0, Validate(Use(purchase, 1)));

            // Undo works from the invoice and clears is_spend, so the same one-time request
            // validates again.
            _process.Undo(invoice);
            Assert.False(_purchases.Read(purchase.id).is_spend);
            Assert.Equal(1, Validate(Use(purchase, 1)));
        }

        [Fact]
        public void Expired_used_up_and_other_customers_coupons_are_refused()
        {
            // An expired purchase is refused even though it was never used.
            Assert.Equal(0, Validate(Use(NewPurchase(UsageType.OneTimeUsage, 1, is_expired: true), 1)));

            // A Reload purchase of 3 has 1 left after redeeming 2. So a request for 2 is refused
            // (2 > 1) and a request for 1 is accepted.
            var reload = NewPurchase(UsageType.Reload, 3);
            Assert.Single(Redeem(_customer, Use(reload, 2)).coupon_redeem);
            Assert.Equal(0, Validate(Use(reload, 2)));
            Assert.Equal(1, Validate(Use(reload, 1)));

            // Customer _customer + 1 owns no purchase here. Redeeming someone else's coupon drops
            // it from the invoice and turns use_coupon off.
            var other = Redeem(_customer + 1, Use(NewPurchase(UsageType.OneTimeUsage, 1), 1));
            Assert.False(other.use_coupon);
            Assert.Empty(other.coupon_redeem);
        }

        [Fact]
        public void A_coupon_is_bought_only_with_enough_points()
        {
            // Offline the identity server's customer has no points.
            CouponPurchaseItemizedModels Buy(int coupon_id) => new CouponPurchaseItemizedModels
            {
                action = CouponAction.Purchase,
                coupon = new List<CouponPurchaseItemizedModel> { new CouponPurchaseItemizedModel { coupon_id = coupon_id, customer_id = _customer } }
            };
            // A separate repo is used to look in the database for what Process stored.
            var repo = new CouponPurchaseItemizedRepo();

            // A coupon priced at 5 points cannot be bought by a customer with no points: Process
            // returns 0 and no purchase row exists. A coupon priced at 0 goes through and is
            // stored.
            var dear = NewCoupon(price_point: 5);
            Assert.Equal(0, _process.Process(Buy(dear)));
            Assert.False(repo.Exist(x => x.coupon_id == dear));

            var free = NewCoupon();
            Assert.Equal(1, _process.Process(Buy(free)));
            Assert.True(repo.Exist(x => x.coupon_id == free));
        }
    }
}
