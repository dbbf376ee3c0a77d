/*
 * Prints a kitchen order slip for one invoice to a named Windows printer through System.Drawing
 * printing. The caller sets printer, invoice and duplicate, then calls print, which builds a
 * PrintDocument whose PrintPage handler draws the whole slip on one very tall page. The handler
 * draws the header and then walks the invoice lines, sending each one through Process, then
 * ProcessComboLine or ProcessLine, and finally PrintInvoiceLine. All drawing methods share the
 * Graphics object g and the running vertical cursor Offset, which each step advances by measured
 * line heights, so the steps must run in this order within one page event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Extensions;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.User;
using Selroro.Server.Utils;
using Sentry;
using i18n = Selroro.Server.Service.Implementation.i18n;

namespace Selroro.Server.Printing
{
    public class KitchenSlip
    {
        /// <summary>
        /// Read once when the type is first used, so a later change to kitchen_font takes effect
        /// only after restart; an empty or null setting falls back to Courier New.
        /// </summary>
        private static readonly string FONT = string.IsNullOrEmpty(AppDb.config.kitchen_font) ? "Courier New" : AppDb.config.kitchen_font;

        /// <summary>
        /// Each font scales its base point size by kitchen_font_size_ratio through
        /// PrintUtils.GetFontSize, so one config value resizes the whole slip.
        /// </summary>
        private readonly Font body_font = new Font(FONT,
            PrintUtils.GetFontSize(15, AppDb.config.kitchen_font_size_ratio));

        private readonly Font body_font_bold = new Font(FONT,
            PrintUtils.GetFontSize(13, AppDb.config.kitchen_font_size_ratio), FontStyle.Bold);

        private readonly Font body_font_small = new Font(FONT,
            PrintUtils.GetFontSize(11, AppDb.config.kitchen_font_size_ratio));

        private readonly Font body_font_tiny = new Font(FONT,
            PrintUtils.GetFontSize(8, AppDb.config.kitchen_font_size_ratio));

        /// <summary>
        /// Passed to every _stringWrapper.Wrap call to choose the wrapping mode.
        /// </summary>
        private readonly bool ByWord = AppDb.config.receipt_by_word;

        private readonly SolidBrush brush = new SolidBrush(Color.Black);
        private readonly Font font_20 = new Font(FONT,
            PrintUtils.GetFontSize(20, AppDb.config.kitchen_font_size_ratio));

        private readonly Font font_22 = new Font(FONT,
            PrintUtils.GetFontSize(22, AppDb.config.kitchen_font_size_ratio));

        /// <summary>
        /// Character width used when wrapping item names, modifiers and remarks; the invoice note
        /// wraps at 20 instead.
        /// </summary>
        private readonly int length = 18;
        private readonly RevoConfig _revoConfig;
        private readonly Font subtitle_font = new Font(FONT,
            PrintUtils.GetFontSize(13, AppDb.config.kitchen_font_size_ratio));

        private readonly Font title_font = new Font(FONT,
            PrintUtils.GetFontSize(15, AppDb.config.kitchen_font_size_ratio), FontStyle.Bold);

        private readonly string title_duplicate = "DUPLICATE COPY";

        /// <summary>
        /// kitchen_quantifier_underline picks between a bold and an underlined style for this font,
        /// which draws the quantity of standalone items.
        /// </summary>
        private readonly Font title_font_ul = AppDb.config.kitchen_quantifier_underline
            ? new Font(FONT, PrintUtils.GetFontSize(15, AppDb.config.kitchen_font_size_ratio), FontStyle.Bold)
            : new Font(FONT, PrintUtils.GetFontSize(15, AppDb.config.kitchen_font_size_ratio), FontStyle.Underline);

        /// <summary>
        /// Page height is far larger than any slip, so the slip fits on a single page and
        /// continuous roll paper is cut by content length rather than by page size.
        /// </summary>
        private const int pdoc_height = 999999;
        /// <summary>
        /// PaperSize measures in hundredths of an inch, so 280 is 2.8 inches; this same value is
        /// also used as the drawing width when centering titles.
        /// </summary>
        private const int pdoc_width = 280;
        private const string underLine = "----------------------------------------------";

        private const float INDENT = 40.0f;
        /// <summary>
        /// Set at the start of every PrintPage event and used by all drawing helpers, which are
        /// therefore only valid while that event runs.
        /// </summary>
        private Graphics g;
        private readonly UserService _userService;
        private readonly TableService _tableService;
        private readonly InvoiceItemizedModifierService _invoiceItemizedModifierService;
        private string title = "Printer";
        private int startX;
        private int startY;
        /// <summary>
        /// Running vertical position of the next line, relative to startY; every draw call is
        /// followed by an increase of roughly one line height plus a small gap.
        /// </summary>
        private float Offset;
        private PrintDocument pdoc = null;
        private readonly StringWrapper _stringWrapper;
        private readonly InvoiceLineService _invoiceLineService;

        public KitchenSlip(UserService userService, 
             TableService tableService, RevoConfig revoConfig, InvoiceItemizedModifierService invoiceItemizedModifierService,StringWrapper stringWrapper,InvoiceLineService invoiceLineService)
        {
            _userService = userService;
            _tableService = tableService;
            _revoConfig = revoConfig;
            _invoiceItemizedModifierService = invoiceItemizedModifierService;
            _stringWrapper = stringWrapper;
            _invoiceLineService = invoiceLineService;
        }

        public PrinterModel printer { get; set; }
        public Invoice invoice { get; set; }
        public bool duplicate { get; set; }

        /// <summary>
        /// Errors from building or sending the document are captured to Sentry and not rethrown, so
        /// a failed kitchen print does not reach the caller.
        /// </summary>
        public void print()
        {
            try
            {
                // The printer's display name replaces the default "Printer" header only when it is
                // set; printer_name is the system printer actually used.
                if (!string.IsNullOrEmpty(printer.name))
                {
                    title = printer.name;
                }

                pdoc = new PrintDocument();

                PaperSize ps = new PaperSize("Custom", pdoc_width, pdoc_height);
                pdoc.PrinterSettings.DefaultPageSettings.PaperSize = ps;
                pdoc.PrinterSettings.PrinterName = printer.printer_name;
                pdoc.PrintPage += pdoc_PrintPage;
                pdoc.Print();
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
            }
        }


        /// <summary>
        /// Lays out the slip top to bottom: optional duplicate banner, printer title, note,
        /// reference, queue number, table or takeaway call number, order type, the item lines, then
        /// customer, waiter, pax and the print time. HasMorePages is left false, so exactly one
        /// page prints.
        /// </summary>
        private void pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            g = e.Graphics;

            startX = 0;
            startY = 0;

            // The first line starts 10 units below the top margin; each later line adds to this
            // value.
            Offset = 10;

            if (duplicate)
            {
                // Centered by subtracting the measured text width from the page width and halving
                // it; for a width of 180 the text starts at (280 - 180) / 2 = 50.
                g.DrawString(title_duplicate.ToUpper(), title_font, brush,
                    (pdoc_width - g.MeasureString(title_duplicate, title_font).Width) / 2, startY + Offset);

                Offset += g.MeasureString(title_duplicate, title_font).Height + 2;
            }

            g.DrawString(title.ToUpper(), title_font, brush, (pdoc_width - g.MeasureString(title, title_font).Width) / 2,
                startY + Offset);

            Offset += g.MeasureString(title, title_font).Height + 2;


            g.DrawString(underLine, subtitle_font, brush, startX, startY + Offset);

            // Only the height of the measured sample string is used here and in the other
            // MeasureString calls on sample text, giving one line height in that font.
            Offset += g.MeasureString("KIM", subtitle_font).Height + 5;

            if (!string.IsNullOrEmpty(invoice?.remark?.Trim()))
            {
                // The note is prefixed with "NOTE: ", wrapped at 20 characters and drawn in the
                // bold title font as one multi-line string.
                var remarks = _stringWrapper.Wrap("NOTE: "+ invoice?.remark?.Trim(), 20,ByWord);
                g.DrawString(remarks, title_font, brush, startX, startY + Offset);
                // The loop runs LinesCount + 1 times, so Offset grows by that many line heights
                // plus 2 each, leaving room below the wrapped note.
                for (int i = 0; i <= ToolKit.LinesCount(remarks); i++)
                {
                    Offset += g.MeasureString("I", title_font).Height + 2;
                }
            }
            
            g.DrawString("#" + invoice.ref_id, subtitle_font, brush, startX, startY + Offset);

            Offset += g.MeasureString("LUONG", subtitle_font).Height + 2;



            // Shows the last three characters of ref_id in a large font as a queue number, only
            // when both waiting numbers and kitchen queue printing are enabled.
            if (AppDb.config.receipt_no_waiting && AppDb.config.kitchen_print_queue_no)
            {
                g.DrawString(invoice.ref_id.Substring(invoice.ref_id.Length - 3) ?? "", font_20, brush, startX,
                    startY + Offset);
                Offset += g.MeasureString("LUONG", font_20).Height + 2;
            }

            if (invoice.type != InvoiceType.Delivery)
            {
                // A takeaway with a positive call number shows "TA :" and its number; otherwise
                // the config variant decides between the table's name looked up by table_id (1)
                // and the last three characters of ref_id (2). For a takeaway with a call number
                // the offset advances both inside this branch and again after the chain.
                if (invoice.type == InvoiceType.Takeaway && invoice.call_num > 0)
                {
                    g.DrawString("TA : " + invoice.call_num.ToString(), font_22, brush, startX, startY + Offset);
                    Offset += g.MeasureString("LUONG", font_22).Height + 5;
                }
                else if (AppDb.config.variant == 1)
                {
                    g.DrawString(AppDb.config.floor_plan_table_name.ToUpper() + ": " + _tableService.Read(invoice.table_id).name, font_22, brush,
                        startX, startY + Offset);
                }
                else if (AppDb.config.variant == 2)
                {
                    g.DrawString(AppDb.config.floor_plan_table_name.ToUpper() + ": " + invoice.ref_id.Substring(invoice.ref_id.Length - 3), font_22, brush,
                        startX, startY + Offset);
                }

                Offset += g.MeasureString("LUONG", font_22).Height + 5;
            }

            if (invoice.type == InvoiceType.DineIn)
            {
                g.DrawString($"{i18n.TranslationService.Translate("dine_in")}", subtitle_font, brush, startX, startY + Offset);
                Offset += g.MeasureString("LUONG", subtitle_font).Height + 5;
            }
            else if (invoice.type == InvoiceType.Takeaway)
            {
                g.DrawString($"{i18n.TranslationService.Translate("take_away")}", subtitle_font, brush, startX, startY + Offset);
                Offset += g.MeasureString("LUONG", subtitle_font).Height + 5;
            }else if (invoice.type == InvoiceType.Delivery)
            {
                // Delivery orders show the platform's short id in large text instead of a
                // translated order-type label, and nothing at all when that id is empty.
                if (!string.IsNullOrEmpty(invoice?.etc?.delivery_platform_short_id))
                {
                    g.DrawString(invoice?.etc?.delivery_platform_short_id.ToUpper(), font_22, brush, startX, startY + Offset);
                    Offset += g.MeasureString("LUONG", font_22).Height + 5;
                }
            }

            g.DrawString(underLine, subtitle_font, brush, startX, startY + Offset);

            Offset += g.MeasureString("KIM", subtitle_font).Height + 5;

            // Lines marked Deleted never print; every other line is routed by its state below.
            var not_voided = invoice.invoice_line.Where(x => x.state != ObjectState.Deleted);

            foreach (var line in not_voided)
            {
                switch (line.state)
                {
                    case ObjectState.Active:
                        Process(line, ObjectState.Active);
                        break;

                    // A paid line is printed in up to three passes, one per unit state; each pass
                    // keeps only the units in that state, so a line with some units paid and some
                    // voided produces separate groups, and empty passes print nothing.
                    case ObjectState.Paid:
                        Process(line, ObjectState.Active);
                        Process(line, ObjectState.Paid);
                        Process(line, ObjectState.Void);
                        break;

                    case ObjectState.Void:
                        Process(line, ObjectState.Void);
                        break;
                }
            }

            g.DrawString(underLine, subtitle_font, brush, startX, startY + Offset);
            Offset += g.MeasureString("I", subtitle_font).Height + 2;

            // The customer name prints only for non-delivery orders that have a customer id other
            // than 0.
            if (invoice.customer_id != 0)
            {
                if (invoice.type != InvoiceType.Delivery)
                {
                    g.DrawString("CUSTOMER: " + invoice.customer.DisplayName, subtitle_font, brush, startX, startY + Offset);
                    Offset += g.MeasureString("LUONG", subtitle_font).Height + 2;
                }
            }


            if (invoice.user_id != 0)
            {
                g.DrawString("WAITER: " + _userService.Read(invoice.user_id).name, subtitle_font, brush, startX, startY + Offset);
                Offset += g.MeasureString("LUONG", subtitle_font).Height + 5;
            }

            // With pax_detail off a single total pax line prints when pax is non-zero; with it on
            // the next block prints adult and child counts instead, so at most one of the two
            // blocks runs.
            if (invoice.pax != 0 && AppDb.config.receipt_display_pax && !AppDb.config.pax_detail)
            {
                g.DrawString($"PAX: {invoice.pax}", subtitle_font, brush, startX, startY + Offset);
                Offset += g.MeasureString("LUONG", subtitle_font).Height + 2;
            }


            if ((invoice.child_pax > 0 || invoice.pax > 0) &&AppDb.config.receipt_display_pax && AppDb.config.pax_detail)
            {
                if (AppDb.config.pax_detail)
                {
                    g.DrawString($"ADULT PAX: {invoice.adult_pax}", subtitle_font, brush, startX,
                        startY + Offset);

                    Offset += g.MeasureString("LUONG", subtitle_font).Height + 2;

                    g.DrawString($"CHILD PAX: {invoice.child_pax}", subtitle_font, brush, startX,
                        startY + Offset);

                    Offset += g.MeasureString("LUONG", subtitle_font).Height + 2;
                }

                
            }

            // The timestamp is the time of printing, not the invoice's creation time.
            g.DrawString(DateTime.Now.ToString("dd/MMM/yyyy HH:mm:ss"), subtitle_font, brush, startX, startY + Offset);
            Offset += g.MeasureString("THI", subtitle_font).Height + 5;
        }


        /// <summary>
        /// Void passes are dropped entirely when cancel slips are disabled, so removed items never
        /// reach the kitchen in that setup.
        /// </summary>
        private void Process(InvoiceLine line, ObjectState code)
        {
            if (!AppDb.config.kitchen_print_cancel_slip && code == ObjectState.Void)
            {
                return;
            }

            // Every invoice type other than Delivery calls ProcessTakeOut(true) on the line before
            // it is printed.
            if (invoice.type != Domain.Types.InvoiceType.Delivery)
            {
                line.ProcessTakeOut(true);
                
            }

            if (line.item.type == ItemType.Combo)
            {
                ProcessComboLine(line, code);
            }
            else
            {
                ProcessLine(line, code);
            }
        }
        

        /// <summary>
        /// Splits a combo into one synthetic InvoiceLine per distinct component item among the
        /// combo units in the given state. For units A, B, A the ids become [A, B] in first-seen
        /// order, and A's synthetic line carries two InvoiceItemizedModel entries. Each synthetic
        /// line takes the parent line's state and is printed through ProcessLine with the parent
        /// passed as combo_line.
        /// </summary>
        private void ProcessComboLine(InvoiceLine line, ObjectState code)
        {

            
            var items = line.invoice_combo_itemized.Where(x => x.state == code).ToList();

            var ids = new List<int>();

            foreach (var item in items)
            {
                if (!ids.Contains(item.combo_item.item.id))
                {
                    ids.Add(item.combo_item.item.id);
                }
            }

            var invoice_lines = new List<InvoiceLine>();

            foreach (var id in ids)
            {
                var unit = items.FirstOrDefault(x => x.combo_item.item.id == id);

                if (unit != null)
                {
                    InvoiceLine iLine = new InvoiceLine(unit.combo_item.item);

                    iLine.state = line.state;

                    var units = items.Where(x => x.combo_item.item.id == id);
                    
                    var itemizeds = new List<InvoiceItemizedModel>();
                    
                    foreach (var itemized in units)
                    {
                        InvoiceItemizedModel invoiceItemized = new InvoiceItemizedModel(itemized);
                        itemizeds.Add(invoiceItemized);
                    }

                    iLine.invoice_itemized = itemizeds.ToList();

                    invoice_lines.Add(iLine);
                }
            }

            // The combo header is printed once above its components only when kitchen_print_combo
            // is on and at least one component matched the state; the matching check after the
            // loop adds 10 units of spacing below the group.
            if (invoice_lines.Count > 0 && AppDb.config.kitchen_print_combo)
            {
                PrintInvoiceComboLine(line);
            }

            foreach (var iLine in invoice_lines)
            {
                ProcessLine(iLine, code, line);
            }

            if (invoice_lines.Count > 0 && AppDb.config.kitchen_print_combo)
            {
                Offset += 10;
            }
        }

        /// <summary>
        /// Returns early when the line has no units in the requested state, looking at combo units
        /// for combo items and itemized units otherwise, so empty passes from the Paid case draw
        /// nothing.
        /// </summary>
        private void ProcessLine(InvoiceLine line, ObjectState code, InvoiceLine combo_line = null)
        {
            if (line.item.type == ItemType.Combo &&
                line.invoice_combo_itemized.Count(x => x.state == code) < 1)
            {
                return;
            }

            if (line.item.type != ItemType.Combo &&
                line.invoice_itemized.Count(x => x.state == code) < 1)
            {
                return;
            }
            
          
            // The service turns the line into the list of lines actually printed for this state;
            // kitchen_slip_price is passed through, and each result is drawn by PrintInvoiceLine
            // with the same combo parent.
            var invoice_lines = _invoiceLineService.Categorize(line, code,
                AppDb.config.kitchen_slip_price, true, true, false);


            foreach (var iLine in invoice_lines)
            {
                PrintInvoiceLine(iLine, code, combo_line);
            }

          
        }

        /// <summary>
        /// Draws the combo header indented by INDENT, using the alias when it is non-blank and the
        /// name otherwise, with a translated state tag in parentheses for void or paid lines and
        /// the subtotal below when prices are enabled.
        /// </summary>
        private void PrintInvoiceComboLine(InvoiceLine line)
        {
            var name = !string.IsNullOrWhiteSpace(line.item?.alias)
                ? line.item.alias.Trim()
                : line.item.name.Trim();

            var price = AppDb.config.kitchen_slip_price ? $"{AppDb.config.currency_symbol}{line.subtotal}" : string.Empty;

            var state = string.Empty;

            if (line.state == ObjectState.Void || line.state == ObjectState.Paid)
            {
                state = "(" + i18n.TranslationService.Translate(line.state.ToString()) + ")";
            }

            var unit = _stringWrapper.Wrap(state + name, length,ByWord);

            g.DrawString(unit, body_font, brush, startX + INDENT, startY + Offset);

            for (int i = 0; i <= ToolKit.LinesCount(unit); i++)
            {
                Offset += g.MeasureString("NGAN", body_font).Height + 2;
            }

            if (!string.IsNullOrEmpty(price))
            {
                g.DrawString(price, body_font, brush, startX + INDENT, startY + Offset);
                Offset += g.MeasureString("NGAN", body_font).Height + 2;
            }
        }

        /// <summary>
        /// Draws one item in one of three layouts: standalone (no combo_line), quantity at the left
        /// margin and name at INDENT; combo component under a printed header, smaller font with
        /// quantity at INDENT and name 20 further right; combo component without a header, full
        /// size with the combo name prefixed. Modifiers and the unit remark follow.
        /// </summary>
        private void PrintInvoiceLine(InvoiceLine line, ObjectState code,InvoiceLine combo_line = null)
        {
            // Nothing is drawn unless at least one itemized unit is in the requested state.
            if (line.invoice_itemized == null || line.invoice_itemized.Count <1 || !line.invoice_itemized.Any(x => x.state == code))
            {
                return;
            }

            var display_name = string.Empty;
            var price = string.Empty;
            var qty = string.Empty;

            // Extra gap after the item: 0 for components grouped under a combo header, whose group
            // gets its own gap, and 10 otherwise. It is only applied when the unit has no remark.
            var unitH = AppDb.config.kitchen_print_combo && combo_line != null ? 0 : 10;

            // Revenue items show weight with "KG"; for them the quantity is appended to the name
            // text instead of being drawn in its own column.
            qty = line.item.type == ItemType.Revenue
                ? $"{line.weight}KG"
                : $"{line.quantity}";

            var name = AppDb.config.kitchen_display_alias ? line.item.alias : line.item.name;

            if (combo_line != null)
            {
                display_name = AppDb.config.kitchen_display_alias &&
                                   !string.IsNullOrWhiteSpace(combo_line?.item?.alias?.Trim())
                                   ? combo_line.item.alias.Trim()
                                   : combo_line.item.name.Trim();

                display_name += " - ";
                
                // A component printed without a header shows the combo's subtotal, so each
                // component of that combo shows the same amount.
                if (AppDb.config.kitchen_slip_price)
                {
                    price = $"{AppDb.config.currency_symbol}{combo_line.subtotal}";
                }
                
              
            }else if (AppDb.config.kitchen_slip_price)
            {
                price =  $"{AppDb.config.currency_symbol}{line.subtotal}";
            }
            
            // With kitchen_print_combo_name off the combo name prefix is cleared; it is only read
            // in the headerless component layout below.
            if (!AppDb.config.kitchen_print_combo_name)
            {
                display_name = string.Empty;
            }
            
       
            var state = string.Empty;

            // The state tag and, below, the modifiers and remark all come from the first itemized
            // unit, treating the units in the line as alike.
            if (line.invoice_itemized[0].state == ObjectState.Void ||
                line.invoice_itemized[0].state == ObjectState.Paid)
            {
                state = "(" + i18n.TranslationService.Translate(line.invoice_itemized[0].state.ToString()) + ")";
            }

            string lineString;

            if (combo_line == null)
            {
                if (line.item.type != ItemType.Revenue)
                {
                    g.DrawString(qty,
                        title_font_ul, brush, startX, startY + Offset);

                    lineString = _stringWrapper.Wrap(state + name, length,ByWord);
                }
                else
                {
                    lineString = _stringWrapper.Wrap(state + name + " " + qty, length,ByWord);
                }

                g.DrawString(lineString, title_font, brush, startX + INDENT,
                    startY + Offset);

                // Advances LinesCount + 1 line heights of the title font for the wrapped name, the
                // same spacing rule used for every wrapped block on the slip.
                for (int i = 0; i <= ToolKit.LinesCount(lineString); i++)
                {
                    Offset += g.MeasureString("NGAN", title_font).Height + 2;
                }

                if (!string.IsNullOrEmpty(price))
                {
                    g.DrawString(price,
                        body_font, brush, startX + INDENT, startY + Offset);

                    // The price is drawn in the body font but the cursor advances by a title font
                    // line height.
                    Offset += g.MeasureString("NGAN", title_font).Height + 2;
                }
            }
            else if (AppDb.config.kitchen_print_combo)
            {
                if (line.item.type != ItemType.Revenue)
                {
                    g.DrawString(qty,
                        body_font_small, brush, startX + INDENT, startY + Offset);

                    lineString = _stringWrapper.Wrap(state + name, length,ByWord);
                }
                else
                {
                    lineString = _stringWrapper.Wrap(state + name + " " + qty, length,ByWord);
                }

                g.DrawString(lineString, body_font_small, brush, startX + INDENT + 20,
                    startY + Offset);

                for (int i = 0; i <= ToolKit.LinesCount(lineString); i++)
                {
                    Offset += g.MeasureString("NGAN", body_font_small).Height + 2;
                }
            }
            else
            {
                if (line.item.type != ItemType.Revenue)
                {
                    g.DrawString(qty,
                        title_font, brush, startX, startY + Offset);

                    lineString = _stringWrapper.Wrap(display_name + state + name, length,ByWord);
                }
                else
                {
                    lineString = _stringWrapper.Wrap($"{display_name}{state}{name} {qty}", length,ByWord);
                }

                g.DrawString(lineString, title_font, brush, startX + INDENT,
                    startY + Offset);

                for (int i = 0; i <= ToolKit.LinesCount(lineString); i++)
                {
                    Offset += g.MeasureString("NGAN", title_font).Height + 2;
                }
            }

            if (line.invoice_itemized[0].invoice_itemized_modifier != null &&
                line.invoice_itemized[0].invoice_itemized_modifier.Count > 0)
            {
                foreach (var modifier in line.invoice_itemized[0].invoice_itemized_modifier)
                {
                    var modifier_state = string.Empty;

                    if (modifier.state == ObjectState.Void || modifier.state == ObjectState.Paid)
                    {
                        modifier_state = "(" + i18n.TranslationService.Translate(modifier.state.ToString()) + ")";
                    }

                    var modifier_name = AppDb.config.kitchen_display_alias
                        ? modifier.item_modifier.alias
                        : modifier.item_modifier.name;

                    // Modifiers of a combo component are indented 30 units further than those of a
                    // standalone item, keeping them visually under the component.
                    if (combo_line == null)
                    {
                        var lineStrings = _stringWrapper.Wrap(modifier_state + modifier_name, length,ByWord);

                        g.DrawString(lineStrings, title_font, brush,
                            startX + INDENT, startY + Offset);

                        for (int i = 0; i <= ToolKit.LinesCount(lineStrings); i++)
                        {
                            Offset += g.MeasureString("NGAN", title_font).Height + 2;
                        }
                    }
                    else
                    {
                        var lineStrings = _stringWrapper.Wrap(modifier_state + modifier_name, length,ByWord);

                        g.DrawString(lineStrings, title_font, brush,
                            startX + INDENT + 30, startY + Offset);

                        for (int i = 0; i <= ToolKit.LinesCount(lineStrings); i++)
                        {
                            Offset += g.MeasureString("NGAN", title_font).Height + 2;
                        }
                    }
                }
            }

            // Without a remark the item ends here with its unitH gap; otherwise the remark is
            // wrapped and drawn, standalone at INDENT and components 30 further right.
            if (string.IsNullOrEmpty(line.invoice_itemized[0]?.remark))
            {
                Offset += unitH;
                return;
            }
            
            var lines = _stringWrapper.Wrap(line.invoice_itemized[0]?.remark ?? "", length,ByWord);

            if (combo_line == null)
            {
                g.DrawString(lines,
                title_font, brush, startX + INDENT, startY + Offset);

                for (int i = 0; i <= ToolKit.LinesCount(lines); i++)
                {
                    Offset += g.MeasureString("NGAN", title_font).Height + 2;
                }
                
                return;
            }
            
            g.DrawString(lines,
                title_font, brush, startX + INDENT + 30, startY + Offset);

            for (int i = 0; i <= ToolKit.LinesCount(lines); i++)
            {
                Offset += g.MeasureString("NGAN", title_font).Height + 2;
            }
            
        }
    }
}
