/*
 * Prints the order list of a whole invoice on a named printer. It draws a header, then one block
 * per live line with quantity, name, modifiers and remark, then the invoice note and the print
 * time. The caller sets invoice, config and duplicate before calling print. print builds fonts
 * from that config rather than AppDb.config, sets a custom paper size and runs
 * PrintDocument.Print, whose PrintPage handler draws everything. The handler and its helpers
 * Center and Text share the Graphics and the running Offset. Exceptions in print go to Sentry and
 * are not rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Utils;
using Sentry;
using i18n = Selroro.Server.Service.Implementation.i18n;

namespace Selroro.Server.Printing
{
    /// <summary>The order list: every line of an order (quantity, name, modifiers, remark) for the counter.</summary>
    public class OrderListSlip
    {
        /// <summary>
        /// PaperSize units are hundredths of an inch. The handler never sets HasMorePages, so a
        /// single page is printed.
        /// </summary>
        private const int pdoc_height = 999999;
        private const int pdoc_width = 280;
        /// <summary>
        /// Wrap width passed for names, modifiers, remarks and the note.
        /// </summary>
        private const int length = 20;
        private const float INDENT = 40.0f;
        private const string underLine = "----------------------------------------------";
        private const string title_duplicate = "DUPLICATE COPY";

        private readonly StringWrapper _stringWrapper;
        private readonly SolidBrush brush = new SolidBrush(Color.Black);
        private Font title_font;
        private Font body_font;
        private Graphics g;
        private float Offset;

        public OrderListSlip(StringWrapper stringWrapper)
        {
            _stringWrapper = stringWrapper;
        }

        /// <summary>
        /// All three must be set before print, because the handler reads invoice and config
        /// throughout.
        /// </summary>
        public Invoice invoice { get; set; }
        public ConfigModel config { get; set; }
        public bool duplicate { get; set; }

        public void print(string printer_name)
        {
            try
            {
                // Uses receipt_font, falling back to Courier New when it is empty. The sizes 15
                // and 12 are scaled by order_slip_font_size_ratio.
                var font = string.IsNullOrEmpty(config.receipt_font) ? "Courier New" : config.receipt_font;
                title_font = new Font(font, PrintUtils.GetFontSize(15, config.order_slip_font_size_ratio), FontStyle.Bold);
                body_font = new Font(font, PrintUtils.GetFontSize(12, config.order_slip_font_size_ratio));

                var pdoc = new PrintDocument();
                pdoc.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize("Custom", pdoc_width, pdoc_height);
                pdoc.PrinterSettings.PrinterName = printer_name;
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

            if (duplicate) { Center(title_duplicate, title_font); }
            Center("ORDER LIST", title_font);
            Text(underLine, body_font, 0);
            Text("#" + invoice.ref_id, body_font, 0);

            // The call number prints only for takeaway invoices whose number is above zero.
            if (invoice.type == InvoiceType.Takeaway && invoice.call_num > 0)
            {
                Text("TA : " + invoice.call_num, title_font, 0);
            }
            // The order type label is looked up by key in the translation service. It prints only
            // for dine-in and takeaway, and other types get no label.
            if (invoice.type == InvoiceType.DineIn || invoice.type == InvoiceType.Takeaway)
            {
                Text(i18n.TranslationService.Translate(invoice.type == InvoiceType.DineIn ? "dine_in" : "take_away"), body_font, 0);
            }
            Text(underLine, body_font, 0);

            // Lines whose state is Deleted or Cancelled are left off the list.
            foreach (var line in invoice.invoice_line.Where(x => x.state != ObjectState.Deleted && x.state != ObjectState.Cancelled))
            {
                // The alias is used only when order_display_alias is on and the alias has text.
                // The quantity is drawn at x 0 without moving Offset, so the name drawn at INDENT
                // shares its row.
                var name = config.order_display_alias && !string.IsNullOrWhiteSpace(line.item.alias) ? line.item.alias : line.item.name;
                g.DrawString($"{line.quantity:0.##}", title_font, brush, 0, Offset);
                Text(_stringWrapper.Wrap(name, length, config.receipt_by_word), title_font, INDENT);

                // Only the first itemized entry supplies modifiers and remark. Modifiers print
                // their name whatever the alias setting says.
                var itemized = line.invoice_itemized?.FirstOrDefault();
                foreach (var modifier in itemized?.invoice_itemized_modifier ?? new())
                {
                    Text(_stringWrapper.Wrap(modifier.item_modifier?.name, length, config.receipt_by_word), body_font, INDENT);
                }
                if (!string.IsNullOrWhiteSpace(itemized?.remark))
                {
                    Text(_stringWrapper.Wrap(itemized.remark, length, config.receipt_by_word), body_font, INDENT);
                }
                // With order_seperation_line on, a rule follows every line block; otherwise a
                // single rule closes the list after the loop.
                if (config.order_seperation_line) { Text(underLine, body_font, 0); }
            }

            if (!config.order_seperation_line) { Text(underLine, body_font, 0); }
            if (!string.IsNullOrWhiteSpace(invoice.remark))
            {
                // The note is trimmed, given its prefix and wrapped, then drawn from x 0 rather
                // than at INDENT.
                Text(_stringWrapper.Wrap("NOTE: " + invoice.remark.Trim(), length, config.receipt_by_word), body_font, 0);
            }
            // This is the time of printing, not the time of the order.
            Text(DateTime.Now.ToString("dd/MMM/yyyy HH:mm:ss"), body_font, 0);
        }

        private void Center(string text, Font font)
        {
            // Centred on the 280 width: text 100 wide starts at x 90.
            g.DrawString(text, font, brush, (pdoc_width - g.MeasureString(text, font).Width) / 2, Offset);
            Offset += g.MeasureString(text, font).Height + 2;
        }

        private void Text(string text, Font font, float x)
        {
            g.DrawString(text, font, brush, x, Offset);
            // Row step is the font's line height, measured on a fixed sample string, times one
            // more than ToolKit.LinesCount of the text, plus 2.
            Offset += g.MeasureString("NGAN", font).Height * (ToolKit.LinesCount(text) + 1) + 2;
        }
    }
}
