/*
 * Calls InvoiceService directly on the test database. It covers the money calculation under two
 * settings, and hold, pay and void of one invoice. It also covers the refusal of an outdated copy
 * with its merge, and moving invoices between tags. The hold test creates an invoice with Repiar,
 * Calculate, AttachTimestamp and then Create. Calculate follows the AppDb.config set just before
 * it is called.
 */
using Microsoft.Extensions.DependencyInjection;
using Selroro.Interfaces;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Invoice;
using Xunit;

namespace Selroro.Tests.Invoices
{
    /// <summary>The invoice rules of InvoiceService and the line services it runs, on MariaDB.</summary>
    [Collection("Database")]
    public class InvoiceServiceTests
    {
        /// <summary>The server's repos and services, each as Startup registers them (scoped).</summary>
        private static IServiceProvider Services()
        {
            // ??= fills the path root only when no other test has set it.
            AppDb.path_root ??= Path.GetTempPath();
            var services = new ServiceCollection().AddMemoryCache();
            // Registers every exported, concrete, non-generic class of the server assembly whose
            // name ends in Repo or Service and whose namespace starts with Selroro.Server.
            // Interfaces are not registered.
            foreach (var t in typeof(InvoiceService).Assembly.GetExportedTypes().Where(t =>
                         t.IsClass && !t.IsAbstract && !t.IsGenericType && (t.Name.EndsWith("Repo") || t.Name.EndsWith("Service"))
                         && (t.Namespace ?? "").StartsWith("Selroro.Server.")))
                services.AddScoped(t);
            return services.BuildServiceProvider().CreateScope().ServiceProvider;
        }

        private static InvoiceLine Line(int item_id, params decimal[] prices) => Line(item_id, false, prices);

        /// <summary>
        /// Makes one itemized unit per price, each with the take-out flag, so Line(1, 12.30m,
        /// 12.30m) is a line of two units.
        /// </summary>
        private static InvoiceLine Line(int item_id, bool take_out, params decimal[] prices) => new()
        {
            item_id = item_id,
            uom_type = UomType.Unit,
            invoice_itemized = prices.Select(p => new InvoiceItemizedModel { actual_price = p, actual_price_before_discount = p, is_take_out = take_out }).ToList()
        };

        private static int Item(string name) => (int)new ItemRepo().Create(new ItemEntity { name = name, type = ItemType.Standard });

        private static PaymentModel Payment(bool cash, decimal amount)
        {
            var method = new PaymentMethodEntity { name = cash ? "Cash" : "Card", is_cash = cash, datetime_create = DateTime.Now };
            method.id = (int)new PaymentMethodRepo().Create(method);
            var m = new PaymentModel { payment_method_id = method.id, tender_amount = amount };
            m.payment_method = new PaymentMethodModel();
            m.payment_method.InitInhertedProperties(method);
            return m;
        }

