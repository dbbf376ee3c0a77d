/*
 * Prints a fixed-size ordering slip for a table. It shows the table name as a large centred title,
 * the invoice reference and date, an optional wrapped message from config, a QR code image
 * supplied by the caller, instructions with a short URL, and a footer with the print time, the
 * cashier and the company name. Print sets up a PrintDocument with a 280 by 420 custom paper size
 * for the given printer. Pdoc_PrintPage then draws from top to bottom, advancing the shared offset
 * field by each line's measured height plus spacing. Errors during printing are sent to Sentry and
 * not rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;
using Sentry;

namespace Selroro.Server.Printing
{
    public class QrCodeSlip
    {
        private Graphics g;

        /// <summary>
        /// Running vertical position of the next element; each drawing step adds the height it
        /// used.
        /// </summary>
        private float offset;

        /// <summary>
        /// Paper size in hundredths of an inch (2.8 by 4.2 inches); the width is also the span used
        /// to centre items.
        /// </summary>
        private const int PdocHeight = 420;
        private const int PdocLineSpacing = 3;
        private const int ImageSpacing = 20;
        private const int PdocWidth = 280;
        /// <summary>
        /// Never assigned, so both stay 0.
        /// </summary>
        private readonly int _startX;
        private readonly int _startY;

        private const string UnderLine = "----------------------------------------------";

        /// <summary>
        /// Read once per process; a null or empty receipt_font falls back to Courier New.
        /// </summary>
        private static readonly string Font = string.IsNullOrEmpty(AppDb.config.receipt_font)
            ? "Courier New"
            : AppDb.config.receipt_font;

        private readonly string _cashier;
        private readonly string _companyName;
        private readonly string _pax;
        /// <summary>
        /// Drawn at its own size, so the image's width sets its centring and its height sets how
        /// far the later lines move down.
        /// </summary>
        private readonly Image _qrCode;
        private readonly string _invoiceRefId;
        private readonly string _tableName;
        private readonly string _shortUrl;
        private readonly DateTime _invoiceCreatedAt;
        private readonly SolidBrush _brush = new(Color.Black);

        private readonly Font _font8 = new(Font, 8);

        private readonly Font _font10Bold = new(Font, 10, FontStyle.Bold);

        private readonly Font _fontSubTitle = new(Font, 8, FontStyle.Bold);

        /// <summary>
        /// The large 22-point font is used only for the table name.
        /// </summary>
        private readonly Font _fontTitle = new(Font, 22, FontStyle.Bold);

        private readonly StringWrapper _stringWrapper = new();

        public QrCodeSlip(string tableName, string cashier, Image qrCode, string shortUrl,
            DateTime invoiceCreatedAt,
            string invoiceRefId = null,
            string pax = null
        )
        {
            _cashier = cashier;
            // A null company name becomes empty, so the footer line is skipped.
            _companyName = AppDb.config.company_name ?? "";
            // A missing pax prints as 0.
            _pax = pax ?? "0";
            _qrCode = qrCode;
            _invoiceRefId = invoiceRefId;
            _tableName = tableName;
            _shortUrl = shortUrl;
            _invoiceCreatedAt = invoiceCreatedAt;
        }

        public void Print(string printerName)
        {
            try
            {
                PrintDocument pdoc = new();
                PaperSize paperSize = new("Custom", PdocWidth, PdocHeight);
                pdoc.PrinterSettings.DefaultPageSettings.PaperSize = paperSize;
                pdoc.PrinterSettings.PrinterName = printerName;

                pdoc.PrintPage += Pdoc_PrintPage;
                // Draws one page only, because the handler never sets HasMorePages.
                pdoc.Print();
            }
            catch (Exception exception)
            {
                // Failures such as a bad printer name are captured and swallowed, so the caller
                // gets no error.
                SentrySdk.CaptureException(exception);
            }
        }

        private void Pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            g = e.Graphics;
            // Centred by halving the space left over: a name 120 units wide starts at (280 - 120)
            // / 2 = 80.
            g.DrawString(_tableName, _fontTitle!, _brush,
                (PdocWidth - g.MeasureString(_tableName, _fontTitle!).Width) / 2,
                _startY);
            offset += g.MeasureString(_tableName, _fontTitle!).Height + PdocLineSpacing;

            g.DrawString(UnderLine, _fontSubTitle!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("KIM", _fontSubTitle!).Height + PdocLineSpacing;

            // Without a reference id this line is left out and the layout below moves up.
            if (!string.IsNullOrEmpty(_invoiceRefId))
            {
                g.DrawString("#" + _invoiceRefId + "  Pax:" + _pax, _font8!, _brush, _startX, _startY + offset);
                offset += g.MeasureString(_invoiceRefId, _font8!).Height + PdocLineSpacing;
            }

            g.DrawString($"Date:{_invoiceCreatedAt:yyyy-MM-dd HH:mm:ss}", _font8!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("2022", _font8!).Height + PdocLineSpacing;

            g.DrawString(UnderLine, _fontSubTitle!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("KIM", _fontSubTitle!).Height + ImageSpacing;

            // When the config message is empty the whole block is skipped, and the QR code follows
            // the underline's 20-unit gap directly.
            if (!string.IsNullOrEmpty(AppDb.config.qrcode_slip_msg))
            {
                // Wrapped with 30 as the width argument and split on newline characters, so each
                // piece is measured and centred on its own line.
                var wrappedText = _stringWrapper.Wrap(AppDb.config.qrcode_slip_msg, 30, true);
                var messages = wrappedText.Split('\n');

                foreach (var message in messages)
                {
                    var messageWidth = g.MeasureString(message, _font10Bold!).Width;
                    var x = (PdocWidth - messageWidth) / 2;

                    g.DrawString(message, _font10Bold!, _brush, x, _startX + offset);
                    // Every piece advances by the same 10-point bold line height plus 2, whatever
                    // its text.
                    offset += g.MeasureString("MUCH", _font10Bold!).Height + 2;
                }
            }

            // Centred with the image's own width: a 200-wide image starts at x = 40.
            g.DrawImage(_qrCode, (PdocWidth - _qrCode.Width) / 2f, _startY + offset, _qrCode.Width, _qrCode.Height);
            offset += _qrCode.Height + ImageSpacing;

            g.DrawString("Scan the OR code to order now,", _font8!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("2022", _font8!).Height + PdocLineSpacing;
            // The short URL sits on one line between two plain fragments, and x positions are
            // running sums of measured widths. If "or type " measures 50 and the URL measures 90,
            // the URL starts at 50 and the next fragment at 140; offset moves down only after the
            // third fragment.
            g.DrawString("or type ", _font8!, _brush, _startX, _startY + offset);

            g.DrawString(_shortUrl, _font10Bold!, _brush, g.MeasureString("or type ", _font8!).Width, _startY + offset);

            g.DrawString("in your chrome or ", _font8!, _brush,
                g.MeasureString("or type ", _font8!).Width + g.MeasureString(_shortUrl, _font10Bold!).Width,
                _startY + offset);
            offset += g.MeasureString("2022", _font8!).Height + PdocLineSpacing;
            g.DrawString("safari to order now.", _font8!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("2022", _font8!).Height + PdocLineSpacing;

            g.DrawString(UnderLine, _fontSubTitle!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("KIM", _fontSubTitle!).Height + PdocLineSpacing;

            // Stamps the time of printing, not the invoice time, followed by the cashier.
            g.DrawString($"Printed at {DateTime.Now:yyyy-MM-dd HH:mm} {_cashier}", _font8!, _brush, _startX,
                _startY + offset);
            offset += g.MeasureString("2022", _font8!).Height + PdocLineSpacing;

            if (!string.IsNullOrEmpty(_companyName))
            {
                g.DrawString(_companyName, _font8!, _brush, _startX, _startY + offset);
            }
        }
    }
}
