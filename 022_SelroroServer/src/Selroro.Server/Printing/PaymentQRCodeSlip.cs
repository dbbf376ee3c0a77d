/*
 * Prints one fixed-size slip showing a payment method's name, the invoice details, the amount due
 * and a QR code built from a payment text. The constructor captures these values and reads the
 * company name from the application config. Print sets up a PrintDocument with a 280 by 420 custom
 * paper size for the named printer and hooks Pdoc_PrintPage. Pdoc_PrintPage draws each element
 * from top to bottom, adding each drawn line's measured height plus a spacing constant to the
 * shared offset field. Any exception from setup or printing is reported to Sentry and not
 * rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using QRCoder;
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;
using Sentry;

namespace Selroro.Server.Printing
{
    public class PaymentQRCodeSlip
    {
        private Graphics g;

        /// <summary>
        /// Running vertical position below the top of the page; every drawing step adds to it so
        /// the next element starts beneath the last one.
        /// </summary>
        private float offset;

        /// <summary>
        /// PaperSize takes hundredths of an inch, so 280 by 420 is 2.8 by 4.2 inches; PdocWidth is
        /// also the width used to centre items.
        /// </summary>
        private const int PdocHeight = 420;
        private const int PdocLineSpacing = 3;
        private const int ImageSpacing = 20;
        private const int PdocWidth = 280;
        /// <summary>
        /// Never assigned, so both stay 0 and every left-aligned element is placed from the page
        /// origin.
        /// </summary>
        private readonly int _startX;
        private readonly int _startY;

        private const string UnderLine = "----------------------------------------------";

        /// <summary>
        /// Resolved once per process from config; a null or empty receipt_font falls back to
        /// Courier New.
        /// </summary>
        private static readonly string Font = string.IsNullOrEmpty(AppDb.config.receipt_font)
            ? "Courier New"
            : AppDb.config.receipt_font;

        private readonly string _cashier;
        private readonly string _companyName;
        private readonly string _pax;
        private readonly string _paymentQrCodeText;
        private readonly string _invoiceRefId;
        private readonly string _paymentName;
        private readonly decimal _dueAmount;
        private readonly DateTime _invoiceCreatedAt;
        private readonly SolidBrush _brush = new(Color.Black);

        private readonly Font _font8 = new(Font, 8);

        private readonly Font _font10Bold = new(Font, 13, FontStyle.Bold);

        private readonly Font _fontSubTitle = new(Font, 8, FontStyle.Bold);

        private readonly Font _fontTitle = new(Font, 15, FontStyle.Bold);

        private readonly StringWrapper _stringWrapper = new();

        public PaymentQRCodeSlip(string cashier, string paymentQrCodeText,
            DateTime invoiceCreatedAt, string paymentName, decimal dueAmount,
            string invoiceRefId = null,
            string pax = null
        )
        {
            _cashier = cashier;
            // A missing company name becomes empty, which makes the handler skip the footer line.
            _companyName = AppDb.config.company_name ?? "";
            // A missing pax prints as 0 on the reference line.
            _pax = pax ?? "0";
            _paymentQrCodeText = paymentQrCodeText;
            _invoiceRefId = invoiceRefId;
            _invoiceCreatedAt = invoiceCreatedAt;
            _paymentName = paymentName;
            _dueAmount = dueAmount;
	}

        /// <summary>
        /// pdoc.Print raises PrintPage, and the handler draws the whole slip; because it never sets
        /// HasMorePages, printing ends after one page.
        /// </summary>
        public void Print(string printerName)
        {
            try
            {
                PrintDocument pdoc = new();
                PaperSize paperSize = new("Custom", PdocWidth, PdocHeight);
                pdoc.PrinterSettings.DefaultPageSettings.PaperSize = paperSize;
                pdoc.PrinterSettings.PrinterName = printerName;

                pdoc.PrintPage += Pdoc_PrintPage;
                pdoc.Print();
            }
            catch (Exception exception)
            {
                // Failures such as an unknown printer name are captured and swallowed, so the
                // caller gets no signal that printing failed.
                SentrySdk.CaptureException(exception);
            }
        }

        private void Pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            g = e.Graphics;
            // Centred by halving what is left of the 280 width: a title 200 units wide starts at x
            // = 40.
            g.DrawString(_paymentName + " QR-CODE", _fontTitle!, _brush,
                (PdocWidth - g.MeasureString(_paymentName + " QR-CODE", _fontTitle!).Width) / 2,
                _startY);
            offset += g.MeasureString(_paymentName + " QR-CODE", _fontTitle!).Height + PdocLineSpacing;

            g.DrawString(UnderLine, _fontSubTitle!, _brush, _startX, _startY + offset);
            // Line height comes from a short sample string in the same font, because only the
            // height matters for advancing.
            offset += g.MeasureString("KIM", _fontSubTitle!).Height + PdocLineSpacing;

            // The reference and pax line is printed only when a reference id is given, so without
            // it everything below moves up one line.
            if (!string.IsNullOrEmpty(_invoiceRefId))
            {
                g.DrawString("#" + _invoiceRefId + "  Pax:" + _pax, _font8!, _brush, _startX, _startY + offset);
                offset += g.MeasureString(_invoiceRefId, _font8!).Height + PdocLineSpacing;
            }

            g.DrawString($"Date:{_invoiceCreatedAt:yyyy-MM-dd HH:mm:ss}", _font8!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("2022", _font8!).Height + PdocLineSpacing;

            g.DrawString(UnderLine, _fontSubTitle!, _brush, _startX, _startY + offset);
            // ImageSpacing leaves a 20-unit gap before the amount, not the 3-unit line spacing.
            offset += g.MeasureString("KIM", _fontSubTitle!).Height + ImageSpacing;

            var text = $"{AppDb.config.currency_symbol}{_dueAmount}";
            var textWidth = g.MeasureString(text, _font10Bold!).Width;
            var x = (PdocWidth - textWidth) / 2;

            g.DrawString(text, _font10Bold!, _brush, x, _startX + offset);
            offset += g.MeasureString("MUCH", _font10Bold!).Height + 2;

                        // Error correction level H keeps the code readable with some damage.
                        // GetGraphic(18) renders 18 pixels per module, and the result is rescaled
                        // to 180 by 180, so the printed size stays fixed however many modules the
                        // text needs.
                        var qrCodeData = new QRCodeGenerator().CreateQrCode(_paymentQrCodeText, QRCodeGenerator.ECCLevel.H);
            var qrCodeTexture = new QRCode(qrCodeData);
            var qrCodeAsBitmap = qrCodeTexture.GetGraphic(18);
            var image = new Bitmap(qrCodeAsBitmap, 180, 180);
            // Centred horizontally: (280 - 180) / 2 = 50.
            g.DrawImage(image, (PdocWidth - image.Width) / 2f, _startY + offset, image.Width, image.Height);
            offset += image.Height + ImageSpacing;

            

            g.DrawString("Scan the OR code to pay.", _font8!, _brush, _startX, _startY + offset);
            offset += g.MeasureString("2022", _font8!).Height + PdocLineSpacing;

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
