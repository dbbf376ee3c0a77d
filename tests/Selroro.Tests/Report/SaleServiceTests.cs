/*
 * Creates two payment methods and two paid invoices with their payments on a random day. It then
 * reads SaleService's master data for that day and checks per-method subtotals and counts, sale,
 * net sale, pax and sale per pax. The random day keeps invoices from other runs out of the range.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Sale;
using Selroro.Tests.Kitchen;
using Xunit;

namespace Selroro.Tests.Report
{
    /// <summary>The sales master data (SaleService) of a date range on MariaDB: the figures every report and slip prints.</summary>
    [Collection("Database")]
    public class SaleServiceTests
    {
        [Fact]
        public void A_days_sales_total_by_payment_method_with_tax_and_pax_counted_by_bill_when_none_is_given()
        {
            // Sets the root only when no earlier test has set it, and uses a default config.
            AppDb.path_root ??= Path.GetTempPath();
            AppDb.config = new ConfigModel();
            var day = new DateTime(2100, 1, 1).AddDays(Random.Shared.Next(36500));   // a day of its own in a database the runs share
            // A local helper that stores a payment method and returns its new id.
            int Method(string name, bool cash) => (int)new PaymentMethodRepo().Create(new PaymentMethodEntity { name = name, is_cash = cash, datetime_create = DateTime.Now });
            var cash = Method("Cash", true);
            var card = Method("Card", false);
            // Stores one paid invoice, opened at 12:00 and closed at 13:00 on the day, plus one
            // payment row for each tuple.
            void Paid(decimal grand_total, decimal tax, params (int method, decimal tender, decimal change)[] payments)
            {
                var invoice = new Invoice { ref_id = "S", status = InvoiceStatus.Paid, grand_total = grand_total, tax = tax, datetime_open = day.AddHours(12), datetime_close = day.AddHours(13) };
                var id = (int)new InvoiceRepo().Create(invoice);
                foreach (var p in payments)
                    new PaymentRepo().Create(new PaymentEntity { invoice_id = id, payment_method_id = p.method, tender_amount = p.tender, change_amount = p.change });
            }
            // The first bill is cash 50 with 28.80 change; the second is split between cash 5 and
            // card 5.60.
            Paid(21.20m, 1.20m, (cash, 50m, 28.80m));
            Paid(10.60m, 0.60m, (cash, 5m, 0m), (card, 5.60m, 0m));

            var sale = Make().Initialize(new RequestBase { datetime_start = $"{day:yyyy-MM-dd} 00:00:00", datetime_end = $"{day:yyyy-MM-dd} 23:59:59" }).Read();

            // Cash is (50 − 28.80) + 5 = 26.20 over 2 payments, so subtotal is tender minus
            // change. The OrderBy puts the count-2 row first, because false sorts before true.
            Assert.Equal(new[] { (cash, 26.20m, 2), (card, 5.60m, 1) }, sale.payment.Select(x => (x.id, x.subtotal, x.count)).OrderBy(x => x.count == 1));
            // Sale is 21.20 + 10.60 = 31.80, and net sale is 31.80 − (1.20 + 0.60) = 30.00. With
            // no pax given, each bill counts as one, so pax is 2 and 31.80 / 2 = 15.90.
            Assert.Equal((31.80m, 30.00m, 2, 15.90m), (sale.sale, sale.net_sale, sale.pax, sale.sale_per_pax));
        }

        private static SaleService Make() => KitchenAndTillTests.Make<SaleService>();
    }
}
