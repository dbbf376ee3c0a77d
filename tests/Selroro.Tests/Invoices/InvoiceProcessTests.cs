/*
 * Drives dine-in orders through InvoiceController, InvoiceProcessService and
 * QRcodeOrderProcessService on the test database. It covers hold, pay and void on a table, table
 * switching, and approval of a QR order into an invoice. Each test builds its services with
 * Services from one root class and creates its own items, sections, tables and cash methods
 * through the repos. It then checks both the answers and the rows read back, including each
 * table's status and invoice id.
 */
using Microsoft.Extensions.DependencyInjection;
using Selroro.Interfaces;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Qrcode;
using Xunit;

namespace Selroro.Tests.Invoices
{
    /// <summary>Orders through the invoice process as the invoice and QR order endpoints run it, on MariaDB.</summary>
    [Collection("Database")]
    public class InvoiceProcessTests
    {
        /// <summary>The classes the given ones are built from, each registered as Startup does (scoped).</summary>
        private static IServiceProvider Services(params Type[] roots)
        {
            // ??= leaves a path that another test set and otherwise fills it with the temp folder.
            AppDb.path_root ??= Path.GetTempPath();
            var services = new ServiceCollection().AddMemoryCache().AddLogging();
            // Add registers a concrete Selroro class before walking every parameter of every
            // constructor. This way each class is added once and constructor cycles end.
            // Interfaces, abstract classes and types outside Selroro are not registered here.
            void Add(Type t)
            {
                if (!t.IsClass || t.IsAbstract || !(t.Namespace ?? "").StartsWith("Selroro") || services.Any(s => s.ServiceType == t)) return;
                services.AddScoped(t);
                foreach (var p in t.GetConstructors().SelectMany(c => c.GetParameters())) Add(p.ParameterType);
            }
            foreach (var t in roots) Add(t);
            // Everything is resolved from one scope, so each scoped class is a single instance
            // shared by all services a test gets.
            return services.BuildServiceProvider().CreateScope().ServiceProvider;
        }

        private static int Item(string name) => (int)new ItemRepo().Create(new ItemEntity { name = name, type = ItemType.Standard });

        /// <summary>
        /// Builds one unit at the given price, with the price before discount equal to it, so the
        /// two prices show no discount.
        /// </summary>
        private static InvoiceLine Line(int item_id, decimal price) => new()
        {
            item_id = item_id,
            uom_type = UomType.Unit,
            invoice_itemized = [new InvoiceItemizedModel { actual_price = price, actual_price_before_discount = price }]
        };

        /// <summary>
        /// Each table gets a fresh section with a Guid name, keeping section names unique between
        /// tests.
        /// </summary>
        private static TableModel Table(IServiceProvider sp)
        {
            var tables = sp.GetRequiredService<TableService>();
            var section_id = sp.GetRequiredService<SectionService>().Create(new SectionModel { name = Guid.NewGuid().ToString("N") });
            return tables.Read((int)tables.Create(new TableModel { section_id = section_id, name = "T" }));
        }

        /// <summary>
        /// Creates a cash payment method row and a payment of the given tender that carries the
        /// method, copied in through InitInhertedProperties.
        /// </summary>
        private static PaymentModel Cash(decimal amount)
        {
            var method = new PaymentMethodEntity { name = "Cash", is_cash = true, datetime_create = DateTime.Now };
            method.id = (int)new PaymentMethodRepo().Create(method);
            var m = new PaymentModel { payment_method_id = method.id, tender_amount = amount };
            m.payment_method = new PaymentMethodModel();
            m.payment_method.InitInhertedProperties(method);
            return m;
        }

        [Fact]
        public void An_order_is_held_on_its_table_paid_and_voided()
        {
            AppDb.config = new ConfigModel();
            var sp = Services(typeof(InvoiceController));
            var controller = sp.GetRequiredService<InvoiceController>();
            var invoices = sp.GetRequiredService<InvoiceService>();
            var tables = sp.GetRequiredService<TableService>();
            var table = Table(sp);
            var (noodles, tea) = (Item("noodles"), Item("tea"));

            // held: kept open with its lines, the table taken by it
            var held = controller.Process(new Invoice
            {
                type = InvoiceType.DineIn, action = InvoiceAction.Create, table_id = table.id, pax = 2,
                invoice_line = [Line(noodles, 9m), Line(tea, 2.5m)]
            });
            Assert.Null(held.error);
            var stored = invoices.Read(held.id, false);
            // The invoice is pending with 9 + 2.5 = 11.5 over the two lines.
            Assert.Equal((InvoiceStatus.Pending, 11.5m, 2), (stored.status, stored.grand_total, stored.invoice_line.Count));
            Assert.Equal((TableStatus.OpenInvoice, held.id), (tables.Read(table.id).status, tables.Read(table.id).invoice_id));

            // a second order on the taken table is refused with the table's invoice
            var other = controller.Process(new Invoice { type = InvoiceType.DineIn, action = InvoiceAction.Create, table_id = table.id, invoice_line = [Line(tea, 1m)] });
            Assert.Equal((ErrorCode.Table_Occupied_201, held.id), (other.error.code, other.id));

            // paid: closed with its payment, the table free again
            stored.action = InvoiceAction.Payment;
            // A 20 cash tender covers the 11.5 total.
            stored.payment = [Cash(20m)];
            // The copy read back from the database is sent, with its action changed to Payment.
            var paid = controller.Process(stored);
            Assert.Null(paid.error);
            Assert.Equal(InvoiceStatus.Paid, invoices.Read(held.id, false).status);
            Assert.Equal((TableStatus.Open, 0), (tables.Read(table.id).status, tables.Read(table.id).invoice_id));

            // voided: the row kept as void with its reason
            paid = invoices.Read(held.id, false);
            // The paid invoice is read again so the void works on its state after payment.
            paid.action = InvoiceAction.Void;
            paid.etc = new Etc { void_reason = "wrong order" };
            Assert.Null(controller.Process(paid).error);
            var voided = invoices.Read(held.id, false);
            Assert.Equal((InvoiceStatus.Void, "wrong order"), (voided.status, voided.etc.void_reason));
            // Exist is false for the voided invoice even though Read still returns its row.
            Assert.False(invoices.Exist(held.id));
        }

