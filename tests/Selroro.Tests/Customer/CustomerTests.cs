/*
 * Tests three customer flows against the database: OTP requests through AuthController, earning
 * and spending points, and spends against a bought package. The OTP test points the licence
 * client's process-wide LicenseConfiguration at a local LicenseServerStandIn and checks which
 * requests reach it. The points test overrides the shared conversion rate and restores it in a
 * finally block. The package test computes what is left of a purchase before and after one
 * invoice's spend is voided.
 */
using LicenseServer;
using Selroro.Interfaces;
using Selroro.License.Client.Infrastructure.Public;
using Selroro.License.Client.Request;
using Selroro.License.Client.Service;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Tests.Persistence;
using Xunit;

namespace Selroro.Tests.Customer
{
    /// <summary>Runs alone: the licence client's server setting is shared with the licence tests.</summary>
    [CollectionDefinition("LicenceServer", DisableParallelization = true)]
    public class LicenceServerCollection : ICollectionFixture<TestDatabase> { }

    /// <summary>Customers: the OTP request (AuthController), points (CustomerPointTransactionService, IdentityService) and package spends.</summary>
    [Collection("LicenceServer")]
    public class CustomerTests
    {
        [Fact]
        public void An_otp_request_goes_to_the_licence_server_only_for_the_phone_it_allows()
        {
            // A random ten-digit phone number makes the created customer the only one that matches
            // it. phone + "0" is an eleven-digit number that no customer here has.
            var phone = Random.Shared.NextInt64(1_000_000_000, 9_999_999_999).ToString();
            var customers = new CustomerRepo();
            customers.Create(new CustomerEntity { name = "otp", phone_country_code = "60", phone_no = phone, issue_date = DateTime.Now });
            Assert.Equal("otp", customers.ReadByPhoneNo(phone).name);

            using var server = new LicenseServerStandIn();
            // From this point on, the licence client sends its requests to the local server's Url.
            LicenseConfiguration.SetServer(server.Url);
            LicenseConfiguration.SetApiId("0");
            var controller = new AuthController(new LicenseAuthService(), customers);
            AuthRequest Ask(RequestCode request, string phone_no) =>
                controller.Process(new AuthRequest { request = request, phone_country_code = "60", phone_no = phone_no });

            // Both of these refusals come from the customer lookup. An OTP for an unknown number
            // gives ACCOUNT_DOES_NOT_EXIST, and a registration OTP for a known number gives
            // ACCOUNT_EXIST. The empty Requests list then shows that neither call reached the
            // server.
            Assert.Equal(ErrorCode.ACCOUNT_DOES_NOT_EXIST, Ask(RequestCode.REQUEST_FOR_OTP, phone + "0").error.code);
            Assert.Equal(ErrorCode.ACCOUNT_EXIST, Ask(RequestCode.REQUEST_OTP_FOR_REGISTRATION, phone).error.code);
            Assert.Empty(server.Requests);

            // The licence server stand-in refuses: no OTP is sent.
            Assert.Equal(ErrorCode.UNKNOWN_ERROR, Ask(RequestCode.REQUEST_FOR_OTP, phone).error.code);
            // Only a plain OTP request for the known number gets as far as the server. The
            // server's refusal comes back as UNKNOWN_ERROR.
            Assert.NotEmpty(server.Requests);
        }

        [Fact]
        public void Points_are_earned_once_per_invoice_spent_and_taken_back()
        {
            // AppDb.config is static and shared between tests. ??= creates config and marketing
            // only when they are missing, while point is used without a null check.
            AppDb.config ??= new ConfigModel();
            AppDb.config.marketing ??= new ConfigMarketingModel();
            // The old rate is kept so the finally block can put it back, even if an assert fails.
            var rate = AppDb.config.marketing.point.conversion_rate;
            AppDb.config.marketing.point.conversion_rate = 0.1m;
            try
            {
                var points = new CustomerPointTransactionService(new CustomerPointTransactionRepo());
                var invoice = new Invoice
                {
                    id = Random.Shared.Next(1_000_000, int.MaxValue), customer_id = 5, grand_total = 256.40m, deduction_point = 4,
                    customer = new Selroro.Identity.Models.Customer { Point = 10 }
                };

                // 256.40 × 0.1 = 25.64, which Reward returns as 25, so the fraction is dropped. A
                // second Reward for the same invoice earns 0.
                Assert.Equal(25, points.Reward(invoice));
                Assert.Equal(0, points.Reward(invoice));
                // The invoice's deduction_point of 4 is returned as a spend of -4.
                Assert.Equal(-4, points.Redeem(invoice));
                // The sync adds the invoice's point changes to the customer's balance: 10 + 25 − 4
                // = 31.
                new IdentityService(points).SyncCustomerData(invoice);
                Assert.Equal(31, invoice.customer.Point);

                // Undo takes back the 25 points earned, and RedeemReverse returns the 4 points
                // spent.
                Assert.Equal(-25, points.Undo(invoice));
                Assert.Equal(4, points.RedeemReverse(invoice));
            }
            finally
            {
                AppDb.config.marketing.point.conversion_rate = rate;
            }
        }

        [Fact]
        public void What_is_left_of_a_package_is_what_was_bought_less_what_invoices_spent()
        {
            var spends = new CustomerSpendHistoryService(new CustomerSpendHistoryRepo(), new CustomerSpendHistoryItemizedService(new CustomerSpendIHistoryItemizedRepo()));
            var purchase = new CustomerPurchaseHistoryModel { customer_id = 5, datetime = DateTime.Now };
            // Save is expected to fill purchase.id, which both the itemized lines and the spend
            // line refer to. The itemized lines are attached only in memory.
            new CustomerPurchaseHistoryRepo().Save(purchase);
            purchase.customer_purchase_itemized = new List<CustomerPurchaseHistoryItemizedModel>
            {
                new CustomerPurchaseHistoryItemizedModel { customer_purchase_id = purchase.id, item_id = 11, quantity = 5 },
                new CustomerPurchaseHistoryItemizedModel { customer_purchase_id = purchase.id, item_id = 12, quantity = 1 }
            };
            var invoice = new Invoice
            {
                id = Random.Shared.Next(1_000_000, int.MaxValue), customer_id = 5,
                customer_spend = new List<CustomerSpendHistoryItemizedModel>
                {
                    new CustomerSpendHistoryItemizedModel { customer_purchase_id = purchase.id, item_id = 11, quantity = 2 }
                }
            };
            // Left runs Assign again on the in-memory purchase each time it is called, so
            // available_quantity reflects the spends stored at that moment.
            decimal[] Left()
            {
                spends.Assign(new List<CustomerPurchaseHistoryModel> { purchase });
                return purchase.customer_purchase_itemized.Select(x => x.available_quantity).ToArray();
            }

            spends.Process(invoice);
            // For item 11, 5 bought − 2 spent leaves 3. Item 12 has no spend and stays at 1.
            Assert.Equal(new[] { 3m, 1m }, Left());

            spends.Void(invoice);
            // Voiding the invoice removes its spend, so item 11 is back to 5 and item 12 stays at
            // 1.
            Assert.Equal(new[] { 5m, 1m }, Left());
        }
    }
}
