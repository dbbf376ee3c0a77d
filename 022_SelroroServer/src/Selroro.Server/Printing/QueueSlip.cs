/*
 * Prints a queue ticket on a named printer, with each row centred. The rows are the company name,
 * the queue number in a large font, the pax, how many are waiting ahead and when the entry was
 * made. config and queue must be set before print, which builds three fonts at fixed sizes and
 * runs PrintDocument.Print. Errors go to Sentry and are not rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using Selroro.Server.Domain.Models;
using Sentry;

namespace Selroro.Server.Printing
{
    /// <summary>The ticket a waiting customer takes: queue number, pax and how many are waiting ahead.</summary>
    public class QueueSlip
    {
        /// <summary>
        /// PaperSize units are hundredths of an inch, and the handler prints a single page.
        /// </summary>
        private const int pdoc_height = 999999;
        private const int pdoc_width = 280;

        private readonly SolidBrush brush = new SolidBrush(Color.Black);
        private Font title_font;
        private Font number_font;
        private Font body_font;

        public ConfigModel config { get; set; }
        public QueueModel queue { get; set; }

        public void print(string printer_name)
        {
            try
            {
                // The font sizes here are fixed and are not scaled by any ratio setting.
                var font = string.IsNullOrEmpty(config.receipt_font) ? "Courier New" : config.receipt_font;
                title_font = new Font(font, 14, FontStyle.Bold);
                number_font = new Font(font, 40, FontStyle.Bold);
                body_font = new Font(font, 10);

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
            var g = e.Graphics;
            float offset = 20;
            // Rows are drawn in this order, starting from offset 20. A null company name prints as
            // an empty row that still takes up its height.
            foreach (var (text, font) in new[]
                     {
                         (config.company_name ?? string.Empty, title_font),
                         ("QUEUE NO.", body_font),
                         (queue.queue_no.ToString(), number_font),
                         ($"PAX: {queue.pax}", title_font),
                         ($"WAITING AHEAD: {queue.waiting_ahead}", body_font),
                         (queue.datetime_create.ToString("dd/MMM/yyyy HH:mm:ss"), body_font)
                     })
            {
                // Each row is centred on width 280, and the next one starts its height plus 5
                // lower. For example, text 80 wide starts at x 100.
                g.DrawString(text, font, brush, (pdoc_width - g.MeasureString(text, font).Width) / 2, offset);
                offset += g.MeasureString(text, font).Height + 5;
            }
        }
    }
}
