/*
 * Round-trips vouchers and price rules through the database. The voucher test creates a voucher,
 * fills an invoice's voucher line from it with Repair, saves the line with Create, and reads lines
 * back per invoice with Assign. The rule test creates, rereads, updates and deletes a rule through
 * RuleController and RuleManager. It checks the ids stored for each rule item and the refusals of
 * a repeated create and a repeated delete. The rule steps run with a changed database setting that
 * is restored in a finally block.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Interfaces;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Voucher;
using Selroro.Tests.Persistence;
using Xunit;

namespace Selroro.Tests.Customer
{
    /// <summary>Vouchers on invoices (VoucherController, VoucherItemizedService) and price rules (job S3: RuleController, RuleManager).</summary>
    [Collection("Database")]
    public class VoucherRuleTests
    {
        [Fact]
        public void An_invoices_vouchers_are_kept_and_read_back_with_their_amount()
        {
            var voucherRepo = new VoucherRepo();
            // Create returns the new voucher's id, which is cast to int for use as voucher_id.
            var voucher_id = (int)voucherRepo.Create(new VoucherEntity { discount_amount = 12.5m, datetime_create = DateTime.Now });
            var vouchers = new VoucherService(voucherRepo);
            var service = new VoucherItemizedService(new VoucherItemizedRepo(), vouchers, voucherRepo);
            Assert.Contains(new VoucherController(vouchers).Read().voucher, x => x.id == voucher_id);

            var invoice = new Invoice { id = Random.Shared.Next(1_000_000, int.MaxValue), use_voucher = true };
            // The line's voucher starts as null, so the 12.5 asserted next can only come from
            // Repair looking the voucher up by voucher_id.
            invoice.voucher.Add(new VoucherItemizedModel { voucher_id = voucher_id, quantity = 2, voucher = null });
            service.Repair(invoice);
            Assert.Equal(12.5m, invoice.voucher[0].voucher.discount_amount);
            // For this invoice with one voucher line, Create returns 1.
            Assert.Equal(1, service.Create(invoice));

            var read = new Invoice { id = invoice.id, use_voucher = true };
            // without has use_voucher false and an id with no stored lines, so Assign must leave
            // its voucher list empty.
            var without = new Invoice { id = invoice.id + 1 };
            service.Assign(new List<Invoice> { read, without });
            var itemized = Assert.Single(read.voucher);
            // The quantity of 2 and the voucher's 12.5 amount survive being saved and read back.
            Assert.Equal((voucher_id, 2m, 12.5m), (itemized.voucher_id, itemized.quantity, itemized.voucher.discount_amount));
            Assert.Empty(without.voucher);
        }

        [Fact]
        public async Task A_price_rule_keeps_the_items_and_categories_it_is_given()
        {
            // rule_item.created_at is left out of the INSERT: its zero date is read as DateTime.MinValue.
            Environment.SetEnvironmentVariable(TestDatabase.Setting, TestDatabase.ConnectionString + ";ConvertZeroDateTime=True");
            try
            {
                await RuleRoundTrip();
            }
            finally
            {
                Environment.SetEnvironmentVariable(TestDatabase.Setting, TestDatabase.ConnectionString);
            }
        }

        /// <summary>
        /// The steps depend on each other in order: create, reread, refused re-create, update,
        /// delete, refused delete. Each one uses the state the step before it left behind.
        /// </summary>
        private static async Task RuleRoundTrip()
        {
            var manager = new RuleManager(new RuleRepo());
            var controller = new RuleController(new RuleRepo(), manager, new RuleItemRepo());
            var rule = new Rule
            {
                name = Guid.NewGuid().ToString("N"),
                rule_items = new List<RuleItem>
                {
                    new RuleItem { model = "item", applying_type = ApplyingType.INCLUSIVE, discount_percent = 10, ids = new List<int> { 1, 2 } },
                    new RuleItem { model = "category", applying_type = ApplyingType.EXCLUSIVE, discount_amount = 3, ids = new List<int> { 7 } }
                }
            };

            Assert.IsType<OkObjectResult>(await controller.CreateAsync(rule));
            // GetByIdAsync rereads the rule from the database, using the id that CreateAsync put
            // on rule.
            var created = await manager.GetByIdAsync(rule.id);
            Assert.Equal(new[] { 1, 2 }, created.rule_items.Single(x => x.applying_type == ApplyingType.INCLUSIVE).ids);
            Assert.Equal(new[] { 7 }, created.rule_items.Single(x => x.applying_type == ApplyingType.EXCLUSIVE).ids);
            // Creating the reread rule again, with its stored id and name, is refused with 422.
            Assert.IsType<UnprocessableEntityObjectResult>(await controller.CreateAsync(created));

            // Updating with only the category item must remove the item rule item from storage,
            // leaving one rule item.
            created.rule_items.RemoveAll(x => x.model == "item");
            Assert.IsType<OkObjectResult>(await controller.UpdateAsync(created));
            Assert.Equal("category", Assert.Single((await manager.GetByIdAsync(rule.id)).rule_items).model);

            Assert.IsType<OkObjectResult>(await controller.DeleteAsync(rule.id));
            Assert.DoesNotContain(await manager.GetAllAsync(), x => x.id == rule.id);
            // Deleting the same id a second time returns 404.
            Assert.IsType<NotFoundObjectResult>(await controller.DeleteAsync(rule.id));
        }
    }
}
