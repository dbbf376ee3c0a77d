/*
 * Prints a till report for one shift on a narrow roll printer using System.Drawing. A caller sets
 * data and then calls print. print builds a PrintDocument, and its PrintPage handler draws
 * everything on a single very tall page. The handler stacks lines from the top down, growing y2
 * after each one: a centred title, the company name, the wrapped address and tax number, the
 * shift's open and close times and its user, then a four-column table with one row per till entry.
 * Exceptions thrown while printing are sent to Sentry and not rethrown.
 */
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;
using System;
using System.Drawing;
using System.Drawing.Printing;
using Selroro.Server.Extensions;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Enum;

namespace Selroro.Server.Printing
{
    public class TillReportSlip
    {
        /// <summary>
        /// Read once, when the class is first used; an empty or null receipt_font setting falls
        /// back to Courier New, and a config change made afterwards does not affect this value.
        /// </summary>
        static readonly string FONT = string.IsNullOrEmpty(AppDb.config.receipt_font) ? "Courier New" : AppDb.config.receipt_font;

        readonly SolidBrush brush = new(Color.Black);
        readonly Font body_font = new(FONT, 10);
        readonly Font body_font_bold = new(FONT, 8, FontStyle.Bold);
        readonly Font title_font = new(FONT, 15, FontStyle.Bold);
        readonly Font subtitle_font = new(FONT, 13, FontStyle.Bold);
        readonly Font font_20 = new(FONT, 20, FontStyle.Bold);
       
        readonly StringWrapper _stringWrapper;
        /// <summary>
        /// PaperSize takes hundredths of an inch, so the page is 2.8 inches wide; the very large
        /// height keeps the whole report on one page, since the handler never sets HasMorePages.
        /// </summary>
        const int pdoc_height = 999999;
        const int pdoc_width = 280;
        /// <summary>
        /// Must be set before print, because the handler reads data.operation and data.till without
        /// null checks.
        /// </summary>
        public MasterDataModel data { get; set; }

        string title = "TILL DETAILED REPORT";


        public TillReportSlip(StringWrapper stringWrapper)
        {
            _stringWrapper = stringWrapper;
        }

        /// <summary>
        /// Sends the report to the named printer. Any exception thrown by Print, such as one for an
        /// unknown printer name, is caught and passed to Sentry, so the caller cannot tell success
        /// from failure.
        /// </summary>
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
            var seperator = "-----------------------------------------------";
            var g = e.Graphics;

            var x = 0;
            var y = 0;
            var y2 = 20f;
            int offset = 5;
            // Table column starts: act_x = 5, note_x = 70, amt_x = 155 and user_x = 220, all
            // measured across the 280-wide page.
            int act_x = offset;
            int note_x = 65 + offset;
            int amt_x = 85 + note_x;
            int user_x = 65 + amt_x;

            //title
            g.DrawString(title, title_font, brush, ((pdoc_width - g.MeasureString(title, title_font).Width) / 2), y + y2);
            // Each block moves y2 down by its measured height plus a gap, so the next line starts
            // below it whatever receipt font is configured.
            y2 += g.MeasureString(title, title_font).Height + 10;

            var y_offset = 15;
            var x_offst2 = 80 + offset;


            g.DrawString(AppDb.config.company_name, title_font, brush, ((pdoc_width - g.MeasureString(AppDb.config.company_name, title_font).Width) / 2), y + y2);
            y2 += g.MeasureString(AppDb.config.company_name, title_font).Height + 10;

            // Wraps the address with a width argument of 30; the split on '\n' below then draws
            // each wrapped line centred on its own row.
            var address = _stringWrapper.Wrap(AppDb.config.company_address, 30);

            y2 += 30;
            

            foreach (var line in address.Split('\n'))
            {
                g.DrawString(line, body_font_bold, brush, ((pdoc_width - g.MeasureString(line, body_font_bold).Width) / 2), y + y2);
                y2 += g.MeasureString(line, body_font_bold).Height + 2;
            }

