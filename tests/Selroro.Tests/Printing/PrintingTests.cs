using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Selroro.Interfaces;
using Selroro.Server;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Printing;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Utils;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Selroro.Tests.Printing
{
    /// <summary>The tests that set AppDb's statics, which the Database collection's tests set too: run on their own.</summary>
    [CollectionDefinition("AppDb", DisableParallelization = true)]
    public class AppDbCollection { }

    /// <summary>
    /// Slips printed through CUPS to the stand-in printers that test.sh sets up: SelroroPDF (cups-pdf, a PDF in
    /// ~/PDF, read back with pdftotext) and SelroroRaw (raw bytes to a receipt printer on 127.0.0.1:9100).
    /// In the collection of the tests that set AppDb's paths and settings.
    /// </summary>
    [Collection("AppDb"), TestCaseOrderer("Selroro.Tests.Printing.ShiftReportFirst", "Selroro.Tests")]
    public class PrintingTests
    {
        private const string PdfPrinter = "SelroroPDF";
        private const string RawPrinter = "SelroroRaw";
        /// <summary>
        /// The port the tests listen on to receive what the SelroroRaw queue sends.
        /// </summary>
        private const int RawPrinterPort = 9100;

        private static string PrintedText(Action print)
        {
            // The folder where the PDF queue leaves its files.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Files already present are remembered, so a leftover PDF from an earlier print is not
            // mistaken for this one.
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").ToHashSet() : new HashSet<string>();
            print();

            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(60))
            {
                // Takes the first PDF that was not in the earlier snapshot.
                var pdf = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").FirstOrDefault(x => !before.Contains(x)) : null;
                if (pdf != null)
                {
                    // -layout keeps the slip's columns on one line, which the \s* patterns in the
                    // tests rely on; "-" sends the text to standard output.
                    var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{pdf}\" -") { RedirectStandardOutput = true, RedirectStandardError = true });
                    var text = pdftotext.StandardOutput.ReadToEnd();
                    pdftotext.WaitForExit();
                    // A PDF that is still being written may fail or give blank text, so the loop
                    // keeps trying until pdftotext exits with 0 and some text.
                    if (pdftotext.ExitCode == 0 && text.Trim().Length > 0) return text;
                }
                Thread.Sleep(500);
            }
            // Reached only when no new PDF yields text within 60 seconds.
            throw new TimeoutException($"no PDF from {PdfPrinter} in {folder}");
        }

        /// <summary>The server's services as Startup registers them, on the shipped config.json as Global() reads it.</summary>
        private static IServiceProvider Services()
        {
            // The fixture's constructor sets the connection setting and runs DB.Init; the instance
            // itself is not needed.
            new Selroro.Tests.Persistence.TestDatabase();
            // The content root is the test output folder, where the shipped config.json sits, and
            // ApplicationName is that of the server's assembly.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory, ApplicationName = typeof(Startup).Assembly.GetName().Name });
            var startup = new Startup(builder.Configuration, builder.Environment);
            new ConfigService().Read(true);
            startup.ConfigureServices(builder.Services);
            // The services are resolved from a scope's provider, so scoped services such as
            // controllers' dependencies can be built.
            return builder.Build().Services.CreateScope().ServiceProvider;
        }

        [Fact]
        public void Shift_report_printed_to_the_queue_holds_the_sales_tax_discount_and_payment_figures()
        {
            // AppDb.config is static, so this header data stays in place for later tests in the
            // process.
            AppDb.config = new ConfigModel { company_name = "Selroro Test Kitchen", company_address = "1 Test Street" };
            // The line drops from 60 to 54 with its discounts, a line discount of 6.
            var line = new InvoiceLine
            {
                quantity = 2, subtotal_before_discount = 60m, subtotal = 54m, discount_list = new(),
                item = new ItemModel { name = "Fried Rice", cost = 10m }, invoice_itemized = new()
            };
            // A bill-level discount of 4 adds to the line's 6 in the report's total.
            var invoice = new Invoice
            {
                grand_total = 123.45m, tax = 7.65m, discount_amount = 4m, pax = 3,
                invoice_line = new() { line }, payment = new()
            };
            var report = new ShiftReport(new StringWrapper())
            {
                printer = new PrinterModel { printer_name = PdfPrinter },
                data = new MasterDataModel
                {
                    invoice_close = new() { invoice }, invoice_void = new(), item = new(), till = new(),
                    payment = new() { new PaymentMethodModel { name = "Cash", count = 1, subtotal = 123.45m } },
                    operation = new OperationHistoryModel { amount_declare = 200m, amount_record = 190m }
                }
            };

            // The report prints to the PDF queue named on its printer.
            var text = PrintedText(report.print);

            Assert.Matches(@"TOTAL SALES\s*:\s*123\.45", text);
            Assert.Matches(@"TOTAL TAX\s*:\s*7\.65", text);
            Assert.Matches(@"TOTAL DISCOUNT\s*:\s*10\.00", text);   // the bill's 4 and the line's 60 - 54
            // The payment method name is printed in upper case, with its count and subtotal.
            Assert.Matches(@"CASH:\s*x1\s*123\.45", text);
            // 200 declared minus 190 recorded gives 10.00.
            Assert.Matches(@"DIFFERENCE\s*:\s*10\.00", text);
        }

        [Fact]
        public void A_receipt_printed_for_a_transaction_goes_to_the_receipt_printer_with_its_lines_and_discounts()
        {
            // ActivatorUtilities fills the controller's constructor from Services(), which also
            // loads AppDb.config, the value read on the next line.
            var controller = ActivatorUtilities.CreateInstance<TransactionController>(Services());
            var config = AppDb.config;
            // A receipt printer row pointed at the PDF queue, so the receipt can be read back as
            // text.
            new PrinterRepo().Save(new PrinterEntity { type = PrinterType.RECEIPT, name = "Counter", printer_name = PdfPrinter });
            // Each unit costs 30 before a fixed 3 off, so 27 after the flat discount.
            InvoiceItemizedModel Unit() => new() { actual_price = 27m, actual_price_before_discount = 30m, discount_amount = 3m, discount_calc_type = CalcType.FixedAmount };
            var invoice = new Invoice
            {
                ref_id = "R0042", action = InvoiceAction.Open, invoice_line = new() { new InvoiceLine
                {
                    item = new ItemModel { name = "Fried Rice", is_print = true, type = ItemType.Standard },
                    invoice_itemized = new() { Unit(), Unit() },
                    discount_list = new() { new InvoiceLineDiscount { name = "Member", discount_percent = 10m, discount_amount = 5.40m } }
                } }
            };
            // a transaction of another shop of the licence: no table or staff of this server's to show
            var text = PrintedText(() => controller.PrintReceipt(new Selroro.Identity.Models.Transaction { Invoice = invoice, Config = config, LicenseId = 7 }));

            Assert.Contains("#R0042", text);
            // 2 units at 30 each are printed as 60.00 before discounts.
            Assert.Matches(@"2\s+Fried Rice\s+60\.00", text);
            // The flat discounts of the two units add up: 2 × 3 = 6.
            Assert.Matches(@"Flat Disc\.\s+-6", text);
            // 10% of the 54 left after the flat discounts (2 × 27) is 5.40.
            Assert.Matches(@"Member@10.*-5\.40", text);
        }

        [Fact]
        public void An_order_taken_prints_its_new_units_on_the_kitchen_slip_with_the_take_out_units_apart()
        {
            // Services() runs first so the database and AppDb.config are ready before the cancel
            // slip setting is changed below.
            var sp = Services();
            Selroro.Server.Service.Implementation.i18n.TranslationService.Init();
            var printer = new PrinterEntity { type = PrinterType.Kitchen, name = "Hot Kitchen", printer_name = PdfPrinter };
            // The key from Create is written back onto the printer so the items can reference it.
            printer.id = (int)new PrinterRepo().Create(printer);
            // Each item stores its printer's id as a string, which routes the item to Hot Kitchen.
            int Item(string name) => (int)new ItemRepo().Create(new ItemEntity { name = name, type = ItemType.Standard, printer_id = printer.id.ToString() });
            var (laksa, tea) = (Item("Laksa"), Item("Teh Tarik"));
            // Every unit costs 9 with no discount; only the take-out flag varies.
            InvoiceItemizedModel Unit(bool take_out = false) => new() { is_take_out = take_out, actual_price = 9m, actual_price_before_discount = 9m };
            var controller = ActivatorUtilities.CreateInstance<InvoiceController>(sp);
            // Keeps the last processed order for the Save step after the loop.
            Invoice order = null;

            // with or without cancel slips, the order's new units are printed
            foreach (var cancel_slip in new[] { false, true })
            {
                // The setting is static, so its last value (true) stays in force for the Save step
                // and for later tests.
                AppDb.config.kitchen_print_cancel_slip = cancel_slip;
                // The error check runs inside the print action, so a failed Process fails the test
                // right away instead of waiting for a PDF.
                var text = PrintedText(() => Assert.Null((order = controller.Process(new Invoice
                {
                    ref_id = "K0042", type = InvoiceType.Normal, action = InvoiceAction.Create, invoice_line = new()
                    {
                        new InvoiceLine { item_id = laksa, uom_type = UomType.Unit, invoice_itemized = new() { Unit(), Unit(true), Unit() } },
                        new InvoiceLine { item_id = tea, uom_type = UomType.Unit, invoice_itemized = new() { Unit() } }
                    }
                })).error));

                // The kitchen printer's name is printed in upper case as the slip's heading.
                Assert.Contains("HOT KITCHEN", text);
                Assert.Contains("#K0042", text);
                // Of Laksa's three units, the two eaten in are printed together and the one
                // take-out unit on its own line, marked TAKE AWAY.
                Assert.Matches(@"2\s+Laksa", text);
                Assert.Matches(@"1\s+Laksa\s+TAKE AWAY", text);
                Assert.Matches(@"1\s+Teh Tarik", text);
            }

            // a later Save that adds a unit to a line prints that unit alone
            var saved = sp.GetRequiredService<InvoiceService>().Read(order.id, false);
            saved.action = InvoiceAction.Save;
            // One more Teh Tarik unit is the only change.
            saved.invoice_line.Single(x => x.item_id == tea).invoice_itemized.Add(Unit());
            var change = PrintedText(() => Assert.Null(controller.Process(saved).error));
            Assert.Matches(@"1\s+Teh Tarik", change);
            // Laksa's units were printed before and did not change, so they do not appear again.
            Assert.DoesNotContain("Laksa", change);
        }

        [Fact]
        public async Task The_cash_drawer_kick_code_reaches_the_receipt_printer_raw_and_an_unknown_printer_is_refused()
        {
            // Listening on 9100 makes this test the device that SelroroRaw delivers to.
            var printer = new TcpListener(IPAddress.Loopback, RawPrinterPort);
            printer.Start();
            try
            {
                // As OperationManager.OpenCashDrawer sends AppDb.cash_drawer_code (Startup sets it from the config).
                var code = MiscUtils.ProcessCashDrawerKickCode(null);
                // Latin1 maps each byte to a char of the same value, so bytes above 127 survive
                // being passed as a string.
                Assert.True(new RawPrinterHelper().SendStringToPrinter(RawPrinter, Encoding.Latin1.GetString(code)));

                // CUPS delivers the job in the background, so the wait is bounded at 60 seconds.
                using var client = await printer.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(60));
                var received = new MemoryStream();
                // CopyTo reads until the sender closes the connection, so the whole job is
                // captured.
                client.GetStream().CopyTo(received);
                // The exact bytes from ProcessCashDrawerKickCode(null), unchanged by the trip
                // through the queue.
                Assert.Equal(new byte[] { 27, 112, 0, 25, 250 }, received.ToArray());
            }
            finally
            {
                printer.Stop();
            }

            // A queue name that CUPS does not know makes the send return false.
            Assert.False(new RawPrinterHelper().SendStringToPrinter("NoSuchPrinter", "\u001bp\0"));
        }

        [Fact]
        public async Task A_label_rendered_from_its_template_and_left_in_the_zebra_folder_goes_raw_to_its_printer()
        {
            // path_root is static and is left set to this fresh folder; the Location paths below
            // resolve under it.
            AppDb.path_root = Directory.CreateTempSubdirectory("selroro-root").FullName;
            // TempPrintZebra is called with a dummy name only to find and create its folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Location.TempPrintZebra("x")));
            var invoice = new Invoice { ref_id = "A0042" };
            // The placeholders are filled from the invoice, the item and the index string "1/2".
            var zpl = new ZplHelper().Render("^XA^FD{{invoice.ref_id}} {{item.name}} {{index}}^FS^XZ", invoice,
                new ItemModel { name = "Iced Tea" }, new InvoiceItemizedModel(), "1/2");
            Assert.Equal("^XA^FDA0042 Iced Tea 1/2^FS^XZ", zpl);
            // The file name begins with the queue name SelroroRaw, followed by a timestamp; the
            // spooler is expected to send the file to that queue.
            var file = Location.TempPrintZebra($"{RawPrinter}.{DateTime.Now:yyyyMMddHHmmssfff}.ZPL");
            File.WriteAllText(file, zpl, Encoding.UTF8);

            // The listener starts before the spool pass, so the connection from CUPS is not
            // refused.
            var printer = new TcpListener(IPAddress.Loopback, RawPrinterPort);
            printer.Start();
            try
            {
                // A single spool pass, called directly.
                new RawPrintHostedService().PrintSpooled();

                using var client = await printer.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(60));
                Assert.Equal(zpl, new StreamReader(client.GetStream()).ReadToEnd());
                // The file is removed once it has been sent.
                Assert.False(File.Exists(file));
            }
            finally
            {
                printer.Stop();
            }
        }

        [Fact]
        public void Slip_text_wraps_by_word_or_by_character_and_keeps_its_own_line_breaks()
        {
            var wrapper = new StringWrapper();

            // Width 12 with breaks at spaces: "CHICKEN CHOP" fills exactly 12 characters and "WITH
            // BLACK" fits, leaving "PEPPER SAUCE".
            Assert.Equal("CHICKEN CHOP\nWITH BLACK\nPEPPER SAUCE", wrapper.Wrap("CHICKEN CHOP WITH BLACK PEPPER SAUCE", 12, true));
            // With false, the text is cut every 4 characters regardless of words.
            Assert.Equal("宫保鸡丁\n配白饭", wrapper.Wrap("宫保鸡丁配白饭", 4, false));
            // A word longer than the width is split at 12 characters, and the text's own newline
            // is kept.
            Assert.Equal("SUPERCALIFRA\nGILISTIC\nNO ICE", wrapper.Wrap("SUPERCALIFRAGILISTIC\nNO ICE", 12));
            // Null gives an empty string rather than an exception.
            Assert.Equal(string.Empty, wrapper.Wrap(null, 12));
        }
    }

    /// <summary>
    /// Runs the shift report first. System.Drawing's CUPS code gives the first PrintDocument of a process the
    /// queue's paper (Legal) and every later one A4, which is shorter than a shift report.
    /// </summary>
    public class ShiftReportFirst : ITestCaseOrderer
    {
        /// <summary>
        /// OrderBy is stable, so the shift report comes first and the other tests keep their
        /// relative order.
        /// </summary>
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
            => testCases.OrderBy(x => x.TestMethod.Method.Name.StartsWith("Shift_report") ? 0 : 1);
    }
}
