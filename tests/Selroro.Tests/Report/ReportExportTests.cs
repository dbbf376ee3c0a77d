/*
 * Renders a sales template with generated master data into an HTML file under a temporary root.
 * HtmlToExcelConverter and PDFConverter then convert it, and the tests check workbook cells and
 * PDF page counts. The converters get only the GUID and find their files through
 * Location.TempReport. They return 1 when they convert and 0 when there is no HTML.
 */
using ClosedXML.Excel;
using PdfSharpCore.Pdf.IO;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Report;
using Xunit;

namespace Selroro.Tests.Report
{
    /// <summary>
    /// A sales report template rendered with the day's master data (TextRenderHelper, as HtmlRenderEngine does)
    /// into media/report/{GUID}.html, then exported by ReportService's converters to PDF and Excel.
    /// </summary>
    [Collection("Database")]
    public class ReportExportTests : IDisposable
    {
        /// <summary>
        /// Each payment becomes one table row between the header row and the total row. In the
        /// sheet, row 1 holds the h1, row 2 the headers and rows 3 onward the payments, so with 2
        /// payments the total is on row 5.
        /// </summary>
        private const string Template = "<html><head><title>Sales</title></head><body><h1>Sales {{datetime_start}} - {{datetime_end}}</h1>"
            + "<table><tr><th>Payment</th><th>Count</th><th>Amount</th></tr>{{#each payment}}<tr><td>{{name}}</td><td>{{this.count}}</td><td>{{subtotal}}</td></tr>{{/each}}"
            + "<tr><th>Total</th><td>{{Count payment}}</td><td>{{sale}}</td></tr></table></body></html>";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N"));

        public ReportExportTests()
        {
            // AppDb.path_root is global; the MediaReport folder is created so that TempReport
            // paths exist before any file is written.
            AppDb.path_root = _root;
            Directory.CreateDirectory(Path.Combine(_root, Location.MediaReport()));
        }

        /// <summary>
        /// Payment i gets count i and subtotal 10.25 × i, and the first is named CASH. For 2
        /// payments sale = 10.25 + 20.50 = 30.75. The returned GUID names the HTML file.
        /// </summary>
        private static string Render(int payments)
        {
            var data = new MasterDataModel
            {
                datetime_start = "2026-12-01 00:00:00", datetime_end = "2026-12-07 23:59:59",
                payment = Enumerable.Range(1, payments).Select(i => new PaymentMethodModel { name = i == 1 ? "CASH" : "CARD " + i, count = i, subtotal = 10.25m * i }).ToList()
            };
            data.sale = data.payment.Sum(x => x.subtotal);
            string guid = Guid.NewGuid().ToString();
            File.WriteAllText(Location.TempReport(guid + ".html"), TextRenderHelper.Do(Template, data));
            return guid;
        }

        [Fact]
        public void A_sales_report_exports_to_excel_with_its_payments_and_total()
        {
            string guid = Render(2);

            Assert.Equal(1, new HtmlToExcelConverter().Convert(guid));

            using var workbook = new XLWorkbook(Location.TempReport(guid + ".xlsx"));
            var sheet = workbook.Worksheet("Sales");
            Assert.Equal("Sales 2026-12-01 00:00:00 - 2026-12-07 23:59:59", sheet.Cell(1, 1).GetString());
            Assert.Equal("CASH", sheet.Cell(3, 1).GetString());
            // The second payment's amount, 10.25 × 2 = 20.50, sits in column 3 of row 4.
            Assert.Equal(20.50m, (decimal)sheet.Cell(4, 3).GetDouble());
            Assert.Equal("Total", sheet.Cell(5, 1).GetString());
            // The total row's count is {{Count payment}}, the number of payments (2), not the sum
            // of their counts (1 + 2 = 3).
            Assert.Equal(2, sheet.Cell(5, 2).GetDouble());
            Assert.Equal(30.75m, (decimal)sheet.Cell(5, 3).GetDouble());
        }

        [Fact]
        public void A_sales_report_exports_to_pdf_on_as_many_pages_as_its_rows_take()
        {
            // Two payment rows fit on one page, while 60 rows run onto a second page.
            string shortReport = Render(2), longReport = Render(60);

            Assert.Equal(1, new PDFConverter().Convert(shortReport));
            Assert.Equal(1, new PDFConverter().Convert(longReport));

            Assert.Equal(1, PdfReader.Open(Location.TempReport(shortReport + ".pdf"), PdfDocumentOpenMode.ReadOnly).PageCount);
            Assert.Equal(2, PdfReader.Open(Location.TempReport(longReport + ".pdf"), PdfDocumentOpenMode.ReadOnly).PageCount);
        }

        [Fact]
        public void A_report_that_was_not_rendered_converts_to_nothing()
        {
            // Without a rendered HTML file both converters return 0. TempReport(string.Empty) is
            // the report folder itself, which must stay empty.
            Assert.Equal(0, new PDFConverter().Convert("missing"));
            Assert.Equal(0, new HtmlToExcelConverter().Convert("missing"));
            Assert.Empty(Directory.GetFiles(Location.TempReport(string.Empty)));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }
    }
}
