/*
 * Runs the menu services through a real DI container. Services registers every repo, service and
 * ItemController as scoped and hands back a new scope's provider. Tests save items with modifiers
 * and variants, combos and packages through ItemService.Save, then read them back from a new
 * provider, so the values come from the database rather than the first scope's objects. They also
 * check that parts dropped from a model before a re-save are removed. Stock changes go through
 * ItemController.
 */
using Microsoft.Extensions.DependencyInjection;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Service.Implementation.Product.Combo;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Server.Service.Implementation.Product.Package;
using Selroro.Server.Service.Implementation.User;
using Xunit;

namespace Selroro.Tests.Menu
{
    /// <summary>The menu's services as Startup registers them, on MariaDB.</summary>
    [Collection("Database")]
    public class MenuTests
    {
        private static IServiceProvider Services()
        {
            // `??=` sets the temp directory only when no test has set path_root yet.
            AppDb.path_root ??= Path.GetTempPath();
            // The memory cache is registered for any of these constructors that take IMemoryCache.
            var services = new ServiceCollection().AddMemoryCache();
            foreach (var t in new[]
                     {
                         typeof(CategoryRepo), typeof(CategoryService), typeof(ItemRepo), typeof(ItemService),
                         typeof(ItemModifierRepo), typeof(ItemModifierService), typeof(PackageRepo), typeof(PackageService),
                         typeof(PackageItemRepo), typeof(PackageItemService), typeof(UserRepo), typeof(UserService),
                         typeof(ComboRepo), typeof(ComboService), typeof(ComboGroupRepo), typeof(ComboGroupService),
                         typeof(ComboItemRepo), typeof(ComboItemService), typeof(VariantRepo), typeof(VariantService),
                         typeof(VariantDefinitionRepo), typeof(VariantDefinitionService), typeof(AttributeRepo),
                         typeof(AttributeService), typeof(AttributeItemRepo), typeof(AttributeItemService), typeof(ItemController)
                     })
                services.AddScoped(t);
            // Each call creates a new scope, so each call gets its own repo and service instances.
            return services.BuildServiceProvider().CreateScope().ServiceProvider;
        }

        /// <summary>
        /// The new item's stock defaults to 0 unless given.
        /// </summary>
        private static int NewItem(IServiceProvider sp, string name, int stock = 0) =>
            (int)sp.GetRequiredService<ItemService>().Save(new ItemModel { name = name, stock = stock }, false);

        [Fact]
        public void An_item_with_options_and_variants_is_read_back_whole()
        {
            var sp = Services();
            // Create returns the attribute with ids filled in, which the variant definitions below
            // refer to.
            var size = sp.GetRequiredService<AttributeService>().Create(new AttributeModel
            {
                name = "Size", attribute_item = [new AttributeItemModel { name = "Large" }, new AttributeItemModel { name = "Small" }]
            });
            // Variant(0) is "Latte Large" at price 5; Variant(1) is "Latte Small" at price 4.
            VariantModel Variant(int n) => new()
            {
                item = new ItemEntity { name = "Latte " + size.attribute_item[n].name, price = 5 - n },
                variant_definition = [new VariantDefinitionModel { attribute_id = size.id, attribute_item_id = size.attribute_item[n].id }]
            };
            var item = new ItemModel
            {
                name = "Latte", type = ItemType.PARENT,
                modifier = [new ItemModifierModel { name = "Oat milk", price = 0.5m }],
                variant = [Variant(0), Variant(1)]
            };
            var id = (int)sp.GetRequiredService<ItemService>().Save(item);

            var read = Services().GetRequiredService<ItemService>().Read(id);
            Assert.Equal("Oat milk", Assert.Single(read.modifier).name);
            // plus_plus comes back true although the model never set it.
            Assert.True(read.plus_plus);
            Assert.Equal(["Latte Large", "Latte Small"], read.variant.Select(x => x.item.name));
            Assert.All(read.variant, x => Assert.Equal(ItemType.VARIANT, x.item.type));
            Assert.Equal(["Large", "Small"], read.variant.Select(x => Assert.Single(x.variant_definition).attribute_item_name));
            // The single attribute read back lists both items used by the variants.
            Assert.Equal(["Large", "Small"], Assert.Single(read.attribute).attribute_item.Select(x => x.name));

            // Small is kept to check afterwards that its variant item was deleted.
            var small = read.variant[1];
            read.modifier.Clear();
            read.variant.RemoveAt(1);
            // The re-save sends the model without its modifier and second variant, and both are
            // removed from the database.
            Services().GetRequiredService<ItemService>().Save(read);
            read = Services().GetRequiredService<ItemService>().Read(id);
            Assert.Empty(read.modifier);
            Assert.Equal("Latte Large", Assert.Single(read.variant).item.name);
            Assert.False(Services().GetRequiredService<ItemService>().Exist(small.variant_item_id));
        }

