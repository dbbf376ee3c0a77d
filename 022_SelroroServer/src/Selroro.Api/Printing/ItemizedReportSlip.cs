/*
 * Prints an itemized sales report as one long receipt-width page through System.Drawing printing.
 * The caller sets the public data model and then calls print with a printer name. print builds a
 * fresh PrintDocument with a very tall custom paper size, attaches the page handler and starts the
 * job. The handler draws a header, then one block per category listing each item sold grouped by
 * price. It ends with tax, discount, payment, credit, sales, voucher and unpaid totals, moving a
 * running vertical cursor down after every row.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;

namespace Selroro.Server.Printing
{
    public class ItemizedReportSlip
    {
        /// <summary>
        /// Wraps item and category names to a fixed width before they are drawn. It is supplied
        /// through the constructor and used only by the page handler.
        /// </summary>
        private readonly StringWrapper _stringWrapper;
        /// <summary>
        /// Source of every figure on the slip. It must be assigned before print is called, because
        /// the page handler reads it during the print job.
        /// </summary>
        public MasterDataModel data { get; set; } = null!;
        /// <summary>
        /// Replaced on every print call, so each job gets its own document and its own PrintPage
        /// subscription.
        /// </summary>
        private PrintDocument _printDocument = null!;
        private readonly SolidBrush _solidBrush = new(Color.Black);

        /// <summary>
        /// Custom paper height in hundredths of an inch. It is made large enough that the whole
        /// report fits on a single page, so the handler never has to set HasMorePages.
        /// </summary>
        private const int pdoc_height = 999999999;
        /// <summary>
        /// Paper width in hundredths of an inch (2.8 in). The centring code uses the same 280 when
        /// it places the title and category names.
        /// </summary>
        private const int pdoc_width = 280;
        private const string FONT = "Courier New";
        private const string title = "ITEMIZED SALES REPORT";
        private readonly Font _smallFont = new(FONT, 8, FontStyle.Bold);
        private readonly Font _body_font = new(FONT, 10, FontStyle.Regular);
        private readonly Font _body_font_bold = new(FONT, 10, FontStyle.Bold);
        private readonly Font _title_font = new(FONT, 14, FontStyle.Bold);
        private readonly Font _subtitle_font = new(FONT, 13, FontStyle.Bold);


        /// <summary>
        /// The wrapper is the only dependency. Fonts and the brush are created with the instance
        /// and shared by every print call.
        /// </summary>
        public ItemizedReportSlip(StringWrapper stringWrapper)
        {
            _stringWrapper = stringWrapper;
        }
        public void print(string printer_name)
        {
            try
            {
                // Paper size and printer name are set before Print because Print reads
                // PrinterSettings when the job starts.
                _printDocument = new PrintDocument();
                PaperSize paperSize = new PaperSize("Custom", pdoc_width, pdoc_height);
                _printDocument.PrinterSettings.DefaultPageSettings.PaperSize = paperSize;

                _printDocument.PrinterSettings.PrinterName = printer_name;
                _printDocument.PrintPage += new PrintPageEventHandler(pdoc_PrintPage);
                // Print raises PrintPage and so runs pdoc_PrintPage. HasMorePages is never set, so
                // it keeps its default of false and the job ends after one page.
                _printDocument.Print();
            }
            catch (Exception ex)
            {
                // Any failure, such as an unknown printer name or a null data model reached inside
                // the handler, is sent to Sentry and not rethrown, so print returns normally even
                // when nothing was printed.
                Sentry.SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Draws the whole report on one page. height is the running y position, and each row is
        /// drawn at top_margin + height before height grows by the row's measured text height plus
        /// a gap. The row order here is the printed order.
        /// </summary>
        void pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics graphic = e.Graphics;
            int left_margin = 0;
            int top_margin = 0;
            // Starting y cursor. The title is drawn 20 units below the top.
            float height = 20;

            // Column x positions, traced: number 5, description 45, qty 145, amount-column label
            // 155, money values 195. The "Qty" header and the per-row counts use 155, and the
            // payment counts use 145.
            int left_margin_num = 5;
            int left_margin_desc = 40 + left_margin_num;
            int left_margin_qty = 100 + left_margin_desc;
            int left_margin_amount = 110 + left_margin_desc;
            int left_margin_2 = 40 + left_margin_amount;

            // Fixed step used around the category headers in place of a measured text height.
            int breaker = 15;

            // Grand total of every closed invoice, computed once. It is the denominator for each
            // category's percent share.
            var total_sale_gross = data.invoice_close.Sum(x => x.grand_total);

            // Centres the title on the 280-unit width. For example, a measured width of 200 gives
            // x = (280 - 200) / 2 = 40.
            graphic.DrawString(title, _title_font, _solidBrush, (280 - graphic.MeasureString(title, _title_font).Width) / 2, top_margin + height);
            height += graphic.MeasureString(title, _title_font).Height + 10;
            // Adds extra blank space between the title and the time range.
            height += 70;
            var sub_left_margin = 85 + left_margin_num;
            graphic.DrawString("TIME FROM: ", _body_font, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.datetime_start, _body_font, _solidBrush, left_margin + sub_left_margin, top_margin + height);
            // The sample text only supplies one line's height in the body font. Its content does
            // not change the spacing.
            height += graphic.MeasureString("THI", _body_font).Height + 10;
            graphic.DrawString("TIME TO  : ", _body_font, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.datetime_end, _body_font, _solidBrush, left_margin + sub_left_margin, top_margin + height);

            height += graphic.MeasureString("THI", _body_font).Height + 10;
            graphic.DrawString("-----------------------------------------------", _body_font, _solidBrush, left_margin, top_margin + height);
            height += graphic.MeasureString("KIM", _body_font).Height + 10;
            graphic.DrawString("No.", _body_font, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString("Description", _body_font, _solidBrush, left_margin + left_margin_desc, top_margin + height);
            graphic.DrawString("Qty", _body_font, _solidBrush, left_margin + left_margin_amount, top_margin + height);
            graphic.DrawString("Amount", _body_font, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("I", _body_font).Height + 10;

            // Extra gap between the column headers and the first category block.
            height += 20;
            foreach (var cat in data.category)
            {
                // Skips a category when no invoice line in any closed invoice belongs to it. All
                // on an empty sequence is true, so with no closed invoices every category is
                // skipped.
                if (data.invoice_close.SelectMany(x => x.invoice_line).All(x => x.item.category_id != cat.id)) continue;

                graphic.DrawString("-----------------------------------------------", _body_font_bold, _solidBrush, left_margin, top_margin + height);
                height += breaker;
                var cat_name = cat.name;
                // When the report_itemized_use_alias setting is on, a non-empty alias replaces the
                // category name. An empty or null alias falls back to the name.
                if (AppDb.config.report_itemized_use_alias && !string.IsNullOrEmpty(cat.alias))
                {
                    cat_name = cat.alias;
                }
                graphic.DrawString(cat_name, _subtitle_font, _solidBrush, (280 - graphic.MeasureString(cat_name, _subtitle_font).Width) / 2, top_margin + height);
                height += breaker;
                graphic.DrawString("-----------------------------------------------", _body_font_bold, _solidBrush, left_margin, top_margin + height);
                height += breaker;
                // Flattens all invoice lines from every closed invoice, across all categories. The
                // item loop below narrows them by item id.
                var all_invoices = data.invoice_close.SelectMany(x => x.invoice_line).ToList();
                // Category net figure: the sum of subtotal over every line whose item belongs to
                // this category. It is printed later as CATEGORY NET SALES and used for the
                // percent.
                var cat_sum = data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.item.category_id == cat.id).Sum(x => x.subtotal);

                // Row number shared by combo and plain rows within the category. It restarts at 1
                // for each category.
                int count = 1;
                // Walks the catalogue items of this category in data.item order. Only items with
                // at least one invoice line produce rows.
                foreach (var item in data.item.Where(x => x.category_id == cat.id))
                {
                    if (all_invoices.Any(x => x.item.id == item.id))
                    {
                        // Combo items get one row per distinct line subtotal, followed by their
                        // component items. Control then returns to the next item through the
                        // continue below.
                        if (item.type == ItemType.Combo)
                        {
                            // Distinct subtotals across all lines of this combo. For example,
                            // lines at 10, 10 and 12 give prices [10, 12], and so two numbered
                            // rows.
                            var sublist = all_invoices.Where(x => x.item.id == item.id).DistinctBy(x => x.subtotal).Select(x => x.subtotal).ToList();
                            foreach (var price in sublist)
                            {
                                // Lines of this combo at the given price, excluding lines with
                                // is_delete set. This is a deferred query, so Count, Sum and
                                // SelectMany below each re-run it.
                                var list = all_invoices.Where(x => x.item_id == item.id && x.subtotal == price && !x.is_delete);

                                graphic.DrawString(count.ToString(), _body_font, _solidBrush, left_margin + left_margin_num, top_margin + height);
                                var br = item.name;
                                
                                if (AppDb.config.report_itemized_use_alias && !string.IsNullOrEmpty(item.alias))
                                {
                                    br = item.alias;
                                }

                                var line = _stringWrapper.Wrap(br, 10);
                                graphic.DrawString(line, _body_font, _solidBrush, left_margin + left_margin_desc, top_margin + height);
                                // Quantity is the number of matching lines, and the amount is
                                // their summed subtotal. For the example of 10, 10 and 12 with no
                                // deleted lines, the rows read 2 / 20.00 and 1 / 12.00.
                                graphic.DrawString(list.Count().ToString(), _body_font_bold, _solidBrush, left_margin + left_margin_amount, top_margin + height);
                                // The "N" format adds group separators and two decimals for the
                                // current culture, for example 1234.5 shows as 1,234.50 in en-US.
                                graphic.DrawString(list.Sum(x=>x.subtotal).ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);

                                // Runs LinesCount() + 1 times, advancing one body-font line plus 2
                                // units each time, so the cursor clears every wrapped line of the
                                // name.
                                for (int i = 0; i <= line.LinesCount(); i++)
                                    height += graphic.MeasureString("I", _body_font).Height + 2;

                                // Lists the combo's component items under the row only when at
                                // least one itemized component record exists on the matching
                                // lines.
                                if (list.SelectMany(x => x.invoice_combo_itemized).Any())
                                {
                                    var combo_list_items = list.SelectMany(x => x.invoice_combo_itemized).ToList();
                                    // One entry per distinct component item id, taken from the
                                    // combo_item of the first record seen for that id.
                                    var combo_list = list.SelectMany(x => x.invoice_combo_itemized).DistinctBy(x => x.combo_item.item_id).Select(x=>x.combo_item.item).ToList();

                                    // Orders components by how many itemized records reference
                                    // them, most first. For example, A referenced 3 times and B
                                    // once prints A before B.
                                    foreach (var item_sub in combo_list.OrderByDescending(x => list.SelectMany(y => y.invoice_combo_itemized).Count(y => y.combo_item.item_id == x.id)))
                                    {
                                        // All component records for this component item. Their
                                        // count is the quantity shown.
                                        var all = combo_list_items.Where(x => x.combo_item.item_id == item_sub.id).ToList();

                                        var br2 = item_sub.name;

                                        if (AppDb.config.report_itemized_use_alias && !string.IsNullOrEmpty(item_sub.alias))
                                        {
                                            br2 = item_sub.alias;
                                        }

                                        var blah = _stringWrapper.Wrap(br2, 10);
                                        // Component rows show only the wrapped description and the
                                        // count, with no row number and no amount.
                                        graphic.DrawString(blah, _body_font, _solidBrush, left_margin + left_margin_desc, top_margin + height);
                                        graphic.DrawString(all.Count().ToString(), _body_font_bold, _solidBrush, left_margin + left_margin_amount, top_margin + height);
                                        
                                        for (int i = 0; i <= blah.LinesCount(); i++)
                                            height += graphic.MeasureString("I", _body_font).Height + 2;
                                    }
                                }

                                // Extra gap after each combo price row and its components.
                                height += graphic.MeasureString("I", _body_font).Height + 2;
                                count++;
                            }

                            // Stops here so a combo item is not also printed by the plain-item
                            // grouping below.
                            continue;
                        }

                        // Plain items are grouped by the actual_price of their itemized records
                        // rather than by the line subtotal.
                        var sublist2 = all_invoices
                            .Where(x => x.item.id == item.id)
                            .SelectMany(y => y.invoice_itemized)
                            .DistinctBy(x => x.actual_price).Select(x => x.actual_price).ToList();

                        foreach (var price in sublist2)
                        {
                            // Itemized records of this item at the given price, excluding those
                            // with is_delete set. The quantity is the record count and the amount
                            // is the sum of actual_price.
                            var list = all_invoices.Where(x => x.item_id == item.id)
                                .SelectMany(x => x.invoice_itemized)
                                .Where(x => x.actual_price == price && !x.is_delete);

                            graphic.DrawString(count.ToString(), _body_font, _solidBrush, left_margin + left_margin_num, top_margin + height);
                            var br3 = item.name;
                            if (AppDb.config.report_itemized_use_alias && !string.IsNullOrEmpty(item.alias))
                            {
                                br3 = item.alias;
                            }

                            var line = _stringWrapper.Wrap(br3, 10);
                            graphic.DrawString(line, _body_font, _solidBrush, left_margin + left_margin_desc, top_margin + height);
                            graphic.DrawString(list.Count().ToString(), _body_font_bold, _solidBrush, left_margin + left_margin_amount, top_margin + height);
                            graphic.DrawString(list.Sum(x=>x.actual_price).ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                            // Runs LinesCount() + 2 times, which leaves one blank line after each
                            // plain row in addition to the wrapped name.
                            for (int i = 0; i <= line.LinesCount() + 1; i++)
                                height += graphic.MeasureString("I", _body_font).Height + 2;
                            count++;
                        }
                    }
                }
                // Category footer. Net is cat_sum, gross is the sum of subtotal_before_discount,
                // and the discount is their difference over the same lines.
                graphic.DrawString("CATEGORY NET SALES: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                graphic.DrawString(cat_sum.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                height += graphic.MeasureString("LOVE", _body_font).Height + 10;
                graphic.DrawString("CATEGORY GROSS SALES: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                graphic.DrawString(data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.item.category_id == cat.id).Sum(x => x.subtotal_before_discount).ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                height += graphic.MeasureString("LOVE", _body_font).Height + 10;

                graphic.DrawString("CATEGORY DISCOUNT: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                // Per-line discount is subtotal_before_discount minus subtotal. For example, 100
                // before and 85 after adds 15.
                graphic.DrawString(data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.item.category_id == cat.id).Sum(x => (x.subtotal_before_discount - x.subtotal)).ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                height += graphic.MeasureString("LOVE", _body_font).Height + 10;

                // Guards the division. With no closed-invoice grand total, the percent row is left
                // out rather than divided by zero.
                if (total_sale_gross != 0)
                {
                    graphic.DrawString("CATEGORY PERCENT: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                    // Share of the report's grand total taken by this category's net sales. For
                    // example, 250 / 1000 * 100 prints 25.00%.
                    graphic.DrawString(((cat_sum / total_sale_gross) * 100).ToString("N") + "%", _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                    height += graphic.MeasureString("LOVE", _body_font).Height + 10;
                }
            }


            // Report-wide totals start here and are summed over all closed invoices regardless of
            // category.
            graphic.DrawString("-----------------------------------------------", _body_font, _solidBrush, left_margin, top_margin + height);

            height += graphic.MeasureString("I", _body_font).Height + 20;
            graphic.DrawString("TAX TOTAL: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.invoice_close.Select(x => x.tax).Sum().ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("LOVE", _body_font).Height + 10;
            graphic.DrawString("SERVICE CHARGE TOTAL: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.invoice_close.Select(x => x.service_charge).Sum().ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("LOVE", _body_font).Height + 10;

            graphic.DrawString("VOUCHER TOTAL: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.invoice_close.Sum(x => x.deduction_voucher).ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("LOVE", _body_font).Height + 10;
            graphic.DrawString("COUPON TOTAL: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            // Coupon total adds invoice-level deduction_coupon to the discount_amount of every
            // discount_list entry on lines whose subtotal_before_discount is positive.
            graphic.DrawString((data.invoice_close.Sum(x => x.deduction_coupon) + data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0).SelectMany(x => x.discount_list).Sum(x => x.discount_amount)).ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);

            height += graphic.MeasureString("LOVE", _body_font).Height + 10;

            graphic.DrawString("DISCOUNT TOTAL: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            // Discount total is invoice-level discount_amount plus line-level (before minus after)
            // over lines with a positive subtotal_before_discount. The two small-font rows below
            // show those two parts separately, so they add up to this figure.
            graphic.DrawString((data.invoice_close.Select(x => x.discount_amount).Sum() + data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0).Sum(x => x.subtotal_before_discount - x.subtotal)).ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("LOVE", _body_font).Height + 2;

            // Indented 5 units further than the totals and set in the small font to mark it as a
            // breakdown of the line above.
            graphic.DrawString("ITEM DISCOUNTS", _smallFont, _solidBrush, left_margin + left_margin_num + 5, top_margin + height);
            graphic.DrawString(data.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0).Sum(x => x.subtotal_before_discount - x.subtotal).ToString("N"), _smallFont, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("THI", _smallFont).Height + 2;

            graphic.DrawString("INVOICE DISCOUNTS", _smallFont, _solidBrush, left_margin + left_margin_num + 5, top_margin + height);
            graphic.DrawString(data.invoice_close.Select(x => x.discount_amount).Sum().ToString("N"), _smallFont, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("THI", _smallFont).Height + 10;

            graphic.DrawString("ROUNDING TOTAL: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.invoice_close.Select(x => x.rounding).Sum().ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            // The step uses the bold font's height to match the bold rows that follow.
            height += graphic.MeasureString("LOVE", _body_font_bold).Height + 10;


            // One row per payment method with its name in upper case, count and amount. Methods
            // with a zero subtotal are skipped.
            foreach (var item in data.payment)
            {
                if (item.subtotal == 0) continue;

                graphic.DrawString(item.name.ToUpper() + ": ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                // The count is placed at x 145, between the label and the amount at 195.
                graphic.DrawString($"x{item.count}", _body_font_bold, _solidBrush, left_margin + left_margin_qty, top_margin + height);
                graphic.DrawString(item.subtotal.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;
            }

            // Credit rows appear only when the total is positive. A zero or negative value prints
            // nothing.
            if (data.total_deducted_credit > 0)
            {
                graphic.DrawString("DEDUCTED CREDIT:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                graphic.DrawString(data.total_deducted_credit.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;
            }
            if (data.total_rewarded_credit > 0)
            {
                graphic.DrawString("REWARDED CREDIT:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                graphic.DrawString(data.total_rewarded_credit.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;
            }

            // These summary figures are read directly from the data model and are not recomputed
            // from the invoices here.
            graphic.DrawString("SALES:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.sale.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;

            graphic.DrawString("GROSS SALES:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.gross_sale.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;

            graphic.DrawString("NET SALES:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.net_sale.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;

            graphic.DrawString("NET PROFIT:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.net_profit.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;

            graphic.DrawString("PAX:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.pax.ToString(), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;

            graphic.DrawString("SALES PER PAX:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.sale_per_pax.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;

            graphic.DrawString("NET SALES PER PAX:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
            graphic.DrawString(data.net_sale_per_pax.ToString("N"), _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
            height += graphic.MeasureString("MUCH", _body_font_bold).Height + 10;

            // Voucher rows are skipped when the voucher list is null. An empty list also prints
            // nothing.
            if (data.voucher != null)
            {
                foreach (var voucher in data.voucher)
                {
                    // Labels each voucher by its discount_amount, written with default formatting
                    // rather than "N".
                    graphic.DrawString($"{voucher.discount_amount} VOUCHER: ", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                    // Count is the summed quantity of this voucher's entries on invoices with
                    // use_voucher set. For example, quantities 2 and 1 print x3.
                    graphic.DrawString($"x{data.invoice_close.Where(x => x.use_voucher).SelectMany(x => x.voucher).Where(x => x.voucher_id == voucher.id).Sum(x => x.quantity)}", _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                    height += graphic.MeasureString("LOVE", _body_font_bold).Height + 10;
                }
            }

            // The unpaid row appears only when some closed invoice has a status other than Paid.
            // Its grand totals are summed and shown in parentheses.
            if (data.invoice_close.Any(x => x.status != InvoiceStatus.Paid))
            {
                graphic.DrawString("UNPAID:", _body_font_bold, _solidBrush, left_margin + left_margin_num, top_margin + height);
                graphic.DrawString("(" + data.invoice_close.Where(x => x.status != InvoiceStatus.Paid).Sum(x => x.grand_total).ToString("N") + ")", _body_font_bold, _solidBrush, left_margin + left_margin_2, top_margin + height);
                height += graphic.MeasureString("MUCH", _body_font_bold).Height + 5;
            }

            // Gap before the closing dashed line, which is the last thing drawn on the page.
            height += 25;
            graphic.DrawString("-----------------------------------------------", _body_font_bold, _solidBrush, left_margin, top_margin + height);
        }
    }
}
