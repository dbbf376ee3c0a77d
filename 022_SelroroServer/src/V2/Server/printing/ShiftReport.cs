/*
 * Prints an end-of-shift report to a receipt printer using System.Drawing printing. A caller sets
 * data (the shift's MasterDataModel) and printer, then calls print, which builds a single tall
 * custom-sized page and hands the drawing to pdoc_PrintPage. That handler draws every section from
 * top to bottom in one pass. It keeps a running vertical position that each row moves down by a
 * measured text height plus a gap. Sales, tax, discount and loyalty totals are summed here from
 * the closed, FOC and void invoice lists and the till entries, while gross, net, averages and
 * profit are printed as the data model already holds them; company details and several section
 * switches come from AppDb.config.
 */
using System.Drawing;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;

namespace Selroro.Server.Printing;
/// <summary>
/// Holds the drawing resources and the model to print; an instance prints whatever data and printer
/// hold at the moment print is called.
/// </summary>
public class ShiftReport
    {
        /// <summary>
        /// The wrapper breaks long company, address and item names into lines at fixed character
        /// widths; its output is split on "\n" and each piece is drawn as its own row.
        /// </summary>
        public ShiftReport(StringWrapper stringWrapper)
        {
            _stringWrapper = stringWrapper;
        }
        /// <summary>
        /// Must be set before print: pdoc_PrintPage reads the operation, invoice lists, till
        /// entries, payment lists, items and sales figures from it, and most sections dereference
        /// it directly.
        /// </summary>
        public MasterDataModel data { get; set; }
        /// <summary>
        /// Supplies the printer_name the document is sent to; must be set before print.
        /// </summary>
        public PrinterModel printer { get; set; }

        /// <summary>
        /// As a static readonly field this is read once, when the type is first used, so later
        /// changes to receipt_font are not seen by this class while the process runs; a null or
        /// empty setting falls back to Courier New.
        /// </summary>
        private static readonly string FONT = string.IsNullOrEmpty(AppDb.config.receipt_font) ? "Courier New" : AppDb.config.receipt_font;
        /// <summary>
        /// Replaced on each print call, so the PrintPage subscription of an earlier document is not
        /// carried over.
        /// </summary>
        private System.Drawing.Printing.PrintDocument _printDocument;
        private readonly StringWrapper _stringWrapper;

        private string title = "SHIFT REPORT";
        /// <summary>
        /// All text is drawn in black; report rows use the 8-point bold font, section headings
        /// 13-point and the title 15-point.
        /// </summary>
        private readonly SolidBrush brush = new SolidBrush(Color.Black);
        private readonly Font body_font = new Font(FONT, 10);
        private readonly Font body_font_bold = new Font(FONT, 8, FontStyle.Bold);
        private readonly Font title_font = new Font(FONT, 15, FontStyle.Bold);
        private readonly Font subtitle_font = new Font(FONT, 13, FontStyle.Bold);
        private readonly Font font_20 = new Font(FONT, 20, FontStyle.Bold);
        /// <summary>
        /// With a page this tall the content never reaches the bottom edge, so the whole report
        /// lands on one continuous page; the handler never sets HasMorePages, so only one page is
        /// printed.
        /// </summary>
        private const int pdoc_height = 999999999;
        /// <summary>
        /// PaperSize units are hundredths of an inch, so 280 means 2.8 inches; every centered
        /// string starts at (280 - measured width) / 2.
        /// </summary>
        private const int pdoc_width = 280;

        /// <summary>
        /// Builds a fresh PrintDocument with the custom paper size, points it at
        /// printer.printer_name, subscribes the page handler and prints.
        /// </summary>
        public void print()
        {
            try
            {
                _printDocument = new System.Drawing.Printing.PrintDocument();
                System.Drawing.Printing.PaperSize ps = new System.Drawing.Printing.PaperSize("Custom", pdoc_width, pdoc_height);
                _printDocument.PrinterSettings.DefaultPageSettings.PaperSize = ps;
                // printer must be non-null here; a null reference is caught below like any other
                // failure.
                _printDocument.PrinterSettings.PrinterName = printer.printer_name;
                _printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(pdoc_PrintPage);
                // Print raises PrintPage, which runs pdoc_PrintPage to draw the report.
                _printDocument.Print();
            }
            catch (Exception ex)
            {
                // Failures are sent to Sentry and then swallowed, so the caller gets no exception
                // and no sign that nothing was printed.
                Sentry.SentrySdk.CaptureException(ex);
            }
        }
        /// <summary>
        /// Draws the whole report on one page. The float x is the vertical cursor, not a horizontal
        /// position: each row is drawn at yposx + x, and x then grows by the row's measured height
        /// plus a gap, so sections appear in exactly the order they are drawn here.
        /// </summary>
        void pdoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            string FOOTER_3 = "-----------------------------------------------";
            string staff_signature = "STAFF SIGNATURE";
            string periodic = "---------------------------------------------------";
            Graphics xg = e.Graphics;
            // xposx and yposx stay 0 and act as page-wide offsets added to every coordinate.
            int xposx = 0;
            int yposx = 0;
            // The title starts 20 units below the top edge.
            float x = 20.0f;

            // Horizontal columns: labels at 5, the date column at 85, counts at 130 and amounts at
            // 210 (5 + 25 = 30, 30 + 100 = 130, 30 + 140 = 170, 170 + 40 = 210).
            int multix = 5;
            int multi_dual_column_x = multix + 25;
            int multi_dual_column_1_after_colon_x = 100 + multi_dual_column_x;
            int multi_dual_column_2_after_colon_x = 140 + multi_dual_column_x;
            int multi_dual_column_4_after_colon_x = 40 + multi_dual_column_2_after_colon_x;


            // Centered on the page: a title measuring 140 wide starts at (280 - 140) / 2 = 70.
            xg.DrawString(title, title_font, brush, (pdoc_width - e.Graphics.MeasureString(title, title_font).Width) / 2, yposx + x);
            x += e.Graphics.MeasureString(title, title_font).Height + 10;

            #region Display Next line text
            // block_y is the fixed step after separators and section headings, whatever the font
            // size.
            int block_y = 15;
            x += 30;

            int multi_colon_x = 80 + multix;
            // The company name is wrapped at 20 characters, and each line is uppercased and
            // centered in the title font; the step between lines is the height of "I", so all
            // lines share one spacing whatever their content.
            var companyTitle = _stringWrapper.Wrap(AppDb.config.company_name, 20, true);
            foreach (var line in companyTitle.Split("\n"))
            {
                var xp = (pdoc_width - e.Graphics.MeasureString($"{line}", title_font).Width) / 2;
                xg.DrawString($"{line.ToUpper()}", title_font, brush, xp, yposx + x);
                x += e.Graphics.MeasureString("I", title_font).Height;
            }

            // The address is wrapped at 30 characters, and each row is centered in the small bold
            // font with 2 extra units between rows.
            string company_address = _stringWrapper.Wrap(AppDb.config.company_address, 30, false);
            x += 30;
            foreach (var row in company_address.Split("\n"))
            {
                xg.DrawString(row, body_font_bold, brush, (pdoc_width - e.Graphics.MeasureString(row, body_font_bold).Width) / 2, yposx + x);
                x += e.Graphics.MeasureString(row, body_font_bold).Height + 2;
            }
            // When the tax registration number is null or empty, its line is left out and takes no
            // vertical space.
            if (!string.IsNullOrEmpty(AppDb.config.company_tax_reg_no))
            {
                xg.DrawString($"{AppDb.config.company_tax_reg_no}", body_font_bold, brush, (pdoc_width - e.Graphics.MeasureString($"{AppDb.config.company_tax_reg_no}", body_font_bold).Width) / 2, yposx + x);
                x += e.Graphics.MeasureString($"{AppDb.config.company_tax_reg_no}", body_font_bold).Height + 2;
            }

            x += 50;


            #region operator
            // Label at column 5, timestamp at 85, formatted as day/abbreviated month/year with
            // 24-hour time; the month abbreviation follows the current culture.
            xg.DrawString($"SHIFT START: ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.operation.open_datetime.ToString("dd/MMM/yyyy HH:mm:ss")}", body_font_bold, brush, xposx + multi_colon_x, yposx + x);
            // Measuring "THI" gives the line height of the row font, and the extra 10 leaves a gap
            // between rows; most rows below advance by the same step.
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            xg.DrawString($"SHIFT END  : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.operation.close_datetime.ToString("dd/MMM/yyyy HH:mm:ss")}", body_font_bold, brush, xposx + multi_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;
            #endregion


            // The section heading is centered in the 13-point font and framed by separators; each
            // later section repeats this heading-and-separator pattern with block_y steps.
            xg.DrawString("TRANSACTION SUMMARY", subtitle_font, brush, (pdoc_width - e.Graphics.MeasureString("TRANSACTION SUMMARY", subtitle_font).Width) / 2, yposx + x);
            x += block_y;
            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;

            // Sums grand_total over closed invoices only; FOC invoices are totalled separately
            // below, and void invoices are only counted. With no closed invoices the sum is 0.
            var totalSales = data.invoice_close.Select(x => x.grand_total).Sum();
            xg.DrawString("TOTAL SALES    : ", body_font_bold, brush, xposx + multix, yposx + x);
            // "N" prints thousands separators and the culture's default decimal places, so 1234.5
            // shows as 1,234.50 under an English culture.
            xg.DrawString($"{totalSales.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            var noOfpax = data.invoice_close.Select(x => x.pax).Sum();
            xg.DrawString("No. Of Pax    : ", body_font_bold, brush, xposx + multix, yposx + x);
            // The pax total is printed with no decimals.
            xg.DrawString($"{noOfpax.ToString("N0")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            var totalFoc = data.invoice_foc.Sum(x => x.grand_total);
            xg.DrawString("FOC SALES      : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalFoc.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            var totalRounding = data.invoice_close.Select(x => x.rounding).Sum();
            xg.DrawString("ROUNDING       : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalRounding.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            var totalTax = data.invoice_close.Select(x => x.tax).Sum();

            xg.DrawString("TOTAL TAX      : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalTax.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            var totalSC = data.invoice_close.Select(x => x.service_charge).Sum();

            xg.DrawString("TOTAL SC       : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalSC.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;



            // Discount combines the invoice-level discount_amount with the per-line markdown: for
            // each line whose subtotal_before_discount is positive, subtotal_before_discount minus
            // subtotal is added. For example, an invoice discount of 5 plus a line priced 10
            // before and 8 after gives 5 + 2 = 7. Lines with a before-discount subtotal of zero or
            // less add nothing.
            var totalDiscount = data.invoice_close.Select(x => x.discount_amount).Sum() +
                data.invoice_close.SelectMany(x => x.invoice_line)
                .Where(x => x.subtotal_before_discount > 0)
                .Select(x => x.subtotal_before_discount - x.subtotal)
                .Sum();

            xg.DrawString("TOTAL DISCOUNT : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalDiscount.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            var totalVoucher = data.invoice_close.Sum(x => x.deduction_voucher);
            xg.DrawString("TOTAL VOUCHER  : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalVoucher.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            // Coupon total is each invoice's deduction_coupon plus every discount_amount in the
            // discount_list of lines whose subtotal_before_discount is positive.
            var totalCoupon = data.invoice_close.Sum(x => x.deduction_coupon) +
                data.invoice_close.SelectMany(x => x.invoice_line)
                .Where(x => x.subtotal_before_discount > 0)
                .SelectMany(x => x.discount_list)
                .Sum(x => x.discount_amount);
            xg.DrawString("TOTAL COUPON: ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalCoupon.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("LOVE", body_font).Height + 10;


            // Deposit total adds three sums over closed invoices: the invoice deposit, each line's
            // discount_amount, and the discount_amount of every itemized entry under each line.
            var totalDeposit = data.invoice_close.Select(x => x.deposit).Sum() +
                data.invoice_close
                .SelectMany(x => x.invoice_line)
                .Select(x => x.discount_amount)
                .Sum() +
                data.invoice_close
                .SelectMany(x => x.invoice_line)
                .SelectMany(x => x.invoice_itemized)
                .Select(x => x.discount_amount)
                .Sum();
            xg.DrawString("TOTAL DEPOSIT  : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalDeposit.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            xg.DrawString("TOTAL INVOICE  : ", body_font_bold, brush, xposx + multix, yposx + x);
            // Counts are printed with an "x" prefix, so 12 closed invoices show as x12.
            xg.DrawString($"x{data.invoice_close.Count.ToString()}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            xg.DrawString("VOID INVOICE   : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"x{data.invoice_void.Count.ToString()}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            // Cost sums quantity times item.cost over every line of the closed invoices, so each
            // line needs its item loaded.
            var totalCost = data.invoice_close.SelectMany(x => x.invoice_line).Sum(x => x.quantity * x.item.cost);
            xg.DrawString("TOTAL COST     : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"x{totalCost.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;



            // Gross, net, both averages and profit are read as already computed on the data model;
            // nothing here derives them from the sums above.
            xg.DrawString("GROSS SALES    : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.gross_sale.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            xg.DrawString("NET SALES     : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.net_sale.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            xg.DrawString("AVG. SALES/T  : ", body_font_bold, brush, xposx + multix, yposx + x);
            // The averages are printed with N0 and so round to whole numbers: 45.60 prints as 46.
            xg.DrawString($"{data.average_sale_per_transaction.ToString("N0")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            xg.DrawString("AVG. ITEMS/T  : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.average_item_per_transaction.ToString("N0")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            xg.DrawString("NET PROFIT     : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.net_profit.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;


            #region Cash drawer
            xg.DrawString("CASH DRAWER SUMMARY", subtitle_font, brush, (pdoc_width - e.Graphics.MeasureString("CASH DRAWER SUMMARY", subtitle_font).Width) / 2, yposx + x);
            x += block_y;
            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;
            // The opening balance is the sum of all till entries of type OpenBalance, so several
            // opening entries add together.
            var cashOpen = data.till.Where(x => x.type == Domain.Types.TillType.OpenBalance).Select(x => x.amount).Sum();
            xg.DrawString("OPEN AMOUNT   : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{cashOpen.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            xg.DrawString("DECLARE TOTAL : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.operation.amount_declare.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;


            xg.DrawString("DRAWER TOTAL  : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{data.operation.amount_record.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 10;

            // Difference is declared minus recorded: declaring 500 against a recorded 480 prints
            // 20.00, and a shortfall prints as a negative figure.
            xg.DrawString("DIFFERENCE    : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{(data.operation.amount_declare - data.operation.amount_record).ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("DIFFERENCE    : ", body_font_bold).Height + 10;

            // Paid-in and paid-out totals each sum the till entries of one type, and the amounts
            // print as stored.
            var totalPaidIn = data.till.Where(x => x.type == Domain.Types.TillType.PaidIn).Select(x => x.amount).Sum();
            xg.DrawString("TOTAL PI      : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalPaidIn.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("TOTAL PI      : ", body_font_bold).Height + 10;

            var totalPaidOut = data.till.Where(x => x.type == Domain.Types.TillType.PaidOut).Select(x => x.amount).Sum();
            xg.DrawString("TOTAL PO      : ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"{totalPaidOut.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("TOTAL PO      : ", body_font_bold).Height + 10;
            #endregion




            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;

            xg.DrawString("PAYMENT METHOD SUMMARY", subtitle_font, brush, (pdoc_width - e.Graphics.MeasureString("PAYMENT METHOD SUMMARY", subtitle_font).Width) / 2, yposx + x);
            x += block_y;
            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;

            // One row per payment method in data.payment. A deleted method is shown only if a
            // closed invoice still has a payment with its id. Any method whose subtotal is exactly
            // zero is skipped, so a deleted method that is still referenced but has a zero
            // subtotal prints nothing either.
            foreach (var p in data.payment)
            {
                if (p.is_delete)
                {
                    var xp = data.invoice_close.SelectMany(x => x.payment).Any(x => x.payment_method_id == p.id);
                    if (!xp)
                    {
                        continue;
                    }
                }
                if (p.subtotal != 0)
                {
                    xg.DrawString($"{p.name.ToUpper()}: ", body_font_bold, brush, xposx + multix, yposx + x);
                    // Row layout: the method name at 5, its use count at 130, its subtotal at 210.
                    xg.DrawString($"x{p.count}", body_font_bold, brush, xposx + multi_dual_column_1_after_colon_x, yposx + x);
                    xg.DrawString($"{p.subtotal.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
                    x += e.Graphics.MeasureString("LOVE", body_font_bold).Height + 10;
                }
            }


            #region Loyalty program
            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;

            xg.DrawString("LOYALTY PROGRAM SUMMARY", subtitle_font, brush, (pdoc_width - e.Graphics.MeasureString("LOYALTY PROGRAM SUMMARY", subtitle_font).Width) / 2, yposx + x);
            x += block_y;
            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;


            // The null-conditional chain makes each total 0 when data or invoice_close is null,
            // and a null invoice adds 0.
            decimal credit_topup = data?.invoice_close
                ?.Sum(x => x?.addition_balance ?? 0) ?? 0;
            // Counts include only invoices with a strictly positive value; the lifted comparison
            // on a null invoice is false, so such entries are not counted. For example, balances
            // of 10, 0 and 5 give a total of 15 over x2.
            int credit_topup_trans = data?.invoice_close
                ?.Count(x => x?.addition_balance > 0) ?? 0;
            decimal credit_payment = data?.invoice_close
                ?.Sum(x => x?.deduction_balance ?? 0) ?? 0;
            int credit_payment_trans = data?.invoice_close
                ?.Count(x => x?.deduction_balance > 0) ?? 0;


            decimal credit_rewarded = data?.invoice_close
                ?.Sum(x => x?.rewarded_credit ?? 0) ?? 0;
            int credit_rewarded_trans = data?.invoice_close
                ?.Count(x => x?.rewarded_credit > 0) ?? 0;
            // Rewarded points are summed as int; printed with "N", the whole number still shows
            // the culture's default decimal places.
            int point_rewarded = data?.invoice_close
                ?.Sum(x => x?.rewarded_point ?? 0) ?? 0;
            int point_rewarded_trans = data?.invoice_close
                ?.Count(x => x?.rewarded_point > 0) ?? 0;
            decimal point_debited = data?.invoice_close
                ?.Sum(x => x?.deduction_point ?? 0) ?? 0;
            int point_debited_trans = data?.invoice_close
                ?.Count(x => x?.deduction_point > 0) ?? 0;


            // Each loyalty row shows the transaction count at 130 and the total at 210.
            xg.DrawString("TOP-UP CREDITS: ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"x{credit_topup_trans}", body_font_bold, brush, xposx + multi_dual_column_1_after_colon_x, yposx + x);
            xg.DrawString($"{credit_topup.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("LOVE", body_font_bold).Height + 10;

            xg.DrawString("REWARDED CREDITS: ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"x{credit_rewarded_trans}", body_font_bold, brush, xposx + multi_dual_column_1_after_colon_x, yposx + x);
            xg.DrawString($"{credit_rewarded.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("LOVE", body_font_bold).Height + 10;

            xg.DrawString("USED CREDITS: ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"x{credit_payment_trans}", body_font_bold, brush, xposx + multi_dual_column_1_after_colon_x, yposx + x);
            xg.DrawString($"{credit_payment.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);

            x += e.Graphics.MeasureString("LOVE", body_font_bold).Height + 10;


            xg.DrawString("REWARDED POINTS: ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"x{point_rewarded_trans}", body_font_bold, brush, xposx + multi_dual_column_1_after_colon_x, yposx + x);
            xg.DrawString($"{point_rewarded.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("LOVE", body_font_bold).Height + 10;

            xg.DrawString("USED POINTS: ", body_font_bold, brush, xposx + multix, yposx + x);
            xg.DrawString($"x{point_debited_trans}", body_font_bold, brush, xposx + multi_dual_column_1_after_colon_x, yposx + x);
            xg.DrawString($"{point_debited.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
            x += e.Graphics.MeasureString("LOVE", body_font_bold).Height + 10;
            #endregion


            #region FOC item breakdown
            // Drawn only when report_shift_topup_sales_report is enabled; otherwise the section
            // takes no space. It lists data.foc_payment under the same deleted-method and
            // zero-subtotal rules as the payment section, but checks references against FOC
            // invoices.
            if (AppDb.config.report_shift_topup_sales_report)
            {
                xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
                x += block_y;
                xg.DrawString("TOPUP SALES SUMMARY", subtitle_font, brush, (pdoc_width - e.Graphics.MeasureString("TOPUP SALES SUMMARY", subtitle_font).Width) / 2, yposx + x);
                x += block_y;
                xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
                x += block_y;

                foreach (var p in data.foc_payment)
                {
                    if (p.is_delete)
                    {
                        var xp = data.invoice_foc.SelectMany(x => x.payment).Any(x => x.payment_method_id == p.id);
                        if (!xp)
                        {
                            continue;
                        }
                    }
                    if (p.subtotal != 0)
                    {
                        xg.DrawString($"{p.name.ToUpper()}: ", body_font_bold, brush, xposx + multix, yposx + x);
                        xg.DrawString($"x{p.count}", body_font_bold, brush, xposx + multi_dual_column_1_after_colon_x, yposx + x);
                        xg.DrawString($"{p.subtotal.ToString("N")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
                        x += e.Graphics.MeasureString("LOVE", body_font_bold).Height + 10;
                    }
                }
            }
            #endregion


            #region SALES BY ITEM
            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;

            // The SALES BY ITEM heading and its separators print even when itemizing is turned
            // off.
            xg.DrawString("SALES BY ITEM", subtitle_font, brush, (pdoc_width - e.Graphics.MeasureString("SALES BY ITEM", subtitle_font).Width) / 2, yposx + x);
            x += block_y;
            xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
            x += block_y;

            if (AppDb.config.report_shift_itemized)
            {
                // Only items with a positive rank are listed, highest rank first, and the rank is
                // printed as the quantity.
                foreach (var item in data.item.Where(x => x.rank > 0).OrderByDescending(x => x.rank))
                {
                    // An item is listed only if at least one closed-invoice line carries its
                    // item_id; all lines are scanned again for each item.
                    if (data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.item_id == item.id).Count() >= 1)
                    {
                        // Weighing items show the rank with two decimals and a "w" prefix (w1.25),
                        // others as a whole number with "x" (x3). The figure is drawn before the
                        // name rows move the cursor, so it lines up with the first line of the
                        // name.
                        if (item.type == Domain.Types.ItemType.Weighing)
                            xg.DrawString($"w{item.rank.ToString("N2")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);
                        else
                            xg.DrawString($"x{item.rank.ToString("N0")}", body_font_bold, brush, xposx + multi_dual_column_4_after_colon_x, yposx + x);


                        var itemName = item.name;

                        // The alias replaces the name only when the config switch is on and the
                        // alias is non-empty.
                        if (AppDb.config.report_itemized_use_alias && !string.IsNullOrEmpty(item.alias))
                        {
                            itemName = item.alias;
                        }
                        // The uppercased name is wrapped at 25 characters; each row steps down one
                        // line height plus 2, and one more such step separates items.
                        var itemNameWrapped = _stringWrapper.Wrap(itemName.ToUpper(), 25, false);
                        foreach (var row in itemNameWrapped.Split("\n"))
                        {
                            xg.DrawString($"{row}", body_font_bold, brush, xposx + multix, yposx + x);
                            x += e.Graphics.MeasureString("THI", body_font_bold).Height + 2;
                        }
                        x += e.Graphics.MeasureString("THI", body_font_bold).Height + 2;
                    }
                }
                xg.DrawString($"{FOOTER_3}", body_font_bold, brush, xposx, yposx + x);
                x += e.Graphics.MeasureString("KIM", body_font_bold).Height + 10;
            }
            #endregion


            // Leaves 90 units of blank space above the dashed line for a handwritten signature,
            // with the STAFF SIGNATURE caption centered beneath it.
            x += 90;
            xg.DrawString($"{periodic}", body_font_bold, brush, (pdoc_width - e.Graphics.MeasureString(periodic, body_font_bold).Width) / 2, yposx + x);
            x += e.Graphics.MeasureString($"PERIOD", body_font_bold).Height + 1;

            xg.DrawString($"{staff_signature}", body_font_bold, brush, (pdoc_width - e.Graphics.MeasureString(staff_signature, body_font_bold).Width) / 2, yposx + x);
            x += e.Graphics.MeasureString($"PERIOD", body_font_bold).Height + 1;

            x += 50;
            #endregion
        }

       
    }