            // The tax registration line is drawn only when one is configured; otherwise no space
            // is kept for it.
            if (!string.IsNullOrEmpty(AppDb.config.company_tax_reg_no))
            {
                g.DrawString(AppDb.config.company_tax_reg_no, body_font_bold, brush, ((pdoc_width - g.MeasureString(AppDb.config.company_tax_reg_no, body_font_bold).Width) / 2), y + y2);
                y2 += g.MeasureString(AppDb.config.company_tax_reg_no, body_font_bold).Height + 2;
            }



            y2 += 50;
            g.DrawString("SHIFT START: ", body_font_bold, brush, x + offset, y + y2);
                g.DrawString(data.operation.open_datetime.ToString("dd/MMM/yyyy HH:mm:ss"), body_font_bold, brush, x + x_offst2, y + y2);
            // The row height is measured from a fixed sample string, so every label row gets the
            // same spacing.
            y2 += g.MeasureString("THI", body_font_bold).Height + 10;

            g.DrawString("SHIFT END  : ", body_font_bold, brush, x + offset, y + y2);
            g.DrawString(data.operation.close_datetime.ToString("dd/MMM/yyyy HH:mm:ss"), body_font_bold, brush, x + x_offst2, y + y2);
            y2 += g.MeasureString("THI", body_font_bold).Height + 10;
            
            g.DrawString("ON DUTY    : ", body_font_bold, brush, x + offset, y + y2);

            // The name and the row advance happen only when a user is attached; without one, the
            // next separator is drawn at the same y2 as the ON DUTY label.
            if (data.operation.user != null)
            {
                g.DrawString(data.operation.user.name, body_font_bold, brush, x + x_offst2, y + y2);
                y2 += g.MeasureString("THI", body_font_bold).Height + 10;
            }

            g.DrawString(seperator, body_font_bold, brush, x, y + y2);
            y2 += y_offset;

            var till_txt = "TILL DETAIL BY SHIFT";
            g.DrawString(till_txt, subtitle_font, brush, ((pdoc_width - g.MeasureString(till_txt, subtitle_font).Width) / 2), y + y2);
            y2 += y_offset;

            g.DrawString(seperator, body_font_bold, brush, x, y + y2);
            y2 += y_offset;


            g.DrawString("TIME", body_font, brush, x + act_x, y + y2);
            g.DrawString("NOTE", body_font, brush, x + note_x, y + y2);
            g.DrawString("AMT", body_font, brush, x + amt_x, y + y2);
            g.DrawString("USER", body_font, brush, x + user_x, y + y2);

            y2 += g.MeasureString("THI", body_font_bold).Height + 10;


            // One table row per till entry, in the order data.till returns them.
            foreach (var item in data.till)
            {

                g.DrawString(item.datetime.ToString("HH:mm"), body_font, brush, x + act_x, y + y2);

                // These two actions replace the entry's note with a fixed label; the assignment
                // changes the item itself, so data.till keeps the new note after printing.
                if (item.action == Selroro.Server.Domain.Enum.Action.TillAction.InitialPreFloat)
                {
                    item.note = "init deposit";
                }


                if (item.action == Selroro.Server.Domain.Enum.Action.TillAction.CashTransfer)
                {
                    item.note = "Cash Trans.";
                }


                var item_note = item.note;
                // The note column is 85 units wide (70 to 155), so notes are wrapped with a width
                // argument of 8 and may span several lines; time, amount and user are drawn on the
                // first line only.
                item_note = _stringWrapper.Wrap(item_note, 8);

                g.DrawString(item_note, body_font, brush, x + note_x, y + y2);
                g.DrawString(item.amount.ToString("N"), body_font, brush, x + amt_x, y + y2);
                g.DrawString(item.user.name, body_font, brush, x + user_x, y + y2);

                // Moves y2 down LinesCount(item_note) + 1 times, each by the body font height plus
                // 2; for example, a count of 1 moves the next row down two lines.
                for (int i = 0; i <= ToolKit.LinesCount(item_note); i++)
                {
                    y2 += g.MeasureString("I", body_font).Height + 2;
                }
                
            }

        }


    }

}
