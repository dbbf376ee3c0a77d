/*
 * Runs the coupon lifecycle: it handles batched coupon requests (validate, generate, purchase) and
 * links coupon redemptions to invoices. Process repairs a batch and then sends it to a handler
 * chosen by its action. Redeem compares an invoice's requested coupons with its existing spend
 * rows, undoes the old spends, validates again and writes new spend rows. Undo and Assign reverse
 * those spend rows or load them back onto the invoice. Purchased-coupon records and spend rows
 * move together: Redeemer raises a purchase's usage when it writes a spend row, and Undo voids the
 * purchase only after that spend row is deleted.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.User;

namespace Selroro.Server.Service.Implementation.Coupon
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;
    public class CouponProcessService
    {
        private readonly CouponService _couponService;
        private readonly CouponPurchaseItemizedService _couponPurchaseItemizedService;
        private readonly CouponSpendItemizedService _couponSpendItemizedService;
        private readonly IdentityService _identityService;
        private readonly UserService _userService;

        public CouponProcessService(CouponService couponService, CouponPurchaseItemizedService couponPurchaseItemizedService, CouponSpendItemizedService couponSpendItemizedService, IdentityService identityService, UserService userService)
        {
            _couponService = couponService;
            _couponPurchaseItemizedService = couponPurchaseItemizedService;
            _couponSpendItemizedService = couponSpendItemizedService;
            _identityService = identityService;
            _userService = userService;
        }

        /// <summary>
        /// Returns 1 for success and 0 for failure, an unknown action, or a null or empty batch.
        /// Repair runs before the switch, so every handler sees the repaired items.
        /// </summary>
        public int Process(CouponPurchaseItemizedModels coupon)
        {
            if (coupon.coupon == null || coupon.coupon.Count < 1) return 0;

            Repair(coupon);

            switch (coupon.action)
            {
                case CouponAction.Validate:
                    return Validate(coupon.coupon) ? 1 : 0;
                case CouponAction.Generate:
                    return Generate(coupon);
                case CouponAction.Purchase:
                    return Purchase(coupon.coupon);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The loop keeps going after a failed item. Status becomes 0 if any item is not redeemable
        /// or its customer has too few points, but items with enough points are still created and
        /// given a point transaction. Example: with 100 points, a price_point of 80 is created and
        /// a price_point of 120 is skipped, which sets status to 0.
        /// </summary>
        private int Purchase(List<CouponPurchaseItemizedModel> coupon)
        {
            var status = 1;

            foreach (var purchase in coupon)
            {

                var customer_id = purchase.customer_id;

                if (!purchase.coupon.is_redeem)
                    status = 0;

                var customer = _identityService.FindById(customer_id);

                if ((decimal) customer.Point >= purchase.coupon.price_point)
                {
                    _couponPurchaseItemizedService.Create(new CouponPurchaseItemizedModel(purchase.coupon, customer));
                    _identityService.AddPointTransaction(purchase);
                }
                else
                {
                    status = 0;
                }
            }

            return status;
        }

        /// <summary>
        /// Returns 0 at the first item whose user does not exist or whose quantity is zero or
        /// negative. Items earlier in the batch have already been created by then.
        /// </summary>
        private int Generate(CouponPurchaseItemizedModels coupon)
        {
            foreach (var purchase in coupon.coupon)
            {
                if (!_userService.Exist(purchase.user_id, false)) { return 0; }

                if (purchase.quantity <= 0) return 0;

                var couponModel = _couponService.Read(purchase.coupon_id);

                _couponPurchaseItemizedService.Create(new CouponPurchaseItemizedModel(purchase, couponModel, purchase.user_id));
            }

            return 1;
        }

        /// <summary>
        /// Returns early when the requested coupons and the stored spend rows match exactly in both
        /// directions, by purchase id and quantity. Otherwise every old spend is undone first, so
        /// validation reads usage counts that no longer include this invoice's earlier redemption.
        /// </summary>
        public void Redeem(Invoice invoice)
        {
            if (invoice.coupon_redeem == null || invoice.coupon_redeem.Count < 1) { return; }

            var list_spend = _couponSpendItemizedService.Read(invoice);

            var current_coupon = new List<CouponPurchaseItemizedModel>();

            bool update = true;
            // Together the two loops check that both lists hold the same entries. For example,
            // with request {A×2} and spends {A×2, B×1}, spend B×1 has no matching request and
            // clears update in this first loop. If there are no spends, the second loop clears it
            // instead.
            foreach (var spend in list_spend)
            {
                if (!invoice.coupon_redeem.Any(x =>
                        x.id == spend.coupon_purchase_itemized_id && x.quantity == spend.quantity))
                {
                    update = false;
                    break;
                }
            }
            foreach (var purchase in invoice.coupon_redeem)
            {
                if (!list_spend.Any(x =>
                        x.coupon_purchase_itemized_id == purchase.id && x.quantity == purchase.quantity))
                {
                    update = false;
                    break;
                }
            }

            if (update) return;

            Undo(list_spend);

            // If validation fails, the invoice loses all coupons, all invoice-level and line-level
            // discounts, and its coupon deduction, which is set to 0.
            if (!Validate(invoice))
            {
                invoice.coupon_redeem = current_coupon;
                invoice.discount_list = new List<InvoiceDiscount>();
                foreach (var invoiceLine in invoice.invoice_line)
                {
                    invoiceLine.discount_list = new List<InvoiceLineDiscount>();
                }
                invoice.use_coupon = false;
                invoice.deduction_coupon = 0;
            }
            else
            {
                invoice.use_coupon = true;

                // An unsaved invoice (id 0) is flagged as using coupons and keeps its requested
                // list, but no spend rows are written, because a spend row needs the invoice id.
                if (invoice.id == 0)
                    return;
                
                // coupon_redeem is then replaced with only the items that Redeemer reports as
                // redeemed.
                foreach (var purchase in invoice.coupon_redeem)
                {
                    if (Redeemer(purchase, invoice.id)) { current_coupon.Add(purchase); }
                }

                

                invoice.coupon_redeem = current_coupon;
            }
        }

        public void Undo(Invoice invoice)
        {
            if (!invoice.use_coupon) return;

            var list_spend = _couponSpendItemizedService.Read(invoice);

            Undo(list_spend);
        }

        /// <summary>
        /// A purchase is voided only when its spend row is actually deleted, so a failed delete
        /// leaves that purchase's usage as it was.
        /// </summary>
        private void Undo(List<CouponSpendItemizedModel> list_spend)
        {
            foreach (var spend in list_spend)
            {
                if (_couponSpendItemizedService.Delete(spend.id, false))
                {
                    _couponPurchaseItemizedService.Void(spend);
                }
            }
        }

        /// <summary>
        /// Rejects the whole batch if any coupon's customer differs from the invoice's customer,
        /// and only then runs the per-coupon checks.
        /// </summary>
        private bool Validate(Invoice invoice)
        {
            if (invoice.coupon_redeem.Any(x => x.customer_id != invoice.customer_id))
            {
                return false;
            }

            return Validate(invoice.coupon_redeem);
        }

        /// <summary>
        /// Stops at the first bad item. Owner, expiry and usage come from the stored purchase
        /// record, while the usage type comes from the request. A one-time coupon must be unspent
        /// and appear only once in the batch. A reload coupon needs a balance (quantity −
        /// usage_count) of at least the total quantity requested for that id: quantity 5 and usage
        /// 3 give a balance of 2, so requests of 1+1 pass and 2+1 fail. Any other usage type fails.
        /// </summary>
        private bool Validate(List<CouponPurchaseItemizedModel> coupon)
        {
            var is_individual_use = false;

            foreach (var purchase in coupon)
            {
                if (!_couponPurchaseItemizedService.Exist(purchase.id)) return false;
                if (purchase.customer_id == 0) return false;

                var read = _couponPurchaseItemizedService.Read(purchase.id);

                if (read.coupon.is_individual_use) is_individual_use = true;

                if (read.customer_id != purchase.customer_id) return false;

                switch (purchase.promo_code_type)
                {
                    case UsageType.OneTimeUsage:
                        if (read.is_expired) return false;

                        if (read.is_spend) return false;

                        if (coupon.Count(x => x.id == purchase.id) > 1) return false;
                        continue;
                    case UsageType.Reload:
                        if (read.is_expired) return false;

                        if (read.usage_count >= read.quantity) return false;

                        var balance = read.quantity - read.usage_count;
                        var sum = coupon.Where(x => x.id == purchase.id).Sum(x => x.quantity);
                        if (balance >= sum)
                            continue;

                        return false;
                    default:
                        return false;
                }
            }

            // If any coupon in the batch is individual-use, the total quantity across the entire
            // batch may be at most 1.
            if (is_individual_use)
                if (coupon.Sum(x => x.quantity) > 1)
                    return false;

            return true;
        }

        /// <summary>
        /// A one-time coupon is marked spent with usage 1. A reload coupon adds the requested
        /// quantity and becomes spent once its usage reaches its quantity: quantity 5, usage 3 and
        /// a request of 2 give usage 5, spent. A spend row then records the quantity against the
        /// invoice.
        /// </summary>
        private bool Redeemer(CouponPurchaseItemizedModel purchase, int invoice_id)
        {
            var item = _couponPurchaseItemizedService.Read(purchase.id);

            if (purchase.promo_code_type == UsageType.OneTimeUsage)
            {
                item.is_spend = true;
                item.usage_count = 1;
            }
            else
            {
                item.usage_count += purchase.quantity;

                if (item.quantity - item.usage_count <= 0) { item.is_spend = true; }
            }
            _couponPurchaseItemizedService.Update(item);

            var spend = new CouponSpendItemizedModel(item, invoice_id, purchase.quantity);
            _couponSpendItemizedService.Create(spend);

            return true;
        }

        /// <summary>
        /// Rebuilds coupon_redeem from the invoice's spend rows, setting each loaded purchase's
        /// quantity to the quantity that was spent. Spend rows whose purchase no longer exists are
        /// left out.
        /// </summary>
        public void Assign(Invoice invoice)
        {
            if (!invoice.use_coupon) return;

            var list_spend = _couponSpendItemizedService.Read(invoice);
            var list_coupon = new List<CouponPurchaseItemizedModel>();
            foreach (var spend in list_spend)
            {
                if (_couponPurchaseItemizedService.Exist(spend.coupon_purchase_itemized_id))
                {
                    var coupon = _couponPurchaseItemizedService.Read(spend.coupon_purchase_itemized_id);
                    coupon.quantity = spend.quantity;
                    list_coupon.Add(coupon);
                }
            }

            invoice.coupon_redeem = list_coupon;
        }

        /// <summary>
        /// When the flag is set but no coupons are listed, the flag is cleared, so Undo and Assign,
        /// which check it, skip the invoice.
        /// </summary>
        public void Repair(Invoice invoice)
        {
            if (!invoice.use_coupon)
                return;
            
            if (invoice.coupon_redeem == null || invoice.coupon_redeem.Count < 1)
            {
                invoice.use_coupon = false;
                return;
            }

            _couponPurchaseItemizedService.Repair(invoice.coupon_redeem);
        }

        private void Repair(CouponPurchaseItemizedModels ms)
        {
            _couponPurchaseItemizedService.Repair(ms.coupon);
        }
    }
}
