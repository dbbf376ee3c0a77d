/*
 * Tests that once an ordered item carries a price rule, ItemsController reprices every item on the
 * menu it returns, while the menu ItemService keeps stays unchanged. The rule has an inclusive
 * rule item (10% off one random category) and an exclusive rule item (a fixed 1 off everything
 * except one item). Two items are created before the rule, and the ordered item after it, carrying
 * the rule's id. The controller comes from a service provider assembled by reflection over
 * constructor parameters. The database setting is changed for the test and restored in a finally
 * block.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Selroro.Interfaces;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Tests.Persistence;
using Xunit;

namespace Selroro.Tests.Customer
{
    /// <summary>A price rule's rule items repricing the menu for an order (ItemsController, job S3).</summary>
    [Collection("Database")]
    public class RepricingTests
    {
        /// <summary>
        /// Registers root as scoped, then does the same, recursively, for every constructor
        /// parameter type that is a concrete class in a namespace starting with Selroro. Any other
        /// parameter type resolves only if the memory cache or logging registrations provide it.
        /// </summary>
        private static IServiceProvider Services(Type root)
        {
            // Static AppDb settings get defaults only when nothing has set them yet.
            AppDb.path_root ??= Path.GetTempPath();
            AppDb.config ??= new ConfigModel();
            var services = new ServiceCollection().AddMemoryCache().AddLogging();
            void Add(Type t)
            {
                // A type is registered before its parameters are visited, so the Any check stops
                // the recursion on a cycle or on a type that is reached twice. A null namespace
                // counts as empty and is skipped.
                if (!t.IsClass || t.IsAbstract || !(t.Namespace ?? "").StartsWith("Selroro") || services.Any(s => s.ServiceType == t)) return;
                services.AddScoped(t);
                foreach (var p in t.GetConstructors().SelectMany(c => c.GetParameters())) Add(p.ParameterType);
            }
            Add(root);
            // The provider of a scope is returned, so scoped services taken from it later, such as
            // ItemService, are the same instances the controller received.
            return services.BuildServiceProvider().CreateScope().ServiceProvider;
        }

        [Fact]
        public async Task A_rule_reprices_its_included_category_and_all_but_its_excluded_item()
        {
            // rule_item.created_at is left out of the INSERT: its zero date is read as DateTime.MinValue.
            Environment.SetEnvironmentVariable(TestDatabase.Setting, TestDatabase.ConnectionString + ";ConvertZeroDateTime=True");
            try
            {
                int Item(int category_id, decimal price, int rule = 0) =>
                    (int)new ItemRepo().Create(new ItemEntity { name = "i", type = ItemType.Standard, category_id = category_id, price = price, rule_id = rule });
                // category + 1 is a different category that holds only the other item.
                var category = Random.Shared.Next(1_000_000, int.MaxValue);
                var (excluded, other) = (Item(category, 20m), Item(category + 1, 30m));
                var rule = new Rule
                {
                    name = Guid.NewGuid().ToString("N"),
                    rule_items = new List<RuleItem>
                    {
                        new RuleItem { model = "category", applying_type = ApplyingType.INCLUSIVE, discount_calc_type = CalcType.Percentage, discount_percent = 10, ids = new List<int> { category } },
                        new RuleItem { model = "item", applying_type = ApplyingType.EXCLUSIVE, discount_calc_type = CalcType.FixedAmount, discount_amount = 1, ids = new List<int> { excluded } }
                    }
                };
                Assert.IsType<OkObjectResult>(await new RuleController(new RuleRepo(), new RuleManager(new RuleRepo()), new RuleItemRepo()).CreateAsync(rule));
                // CreateAsync sets rule.id. The ordered item is created afterwards so that it can
                // carry the rule.
                var ordered = Item(category, 10m, rule.id);

                var sp = Services(typeof(ItemsController));
                // Only the ordered item is on the invoice, yet the response also reprices the two
                // items that do not carry the rule.
                var invoice = new Invoice { type = InvoiceType.TakeAway, invoice_line = [new InvoiceLine { item_id = ordered, quantity = 1, uom_type = UomType.Unit }] };
                var result = await sp.GetRequiredService<ItemsController>().GetItemsDiscountedPriceAsync(invoice);

                var items = Assert.IsType<ObjectsResponse<ItemModel>>(Assert.IsType<OkObjectResult>(result).Value).data;
                decimal? Repriced(int id) => items.Single(x => x.id == id).repricing?.amount;
                Assert.Equal(9m, Repriced(ordered));   // in the category, not excluded: 10% off or 1 off
                Assert.Equal(18m, Repriced(excluded)); // excluded item: only the category's 10% off
                Assert.Equal(29m, Repriced(other));    // outside the category: only "all but the excluded" 1 off
                // the menu the service keeps is left as it was: the next order starts from the plain prices
                Assert.All(sp.GetRequiredService<ItemService>().Get().item, x => Assert.Null(x.repricing));
            }
            finally
            {
                // Puts back the plain connection string, so ConvertZeroDateTime does not carry
                // over into later tests.
                Environment.SetEnvironmentVariable(TestDatabase.Setting, TestDatabase.ConnectionString);
            }
        }
    }
}
