/*
 * Prints closed invoices with their totals on a receipt printer, drawing text with GDI+ onto one
 * tall custom page. print sets up the paper and printer and starts the job, and the PrintPage
 * handler draws the title, the time range, a block per invoice and a bold total while moving a
 * running y position down. data must be set before print is called.
 */
using System.Drawing.Printing;
using System.Drawing;
using Sentry;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Printing;

public class InvoiceReportSlip
{
    PrintDocument _printDocument;
    readonly SolidBrush brush = new(Color.Black);
    readonly Font body_font = new(FONT, 10);
    readonly Font body_font_bold = new(FONT, 10, FontStyle.Bold);
    readonly Font title_font = new(FONT, 14, FontStyle.Bold);
    static readonly string FONT = "Courier New";
    /// <summary>
    /// Paper size is in hundredths of an inch: 280 is 2.8 inches wide, and the large height keeps
    /// everything on one page however many invoices there are.
    /// </summary>
    const int pdoc_height = 999999;
    const int pdoc_width = 280;
    const string title = "INVOICE REPORT";
    public MasterDataModel data { get; set; }

    public void print(string printer_name)
    {
        try
        {
            _printDocument = new PrintDocument();
            PaperSize psize = new PaperSize("Custom", pdoc_width, pdoc_height);
            _printDocument.PrinterSettings.DefaultPageSettings.PaperSize = psize;
            _printDocument.PrinterSettings.PrinterName = printer_name;
            // Printing errors, for example an unknown printer name, are sent to Sentry rather than
            // thrown to the caller.
            _printDocument.PrintPage += new PrintPageEventHandler(pdoc_PrintPage);
            _printDocument.Print();
        }
        catch (System.Exception ex)
        {
            SentrySdk.CaptureException(ex);
        }
    }

    private void pdoc_PrintPage(object sender, PrintPageEventArgs e)
    {
        Graphics graphics = e.Graphics;
        int left = 5;
        // min_left is where the time values start, 100 units right of the labels; points is the x
        // position of the amount column.
        int min_left = left + 100;
        int points = 190;
        float py = 20;

        SizeF size = graphics.MeasureString(title, title_font);
        graphics.DrawString(title, title_font, brush, (pdoc_width - size.Width) / 2, py);
        py += size.Height + 10;

        graphics.DrawString("TIME FROM: ", body_font, brush, left, py);
        graphics.DrawString(data.datetime_start, body_font, brush, min_left, py);
        // The height of a sample string in the body font serves as the line height; only the font
        // matters, not the text measured.
        py += graphics.MeasureString("THI", body_font).Height + 10;
        graphics.DrawString("TIME TO  : ", body_font, brush, left, py);
        graphics.DrawString(data.datetime_end, body_font, brush, min_left, py);
        py += graphics.MeasureString("THI", body_font).Height + 10;
        graphics.DrawString("-----------------------------------------------", body_font, brush, 0, py);
        py += graphics.MeasureString("KIM", body_font).Height + 10;

        foreach (var invoice in data.invoice_close)
        {
            graphics.DrawString(invoice.ref_id, body_font, brush, left, py);
            graphics.DrawString(invoice.grand_total.ToString("N"), body_font, brush, points, py);
            py += graphics.MeasureString("THI", body_font).Height + 2;
            graphics.DrawString(invoice.datetime_close.ToString("dd/MM/yyyy HH:mm"), body_font, brush, left, py);
            py += graphics.MeasureString("THI", body_font).Height + 8;
        }

        graphics.DrawString("-----------------------------------------------", body_font, brush, 0, py);
        py += graphics.MeasureString("KIM", body_font).Height + 10;
        graphics.DrawString($"TOTAL x{data.invoice_close.Count}: ", body_font_bold, brush, left, py);
        // The total is summed here rather than read from the data, and N formatting prints 1234.5
        // as 1,234.50 in an English culture.
        graphics.DrawString(data.invoice_close.Sum(x => x.grand_total).ToString("N"), body_font_bold, brush, points, py);
    }
}
