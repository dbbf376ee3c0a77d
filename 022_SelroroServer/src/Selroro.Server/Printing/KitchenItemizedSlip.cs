/*
 * Prints one kitchen slip for a single invoice line on the printer named in the printer model,
 * drawing with System.Drawing.Printing. Initialize stores the order data. print then builds the
 * fonts from AppDb.config, sets a custom paper size and calls PrintDocument.Print, whose PrintPage
 * handler draws the slip from top to bottom. The handler, Center and Text share the Graphics and a
 * running vertical Offset, which each drawn row pushes down. Any exception raised inside print
 * goes to Sentry and is not rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;
using Sentry;

namespace Selroro.Server.Printing
{
    /// <summary>A kitchen slip for one line of an order, on one kitchen or bar printer.</summary>
    public class KitchenItemizedSlip
    {
        /// <summary>
        /// PaperSize takes hundredths of an inch. The handler never sets HasMorePages, so one page
        /// is printed, and the very large height gives the slip room on it.
        /// </summary>
        private const int pdoc_height = 999999;
        private const int pdoc_width = 280;
        /// <summary>
        /// Width argument handed to StringWrapper.Wrap for the item name, modifiers and remark.
        /// </summary>
        private const int length = 18;
        private const float INDENT = 40.0f;
        private const string underLine = "----------------------------------------------";
        private const string title_duplicate = "DUPLICATE COPY";

        private readonly StringWrapper _stringWrapper;
        private readonly SolidBrush brush = new SolidBrush(Color.Black);
        private Font title_font;
        private Font body_font;
        /// <summary>
        /// Set only while pdoc_PrintPage runs. Center and Text draw through it, so they only work
        /// from inside the handler.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Vertical position of the next row, reset to 10 at the start of the page.
        /// </summary>
        private float Offset;

        private bool _isCompleted;
        private Invoice _invoice;
        private bool _duplicate;
        private InvoiceLine _line;
        private PrinterModel _printer;

        public KitchenItemizedSlip(StringWrapper stringWrapper)
        {
            _stringWrapper = stringWrapper;
        }

        /// <summary>
        /// Must be called before print, because the handler reads all five of these fields.
        /// </summary>
        public void Initialize(bool isCompleted, Invoice invoice, bool duplicate, InvoiceLine line, PrinterModel printer)
        {
            _isCompleted = isCompleted;
            _invoice = invoice;
            _duplicate = duplicate;
            _line = line;
            _printer = printer;
        }

        public void print()
        {
            try
            {
                // An empty kitchen_font falls back to Courier New. The base sizes 15 and 13 are
                // scaled by kitchen_font_size_ratio through PrintUtils.GetFontSize.
                var font = string.IsNullOrEmpty(AppDb.config.kitchen_font) ? "Courier New" : AppDb.config.kitchen_font;
                title_font = new Font(font, PrintUtils.GetFontSize(15, AppDb.config.kitchen_font_size_ratio), FontStyle.Bold);
                body_font = new Font(font, PrintUtils.GetFontSize(13, AppDb.config.kitchen_font_size_ratio));

                var pdoc = new PrintDocument();
                pdoc.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize("Custom", pdoc_width, pdoc_height);
                pdoc.PrinterSettings.PrinterName = _printer.printer_name;
                pdoc.PrintPage += pdoc_PrintPage;
                pdoc.Print();
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
            }
        }

        private void pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            g = e.Graphics;
            Offset = 10;

            // Header rows, each centred: the duplicate marker when asked for, then the printer's
            // name in upper case (or Printer when it has none), then COMPLETED for a finished
            // line.
            if (_duplicate) { Center(title_duplicate, title_font); }
            Center(string.IsNullOrEmpty(_printer.name) ? "Printer" : _printer.name.ToUpper(), title_font);
            if (_isCompleted) { Center("COMPLETED", title_font); }
            Text(underLine, body_font, 0);
            Text("#" + _invoice.ref_id, body_font, 0);
            // The takeaway call number prints in the bold title font, and only when it is above
            // zero.
            if (_invoice.type == InvoiceType.Takeaway && _invoice.call_num > 0)
            {
                Text("TA : " + _invoice.call_num, title_font, 0);
            }
            Text(underLine, body_font, 0);

            // The alias replaces the item name only when kitchen_display_alias is on and the alias
            // has text.
            var name = AppDb.config.kitchen_display_alias && !string.IsNullOrWhiteSpace(_line.item.alias) ? _line.item.alias : _line.item.name;
            // The quantity is drawn at x 0 without moving Offset, so the name that Text draws at
            // INDENT 40 shares its row. The 0.## format turns 2.50 into 2.5 and 3 into 3.
            g.DrawString($"{_line.quantity:0.##}", title_font, brush, 0, Offset);
            Text(_stringWrapper.Wrap(name, length, AppDb.config.receipt_by_word), title_font, INDENT);

            // Only the first itemized entry of the line supplies modifiers and remark. When there
            // is none, the null falls back to an empty list and both are skipped.
            var itemized = _line.invoice_itemized?.FirstOrDefault();
            foreach (var modifier in itemized?.invoice_itemized_modifier ?? new())
            {
                var modifier_name = AppDb.config.kitchen_display_alias ? modifier.item_modifier?.alias : modifier.item_modifier?.name;
                Text(_stringWrapper.Wrap(modifier_name, length, AppDb.config.receipt_by_word), body_font, INDENT);
            }
            if (!string.IsNullOrWhiteSpace(itemized?.remark))
            {
                Text(_stringWrapper.Wrap(itemized.remark, length, AppDb.config.receipt_by_word), body_font, INDENT);
            }

            Text(underLine, body_font, 0);
            Text(DateTime.Now.ToString("dd/MMM/yyyy HH:mm:ss"), body_font, 0);
        }

        private void Center(string text, Font font)
        {
            // Centres on the 280 width: text measuring 120 wide starts at x 80. Offset then grows
            // by the text height plus 2.
            g.DrawString(text, font, brush, (pdoc_width - g.MeasureString(text, font).Width) / 2, Offset);
            Offset += g.MeasureString(text, font).Height + 2;
        }

        private void Text(string text, Font font, float x)
        {
            g.DrawString(text, font, brush, x, Offset);
            // Advances by the font's line height, measured on a fixed sample string, times one
            // more than ToolKit.LinesCount of the text, plus 2. With a height of 20 and a count of
            // 1 that is 42.
            Offset += g.MeasureString("NGAN", font).Height * (ToolKit.LinesCount(text) + 1) + 2;
        }
    }
}