        [Fact]
        public void An_order_moves_to_a_free_table_only()
        {
            AppDb.config = new ConfigModel();
            // Only InvoiceProcessService and what its constructors need are registered.
            var sp = Services(typeof(InvoiceProcessService));
            var process = sp.GetRequiredService<InvoiceProcessService>();
            var tables = sp.GetRequiredService<TableService>();
            var (from, to, taken) = (Table(sp), Table(sp), Table(sp));
            var soup = Item("soup");
            Invoice Open(int table_id) => process.Process(new Invoice
                { type = InvoiceType.DineIn, action = InvoiceAction.Create, table_id = table_id, invoice_line = [Line(soup, 4m)] });
            // invoice keeps the object that Process returned for the first table, and it is reused
            // for both switch attempts.
            var invoice = Open(from.id);
            Open(taken.id);

            invoice.action = InvoiceAction.Switch;
            invoice.table_switch_id = taken.id;
            // The target table already holds the second invoice, so the switch is refused.
            Assert.Equal(ErrorCode.INVOICE_TABLE_SWITCH_FAILED, process.Process(invoice).error.code);

            // The refusal is cleared from the object before the retry to the free table.
            invoice.error = null;
            invoice.table_switch_id = to.id;
            Assert.Null(process.Process(invoice).error);
            Assert.Equal(to.id, new InvoiceRepo().Read(invoice.id).table_id);
            // The invoice's stored table id, the target table and the source table all change
            // together.
            Assert.Equal((TableStatus.OpenInvoice, invoice.id), (tables.Read(to.id).status, tables.Read(to.id).invoice_id));
            Assert.Equal((TableStatus.Open, 0), (tables.Read(from.id).status, tables.Read(from.id).invoice_id));
        }

        [Fact]
        public void A_QR_order_sent_from_a_table_is_approved_into_its_invoice()
        {
            AppDb.config = new ConfigModel();
            // InvoiceProcessService is also resolved below, so it has to be reachable through the
            // constructors of QRcodeOrderProcessService, or GetRequiredService would throw.
            var sp = Services(typeof(QRcodeOrderProcessService));
            var process = sp.GetRequiredService<InvoiceProcessService>();
            var orders = sp.GetRequiredService<QRcodeOrderService>();
            var table = Table(sp);

            // the customer's order waits for the staff
            var sent = process.Process(new Invoice
                { type = InvoiceType.DineIn, action = InvoiceAction.QRcode_Order_Pending, table_id = table.id, invoice_line = [Line(Item("satay"), 6m), Line(Item("juice"), 3m)] });
            Assert.Null(sent.error);
            var order = orders.ReadByTableId(table.id, QRcodeOrderStatus.PENDING);
            // A pending QR order leaves the table without an invoice, id 0.
            Assert.Equal(0, sp.GetRequiredService<TableService>().Read(table.id).invoice_id);

            // approved: the order becomes the table's invoice
            Assert.Equal(1, sp.GetRequiredService<QRcodeOrderProcessService>().Process(new QRcodeOrderModel { id = order.id, action = QRcodeOrderAction.APPROVE }));
            var invoice_id = sp.GetRequiredService<TableService>().Read(table.id).invoice_id;
            var invoice = sp.GetRequiredService<InvoiceService>().Read(invoice_id, false);
            // The invoice holds 6 + 3 = 9 over the two lines.
            Assert.Equal((InvoiceStatus.Pending, 9m, 2), (invoice.status, invoice.grand_total, invoice.invoice_line.Count));
            Assert.Equal(QRcodeOrderStatus.APPROVED, orders.Read(order.id, QRcodeOrderStatus.APPROVED).status);
            // A second approval of the now approved order returns 0.
            Assert.Equal(0, sp.GetRequiredService<QRcodeOrderProcessService>().Process(new QRcodeOrderModel { id = order.id, action = QRcodeOrderAction.APPROVE }));
        }
    }
}