        [Fact]
        public void Totals_discounts_service_charge_tax_and_rounding_of_several_lines()
        {
            var service = Services().GetRequiredService<InvoiceService>();
            // Order builds a fresh invoice each time because Calculate writes its results into the
            // invoice. The subtotal is 2 × 12.30 + 8.45 + 5 = 38.05, of which 29.60 is eaten in;
            // item 2 is take-out.
            Invoice Order() => new()
            {
                invoice_line = [Line(1, 12.30m, 12.30m), Line(2, true, 8.45m), Line(3, 5m)]
            };

            // 10% off, 10% service charge on what is eaten in, 6% tax added on top, to the nearest 0.05
            AppDb.config = new ConfigModel
            {
                service_charge = true, service_charge_rate = 10, tax = true, tax_rate = 6, tax_method = "exclusive",
                rounding_base = 0.05m, rounding_to_nearest = true
            };
            var a = Order();
            a.discount_type = CalcType.Percentage;
            a.discount = 10;
            // 10% of 38.05 is 3.805, kept as 3.81. The eaten-in 29.60 less 10% is 26.64, and its
            // 10% service charge is 2.66. Tax is 6% of 38.05 − 3.81 + 2.66 = 36.90, which is 2.21.
            // Then 36.90 + 2.21 = 39.11 goes to the nearest 0.05 as 39.10, a rounding of −0.01.
            service.Calculate(a);
            Assert.Equal(new[] { 38.05m, 3.81m, 26.64m, 2.66m, 2.21m, -0.01m, 39.10m },
                new[] { a.subtotal, a.discount_amount, a.subtotal_applicable_service_charge, a.service_charge, a.tax, a.rounding, a.grand_total });

            // a flat 5 off, then a 10% coupon; tax included in the prices; rounded up to 0.10 for cash only
            AppDb.config = new ConfigModel
            {
                service_charge = true, service_charge_rate = 10, tax = true, tax_rate = 6, tax_method = "inclusive",
                rounding_base = 0.10m, rounding_up = true
            };
            var b = Order();
            b.discount_type = CalcType.FixedAmount;
            b.discount = 5;
            // The coupon's 10% is taken after the flat discount: 10% of 38.05 − 5 = 33.05 is 3.31.
            b.discount_list = [new InvoiceDiscount { name = "CPN", discount_calc_type = CalcType.Percentage, discount_percent = 10 }];
            b.payment = [Payment(false, 32.05m)];
            // With tax inclusive nothing is added: 38.05 − 5 − 3.31 + 2.31 service charge = 32.05.
            // The tax inside that total is 6/106 of 32.05, which is 1.81. A card payment leaves
            // the total unrounded.
            service.Calculate(b);
            Assert.Equal(new[] { 5m, 3.31m, 3.31m, 2.31m, 1.81m, 0m, 32.05m },
                new[] { b.discount_amount, b.discount_list[0].discount_amount, b.deduction_coupon, b.service_charge, b.tax, b.rounding, b.grand_total });

            b.payment = [Payment(true, 40m)];
            // The same invoice with a cash payment rounds 32.05 up to 32.10, a rounding of 0.05.
            service.Calculate(b);
            Assert.Equal((0.05m, 32.10m), (b.rounding, b.grand_total));
        }

        [Fact]
        public void Hold_pay_and_void_an_invoice()
        {
            AppDb.config = new ConfigModel();
            var service = Services().GetRequiredService<InvoiceService>();
            var soup = Item("soup");
            var rice = Item("rice");

            // hold: the order is kept with its lines, open and on the kitchen's list
            var invoice = new Invoice { type = InvoiceType.DineIn, status = InvoiceStatus.Pending, action = InvoiceAction.Create, invoice_line = [Line(soup, 10m, 10m), Line(rice, 4.5m)] };
            service.Repiar(invoice);
            service.Calculate(invoice);
            service.AttachTimestamp(invoice);
            service.Create(invoice);
            var held = service.Read(invoice.id, false);
            // The invoice holds 10 + 10 + 4.5 = 24.5 over three itemized units in two lines.
            Assert.Equal((InvoiceStatus.Pending, 24.5m, 3), (held.status, held.grand_total, held.invoice_line.Sum(x => x.invoice_itemized.Count)));
            // Read() lists the open invoices, and the kitchen list holds this invoice too.
            Assert.Contains(service.Read().invoice, x => x.id == invoice.id);
            Assert.Contains(service.ReadAllKitchenInvoices(), x => x.id == invoice.id);

            // pay: closed with its payment, no longer open, on the paid pages
            held.action = InvoiceAction.Payment;
            held.payment = [Payment(true, 30m)];
            service.Calculate(held);
            // Update is given what Compare returns for the edited copy.
            service.Update(held, service.Compare(held));
            var paid = service.Read(invoice.id, false);
            Assert.Equal(InvoiceStatus.Paid, paid.status);
            Assert.NotEqual(default, paid.datetime_close);
            Assert.True(Assert.Single(paid.payment).payment_method.is_cash);
            Assert.DoesNotContain(service.Read().invoice, x => x.id == invoice.id);
            Assert.Contains(service.Read(0, 100).invoice, x => x.id == invoice.id);

            // void: the row stays, void and deleted, without its lines and payments
            service.Delete(service.Compare(paid, ObjectState.Delete), new Etc { void_reason = "wrong table" });
            // Delete, given Compare for ObjectState.Delete and a void reason, marks the row void
            // instead of removing it: Read still finds it while Exist is false.
            var voided = service.Read(invoice.id, false);
            Assert.False(service.Exist(invoice.id));
            Assert.Equal((InvoiceStatus.Void, "wrong table", 0), (voided.status, voided.etc.void_reason, voided.invoice_line.Count));
            // Payments come back null rather than as an empty list.
            Assert.Null(voided.payment);
            Assert.Contains(service.ReadVoidInvoices(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), false, true, true), x => x.id == invoice.id);
        }

