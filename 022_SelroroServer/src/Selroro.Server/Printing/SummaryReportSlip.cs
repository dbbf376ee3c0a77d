/*
 * Prints a summarized sales report as one long, narrow receipt on a named printer. The caller sets
 * data and then calls print, which builds a fresh PrintDocument with a custom paper size, hooks
 * pdoc_PrintPage and starts printing; exceptions thrown inside that block go to Sentry and are not
 * rethrown. The page handler draws rows from top to bottom, adding each row's height to a running
 * vertical offset, and works out every total from the closed invoices, payment lists and vouchers
 * in data. AppDb.config decides whether the top-up payment rows appear.
 */
using System.Drawing.Printing;
using System.Drawing;
using Selroro.Server.Infrastructure;
using Sentry;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Printing;

public class SummaryReportSlip
{
    /// <summary>
    /// Replaced on each print call, so every print gets its own document with exactly one PrintPage
    /// handler.
    /// </summary>
    PrintDocument _printDocument;
    readonly SolidBrush brush = new(Color.Black);
    /// <summary>
    /// These initializers can use FONT even though it is declared below, because static fields are
    /// set up before any instance field initializer runs.
    /// </summary>
    readonly Font _smallFont = new(FONT, 8, FontStyle.Bold);
    readonly Font body_font = new(FONT, 10);
    readonly Font body_font_bold = new(FONT, 10, FontStyle.Bold);
    readonly Font title_font = new(FONT, 14, FontStyle.Bold);
    readonly Font subtitle_font = new(FONT, 13, FontStyle.Bold);
    static readonly string FONT = "Courier New";
    /// <summary>
    /// PaperSize dimensions are in hundredths of an inch, so the page is 2.8 inches wide and tall
    /// enough for the whole report to fit on one page.
    /// </summary>
    const int pdoc_height = 999999;
    const int pdoc_width = 280;
    const string title = "SUMMARIZED SALES REPORT";
    /// <summary>
    /// Must be set before print is called, since the page handler reads data.invoice_close,
    /// data.payment and data.config directly.
    /// </summary>
    public MasterDataModel data { get; set; }

    public void print(string printer_name)
    {
        try
        {
            _printDocument = new PrintDocument();
            // The "Custom" name together with explicit dimensions replaces the printer's default
            // paper for this job only.
            PaperSize psize = new PaperSize("Custom", pdoc_width, pdoc_height);
            _printDocument.PrinterSettings.DefaultPageSettings.PaperSize = psize;
            _printDocument.PrinterSettings.PrinterName = printer_name;
            _printDocument.PrintPage += new PrintPageEventHandler(pdoc_PrintPage);
            _printDocument.Print();
        }
        catch (System.Exception ex)
        {
            SentrySdk.CaptureException(ex);
        }
    }

