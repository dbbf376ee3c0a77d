/*
 * Prints a short slip for one till action on a narrow roll printer. The caller sets data and cfg,
 * then calls print. The PrintPage handler draws the action name large and centred, then the amount
 * with its currency symbol, the reason and the user, and finally the current time centred at the
 * bottom. Print errors are sent to Sentry and not rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Extensions;
using Selroro.Server.Utils;
using Selroro.Server.Infrastructure;

namespace Selroro.Server.Printing
{
    public class TillSlip
    {
        static readonly string FONT = string.IsNullOrEmpty(AppDb.config.receipt_font) ? "Courier New" : AppDb.config.receipt_font;
        readonly SolidBrush brush = new(Color.Black);

        readonly Font body_font_small = new(FONT, 8);
        readonly Font body_font = new(FONT, 10);
        readonly Font body_font_bold = new(FONT, 10, FontStyle.Bold);
        readonly Font title_font = new(FONT, 16, FontStyle.Bold);
        readonly Font subtitle_font = new(FONT, 13, FontStyle.Bold);
        readonly Font font_30 = new(FONT, 30, FontStyle.Bold);

        const int pdoc_height = 999999;
        const int pdoc_width = 280;

        /// <summary>
        /// data and cfg must both be set before print, because the handler reads data.user and cfg
        /// without checks.
        /// </summary>
        public Selroro.Server.Domain.Models.TillModel data { get; set; }
        public Selroro.Server.Domain.Models.ConfigModel cfg { get; set; }

        public TillSlip()
        {
           
        }

        public void print(string printer_name)
        {
            try
            {
                var printDocument = new PrintDocument();

                var size = new PaperSize("Custom", pdoc_width, pdoc_height);

                printDocument.PrinterSettings.DefaultPageSettings.PaperSize = size;
                printDocument.PrinterSettings.PrinterName = printer_name;
                printDocument.PrintPage += new PrintPageEventHandler(pdoc_PrintPage);
                printDocument.Print();
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);
            }

        }

        void pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            var g = e.Graphics;

            var x = 0;
            // y starts at -20 so that y + y2 puts the first line at the top edge (0); the later
            // jumps in y add extra gaps without touching y2.
            var y = -20;
            var y2 = 20f;
            int offset = 5;

            g.DrawString(data.action_name, font_30, brush, ((pdoc_width - g.MeasureString(data.action_name, font_30).Width) / 2), y + y2);
            y2 += g.MeasureString(data.action_name, font_30).Height + 2;

            y += 30;
            g.DrawString($"AMOUNT: {cfg.currency_symbol}{data.amount}", title_font, brush, x + offset, y + y2);
            // The advance measures action_name in title_font rather than the amount text, so each
            // of these rows is one title-font line of action_name tall, plus 10.
            y2 += g.MeasureString(data.action_name, title_font).Height + 10;

            g.DrawString($"REASON: {data.note}", title_font, brush, x + offset, y + y2);
            y2 += g.MeasureString(data.action_name, title_font).Height + 10;

            g.DrawString($"BY    : {data.user.name}", title_font, brush, x + offset, y + y2);

            // The timestamp comes from DateTime.Now at print time, not from the till entry, and
            // sits 60 units below the BY row.
            y += 60;
            g.DrawString($"{DateTime.Now:dd/MM/yy HH:mm:ss}", title_font, brush, ((pdoc_width - g.MeasureString($"{DateTime.Now:dd/MM/yy HH:mm:ss}", title_font).Width) / 2), y + y2);


        }


    }

}