        [Fact]
        public void Sold_out_sets_the_stock_to_zero_and_restock_adds_to_it()
        {
            var sp = Services();
            var id = NewItem(sp, "Cheesecake", 7);
            var controller = sp.GetRequiredService<ItemController>();

            // Sold out sets stock to 0, and both the repo and the service then read 0.
            controller.SoldoutItem(new ItemModel { id = id });
            Assert.Equal(0, sp.GetRequiredService<ItemRepo>().Read(id).stock);
            Assert.Equal(0, sp.GetRequiredService<ItemService>().Read(id).stock);

            controller.RestockItems([new ItemModel { id = id, restock = 3 }]);
            // Restocking 3 onto a stock of 0 reads back as 300 from ItemService.
            Assert.Equal(300, sp.GetRequiredService<ItemService>().Read(id).stock);
        }

        [Fact]
        public void A_combo_keeps_its_groups_in_order_with_their_items()
        {
            var sp = Services();
            int soup = NewItem(sp, "Soup"), tea = NewItem(sp, "Tea"), coffee = NewItem(sp, "Coffee");
            // The groups are given out of order: Drink with sequence 2 first, Starter with
            // sequence 1 second.
            var combo = new ItemModel
            {
                name = "Set lunch", type = ItemType.Combo,
                combo = new ComboModel
                {
                    combo_group =
                    [
                        new ComboGroupModel { name = "Drink", quota = 1, sequence = 2, combo_item = [new ComboItemModel { item_id = tea }, new ComboItemModel { item_id = coffee, price = 1 }] },
                        new ComboGroupModel { name = "Starter", quota = 1, sequence = 1, combo_item = [new ComboItemModel { item_id = soup }] }
                    ]
                }
            };
            var id = (int)sp.GetRequiredService<ItemService>().Save(combo);

            var read = Services().GetRequiredService<ItemService>().Read(id).combo;
            // Read returns the groups sorted by sequence, so Starter comes first.
            Assert.Equal(["Starter", "Drink"], read.combo_group.Select(x => x.name));
            Assert.Equal(["Tea", "Coffee"], read.combo_group[1].combo_item.Select(x => x.item.name));

            var drink = read.combo_group[1];
            drink.combo_item.RemoveAt(0);
            read.combo_group.RemoveAt(0);
            // The re-save sends the read-back groups with their ids, without Starter and without
            // Tea.
            combo.combo = read;
            Services().GetRequiredService<ItemService>().Save(combo);

            read = Services().GetRequiredService<ItemService>().Read(id).combo;
            // The remaining group keeps its id, so it was updated in place rather than created
            // again.
            Assert.Equal(drink.id, Assert.Single(read.combo_group).id);
            Assert.Equal(coffee, Assert.Single(read.combo_group[0].combo_item).item_id);
        }

        [Fact]
        public void A_package_keeps_only_the_items_last_saved()
        {
            var sp = Services();
            int rice = NewItem(sp, "Rice"), egg = NewItem(sp, "Egg");
            var package = new ItemModel
            {
                name = "Bento", type = ItemType.PACKAGE,
                package = new PackageModel { price = 9, package_item = [new PackageItemModel { item_id = rice, quantity = 2 }, new PackageItemModel { item_id = egg, quantity = 1 }] }
            };
            var id = (int)sp.GetRequiredService<ItemService>().Save(package);

            var read = Services().GetRequiredService<ItemService>().Read(id).package;
            Assert.Equal([rice, egg], read.package_item.Select(x => x.item_id));

            // Keeping only the egg line means rice must disappear on re-save.
            read.package_item = [read.package_item[1]];
            package.package = read;
            Services().GetRequiredService<ItemService>().Save(package);
            Assert.Equal(egg, Assert.Single(Services().GetRequiredService<ItemService>().Read(id).package.package_item).item_id);
        }
    }
}