    /// <summary>
    /// Draws the whole report on a single page; HasMorePages is never set, so printing stops after
    /// this call.
    /// </summary>
    private void pdoc_PrintPage(object sender, PrintPageEventArgs e)
    {
        Graphics graphics = e.Graphics;
        // x and y stay zero; every vertical position comes from py alone.
        int x = 0;
        int y = 0;
        float py = 20;

        #region HEADERS


        // Column positions work out to left 5, left_center 45, right_center 145, right 165 and
        // points 190. Labels use left, counts use right_center and amounts use points.
        int left = 5;
        int left_center = left + 40;
        int right_center = 100 + left_center;
        int right = 120 + left_center;

        int points = 25 + right;

        SizeF size = graphics.MeasureString(title, title_font);
        // Centers the title in the 280-unit width: a title measuring 240 wide is drawn at x = 20.
        graphics.DrawString(title, title_font, brush, (280 - size.Width) / 2, y + py);
        py += size.Height + 10;

        // Leaves a fixed blank gap below the title.
        py += 70;

        int min_left = left + 100;
        graphics.DrawString("TIME FROM: ", body_font, brush, x + left, y + py);
        graphics.DrawString(data.datetime_start, body_font, brush, x + min_left, y + py);
        // The "THI" text is measured only to get the height of one body-font line for the next
        // row.
        py += graphics.MeasureString("THI", body_font).Height + 10;
        graphics.DrawString("TIME TO  : ", body_font, brush, x + left, y + py);
        graphics.DrawString(data.datetime_end, body_font, brush, x + min_left, y + py);
        py += graphics.MeasureString("THI", body_font).Height + 10;
        graphics.DrawString("COMPANY : ", body_font, brush, x + left, y + py);
        // Assumes data.config holds a ConfigModel; the cast throws if it holds another type.
        graphics.DrawString(((ConfigModel)data.config).company_name.ToUpper(), body_font, brush, x + min_left, y + py);
        py += graphics.MeasureString("THI", body_font).Height + 10;
        graphics.DrawString("-----------------------------------------------", body_font, brush, x, y + py);
        py += graphics.MeasureString("KIM", body_font).Height + 10;

        py += 15;
        graphics.DrawString("TAX TOTAL: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.invoice_close.Select(x => x.tax).Sum().ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font).Height + 10;

        graphics.DrawString("SERVICE CHARGE TOTAL: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.invoice_close.Select(x => x.service_charge).Sum().ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font).Height + 10;

        graphics.DrawString("VOUCHER TOTAL: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.invoice_close.Sum(x => x.deduction_voucher).ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font).Height + 10;



        graphics.DrawString("COUPON TOTAL: ", body_font_bold, brush, x + left, y + py);
        // The coupon total is the invoice-level deduction_coupon plus every discount_list entry on
        // lines whose subtotal_before_discount is positive. For example, coupons of 3 on invoices
        // plus line discounts of 2 and 4 give 9.00.
        graphics.DrawString((data.invoice_close.Sum(x => x.deduction_coupon) + data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0).SelectMany(x => x.discount_list).Sum(x => x.discount_amount)).ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font).Height + 10;

        graphics.DrawString("DISCOUNT TOTAL: ", body_font_bold, brush, x + left, y + py);
        // The discount total is the invoice-level discount_amount plus, for lines with a positive
        // pre-discount subtotal, the drop from subtotal_before_discount to subtotal. The two rows
        // below break it into exactly those parts: an invoice discount of 5 and a line going from
        // 100 to 90 print 15.00, then 10.00 and 5.00.
        graphics.DrawString((data.invoice_close.Select(x => x.discount_amount).Sum() + data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0).Sum(x => x.subtotal_before_discount - x.subtotal)).ToString("N"), body_font_bold, brush, x + points, y + py);
        // The small +2 gap keeps the breakdown rows tight under their total.
        py += graphics.MeasureString("LOVE", body_font).Height + 2;

        graphics.DrawString("ITEM DISCOUNTS", _smallFont, brush, x + left + 5, y + py);
        graphics.DrawString(data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0).Sum(x => x.subtotal_before_discount - x.subtotal).ToString("N"), _smallFont, brush, x + points, y + py);
        py += graphics.MeasureString("THI", _smallFont).Height + 2;

        graphics.DrawString("INVOICE DISCOUNTS", _smallFont, brush, x + left + 5, y + py);
        graphics.DrawString(data.invoice_close.Select(x => x.discount_amount).Sum().ToString("N"), _smallFont, brush, x + points, y + py);
        py += graphics.MeasureString("THI", _smallFont).Height + 10;



        graphics.DrawString("ROUNDING TOTAL: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.invoice_close.Select(x => x.rounding).Sum().ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font).Height + 10;


        // Payment methods with a zero subtotal are skipped; any nonzero amount, including a
        // negative one, is printed with its count.
        foreach (PaymentMethodModel pm in data.payment)
        {
            if (pm.subtotal == 0)
                continue;

            graphics.DrawString(pm.name.ToUpper() + ":", body_font_bold, brush, x + left, y + py);
            graphics.DrawString($"x{pm.count}", body_font_bold, brush, x + right_center, y + py);
            graphics.DrawString(pm.subtotal.ToString("N"), body_font_bold, brush, x + points, y + py);
            py += graphics.MeasureString("MUCH", body_font).Height + 10;
        }

        // Top-up rows come from foc_payment, are labelled with a "TP-" prefix and follow the same
        // zero-skip rule as the regular payments.
        if (AppDb.config.report_shift_topup_sales_report)
        {
            foreach (PaymentMethodModel pm in data.foc_payment)
            {
                if (pm.subtotal == 0)
                    continue;

                graphics.DrawString("TP-" + pm.name.ToUpper() + ":", body_font_bold, brush, x + left, y + py);
                graphics.DrawString($"x{pm.count}", body_font_bold, brush, x + right_center, y + py);
                graphics.DrawString(pm.subtotal.ToString("N"), body_font_bold, brush, x + points, y + py);
                py += graphics.MeasureString("MUCH", body_font).Height + 10;
            }
        }

        #endregion

        // Each pair is a sum and a count over closed invoices. The sum adds every value, null
        // invoices counting as 0, while the count includes only invoices whose value is above
        // zero. A null data or invoice list yields 0 for both.
        decimal qrty = data?.invoice_close?.Select(x => x?.addition_balance ?? 0).Sum() ?? 0;
        int qcount = data?.invoice_close?.Count(x => x?.addition_balance > 0) ?? 0;
        decimal wrty = data?.invoice_close?.Select(x => x?.deduction_balance ?? 0).Sum() ?? 0;
        int wcount = data?.invoice_close?.Count(x => x?.deduction_balance > 0) ?? 0;

        decimal wrdc = data?.invoice_close?.Select(x => x?.rewarded_credit ?? 0).Sum() ?? 0;
        int wcdc = data?.invoice_close?.Count(x => x?.rewarded_credit > 0) ?? 0;
        // Points are summed as whole numbers, unlike the decimal credit amounts.
        int rpt = data?.invoice_close?.Sum(x => x?.rewarded_point ?? 0) ?? 0;
        int rct = data?.invoice_close?.Count(x => x?.rewarded_point > 0) ?? 0;
        decimal prt = data?.invoice_close?.Select(x => x?.deduction_point ?? 0).Sum() ?? 0;
        int pct = data?.invoice_close?.Count(x => x?.deduction_point > 0) ?? 0;

        #region FOOTERS

        // Footer rows use the same layout: label at left, "x" count at right_center, amount at
        // points.
        graphics.DrawString("TOP-UP CREDITS: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString($"x{qcount}", body_font_bold, brush, x + right_center, y + py);
        graphics.DrawString(qrty.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font_bold).Height + 10;

        graphics.DrawString("REWARDED CREDITS: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString($"x{wcdc}", body_font_bold, brush, x + right_center, y + py);
        graphics.DrawString(wrdc.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font_bold).Height + 10;

        graphics.DrawString("USED CREDITS: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString($"x{wcount}", body_font_bold, brush, x + right_center, y + py);
        graphics.DrawString(wrty.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font_bold).Height + 10;

        graphics.DrawString("REWARDED POINTS: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString($"x{rct}", body_font_bold, brush, x + right_center, y + py);
        graphics.DrawString(rpt.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font_bold).Height + 10;

        graphics.DrawString("USED POINTS: ", body_font_bold, brush, x + left, y + py);
        graphics.DrawString($"x{pct}", body_font_bold, brush, x + right_center, y + py);
        graphics.DrawString(prt.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("LOVE", body_font_bold).Height + 10;

        graphics.DrawString("SALES:", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.sale.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("MUCH", body_font).Height + 10;

        graphics.DrawString("NET SALES:", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.net_sale.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("MUCH", body_font).Height + 10;

        graphics.DrawString("NET PROFIT:", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.net_profit.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("MUCH", body_font).Height + 10;

        graphics.DrawString("PAX:", body_font_bold, brush, x + left, y + py);
        // Pax is printed with plain ToString, so it has no thousands separators or decimals.
        graphics.DrawString(data.pax.ToString(), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("MUCH", body_font).Height + 10;

        graphics.DrawString("SALES PER PAX:", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.sale_per_pax.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("MUCH", body_font).Height + 10;

        graphics.DrawString("NET SALES PER PAX:", body_font_bold, brush, x + left, y + py);
        graphics.DrawString(data.net_sale_per_pax.ToString("N"), body_font_bold, brush, x + points, y + py);
        py += graphics.MeasureString("MUCH", body_font).Height + 10;

        // Shown only when at least one closed invoice is not PAID; the grand totals of those
        // invoices are summed and wrapped in parentheses.
        if (data.invoice_close.Any(x => x.status != InvoiceStatus.PAID))
        {
            graphics.DrawString("UNPAID:", body_font_bold, brush, x + left, y + py);
            graphics.DrawString("(" + data.invoice_close.Where(x => x.status != InvoiceStatus.PAID).Sum(x => x.grand_total).ToString("N") + ")", body_font_bold, brush, x + points, y + py);
            py += graphics.MeasureString("MUCH", body_font).Height + 5;
        }
        // For each known voucher, qty adds the quantities of voucher entries with a matching
        // voucher_id, taken only from invoices flagged use_voucher. Vouchers with a total of zero
        // or less print nothing.
        if (data.voucher is not null)
        {
            foreach (var voucher in data.voucher)
            {
                var qty = data.invoice_close.Where(x => x.use_voucher).SelectMany(x => x.voucher).Where(x => x.voucher_id == voucher.id).Sum(x => x.quantity);

                if (qty <= 0)
                    continue;

                // The label uses the voucher's discount_amount with default formatting, so a 10
                // voucher used three times prints "10 VOUCHER:" and "x3".
                graphics.DrawString($"{voucher.discount_amount} VOUCHER: ", body_font_bold, brush, x + left, y + py);
                graphics.DrawString($"x{qty}", body_font_bold, brush, x + points, y + py);
                py += graphics.MeasureString("LOVE", body_font).Height + 10;
            }
        }

        // Adds space before the closing rule that ends the slip.
        py += 25;
        graphics.DrawString("-----------------------------------------------", body_font_bold, brush, x, y + py);

        #endregion
    }

}