        [Fact]
        public void An_outdated_copy_is_refused_and_its_new_items_merged_into_the_stored_invoice()
        {
            AppDb.config = new ConfigModel();
            var service = Services().GetRequiredService<InvoiceService>();
            var tea = Item("tea");
            var cake = Item("cake");
            var invoice = new Invoice { status = InvoiceStatus.Pending, invoice_line = [Line(tea, 3m)] };
            service.Repiar(invoice);
            service.AttachTimestamp(invoice);
            service.Create(invoice);

            // Two copies are read with the same timestamp.
            var stale = service.Read(invoice.id, false);
            var other = service.Read(invoice.id, false);
            Assert.True(service.ValidateTimestamp(other));
            // After UpdateTimestamp on one copy, the other copy no longer validates.
            service.UpdateTimestamp(other);
            Assert.False(service.ValidateTimestamp(stale));

            // The outdated copy gains another tea unit and a cake line on top of the stored tea.
            stale.invoice_line.Add(Line(tea, 3m));
            stale.invoice_line.Add(Line(cake, 6m));
            service.Repiar(stale);
            // Merge folds the outdated copy's extra items into the stored invoice, joining the tea
            // lines into one line of two units.
            var merged = service.Merge(stale);
            service.Calculate(merged);
            Assert.Equal(InvoiceAction.Merge, merged.action);
            Assert.Equal(new[] { (tea, 2), (cake, 1) }, merged.invoice_line.Select(x => (x.item_id, x.invoice_itemized.Count)).ToArray());
            // The merged total is 3 + 3 + 6 = 12.
            Assert.Equal(12m, merged.grand_total);
        }

        [Fact]
        public void Tag_update_moves_the_listed_or_the_other_invoices_of_a_tag()
        {
            AppDb.config = new ConfigModel();
            var service = Services().GetRequiredService<InvoiceService>();
            // A random tag high in the range makes a clash with rows of earlier runs unlikely, and
            // the −10 leaves room for tag + 1 and tag + 2.
            var tag = Random.Shared.Next(100000, int.MaxValue - 10);
            var ids = Enumerable.Range(0, 3).Select(_ =>
            {
                var i = new Invoice { tag_id = tag, status = InvoiceStatus.Paid };
                service.Create(i);
                return i.id;
            }).ToArray();

            // INCLUSIVE moves only the listed invoice, ids[0], to tag + 1.
            service.UpdateTag(new TransactionModel { action = ActionCode.TRANSACTION_INVOICE_TAG_UPDATE, invoice_applying_type = ApplyingType.INCLUSIVE, with_tag = tag, invoice_id_list = [ids[0]], to_tag = tag + 1 });
            // EXCLUSIVE moves the tag's invoices except the listed ids[1]. Since ids[0] has
            // already left the tag, only ids[2] goes to tag + 2.
            service.UpdateTag(new TransactionModel { action = ActionCode.TRANSACTION_INVOICE_TAG_UPDATE, invoice_applying_type = ApplyingType.EXCLUSIVE, with_tag = tag, invoice_id_list = [ids[1]], to_tag = tag + 2 });

            Assert.Equal(new[] { tag + 1, tag, tag + 2 }, ids.Select(id => service.Read(id, false).tag_id).ToArray());
            // The page filtered by tag + 2 holds ids[2] alone.
            Assert.Equal(ids[2], Assert.Single(service.Read(0, 10, tag + 2).invoice).id);
        }
    }
}
