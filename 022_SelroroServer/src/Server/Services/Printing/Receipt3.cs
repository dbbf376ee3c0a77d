/*
 * Renders one customer receipt for an invoice onto a narrow printer page using System.Drawing
 * printing. Callers construct the class with its services, call Init with the invoice,
 * configuration and license id, and then call Print with a printer name. Print hooks
 * pdoc_PrintPage to a PrintDocument whose single tall custom page receives every row in a fixed
 * order: header, order details, line items, totals, tender, payment source, membership, signature
 * and footer. All drawing shares the Graphics field g and the running vertical cursor _offset.
 * Each row draws at _startY + _offset and then advances _offset, and the helpers ProcessLine,
 * PrintLine and PrintDiscountList continue from that same cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Identity;
using Selroro.Identity;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Global;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Layout;
using Sentry;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Service.Implementation.User;
using Selroro.Server.Utils;
using Selroro.Interfaces;

namespace Selroro.Server.Printing {
    /// <summary>
    /// Holds per-receipt state in fields: Init fills the invoice, config, fonts and flags, and
    /// pdoc_PrintPage fills g and the layout fields. The private drawing helpers read g and
    /// _offset, so they only work while a PrintPage callback is running.
    /// </summary>
    public class Receipt3 {
        /// <summary>
        /// Used only during printing, to read table names for the dine-in TABLE row and the
        /// TAKE-AWAY row.
        /// </summary>
        private readonly TableService _tableService;
        /// <summary>
        /// Checked with Exist before Read, so the EMPLOYEE row only looks up a user that is known
        /// to exist.
        /// </summary>
        private readonly UserService _userService;
        /// <summary>
        /// Returns newline-separated text. Callers either split the result on '\n' to centre each
        /// line, or draw it whole and advance the cursor by LinesCount() + 1 rows.
        /// </summary>
        private readonly StringWrapper _wrapper;
        /// <summary>
        /// Supplies Categorize, which ProcessLine uses to turn one invoice line into the rows that
        /// PrintLine draws.
        /// </summary>
        private readonly InvoiceLineService _invoiceLineService;
        /// <summary>
        /// Supplies the member's remaining purchased items for the PURCHASES list at the end of the
        /// membership block.
        /// </summary>
        private readonly CustomerPurchaseHistoryService _purchaseHistory;
        /// <summary>
        /// PaperSize values are in hundredths of an inch, so the page is 2.8 inches wide and
        /// practically endless. HasMorePages is never set, so PrintPage runs once and the whole
        /// receipt must fit on that one page.
        /// </summary>
        private const int PDOC_HEIGHT = 999999;
        /// <summary>
        /// The same width appears as the literal 280 throughout the drawing code: centred rows use
        /// (280 - width) / 2, and label/value rectangles span from x = 5 to x = 280.
        /// </summary>
        private const int PDOC_WIDTH = 280;
        /// <summary>
        /// Assigned from PrintPageEventArgs at the start of each PrintPage callback. It is not
        /// valid outside that callback.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Always 0, so every left-aligned row starts at the margin offsets alone.
        /// </summary>
        private int _startX;
        /// <summary>
        /// Set to -80 when a logo is printed and to 0 otherwise. Text rows draw at _startY +
        /// _offset, so the logo branch shifts all later text 80 units up relative to the cursor.
        /// </summary>
        private int _startY;
        /// <summary>
        /// Running vertical cursor in page units. Every row adds its measured height, usually plus
        /// 2, so the next row lands below it; skipping an advance makes the next row overlap.
        /// </summary>
        private float _offset;
        /// <summary>
        /// Left margin of 5, used for the quantity column and as the left edge of the label/value
        /// rectangles.
        /// </summary>
        private float _indent;
        /// <summary>
        /// Column x positions are computed in pdoc_PrintPage from _indent: 45 for item text and 210
        /// for amounts. The middle value, 175, only serves to derive the amount column.
        /// </summary>
        private float _columnGap1;
        private float _columnGap2;
        private float _columnGap3;
        private SolidBrush _brush;
        /// <summary>
        /// Font family shared by every font Init creates and by the invoice-number font built
        /// during printing.
        /// </summary>
        private string _font;
        /// <summary>
        /// Copied from config.receipt_by_word and passed as the last Wrap argument for item names,
        /// addresses, combo components and purchases.
        /// </summary>
        private bool _byWord;
        /// <summary>
        /// Init creates these fonts once per receipt from base sizes 8, 11, 10, 14, 13, 20 and 30,
        /// each scaled by PrintUtils.GetFontSize with the configured ratio.
        /// </summary>
        private Font _bodyFontSmall;
        private Font _bodyFont11;
        private Font _bodyFont11Bold;
        private Font _bodyFont;
        private Font _bodyFontBold;
        private Font _titleFont;
        private Font _subtitleFont;
        private Font _font20;
        private Font _font30;
        /// <summary>
        /// Set by Init and read throughout pdoc_PrintPage. Printing before Init leaves both null,
        /// so the page handler would fail on first use.
        /// </summary>
        private Invoice Invoice;
        private ConfigModel Config;
        /// <summary>
        /// True when the licenseId passed to Init equals the id read from Licensing. Table,
        /// take-away and employee rows require it.
        /// </summary>
        private bool _isLocal;

        /// <summary>
        /// Only stores the services; no invoice or font exists until Init runs.
        /// </summary>
        public Receipt3(TableService tableService, UserService userService, StringWrapper wrapper,
            InvoiceLineService invoiceLineService, CustomerPurchaseHistoryService purchaseHistory ) {
            _userService = userService;
            _wrapper = wrapper;
            _invoiceLineService = invoiceLineService;
            _purchaseHistory = purchaseHistory;
            _tableService = tableService;
        }

        /// <summary>
        /// Must be called before Print. It attaches the invoice and config, decides _isLocal, and
        /// builds the brush and all fixed fonts. Calling it again replaces all of these for the
        /// next receipt on the same instance.
        /// </summary>
        public void Init(Invoice invoice, ConfigModel config, int licenseId) {
            Invoice = invoice;
            Config = config;
            // Licensing.Read(false) is consulted on every Init, so the local/remote decision
            // follows the current license record.
            _isLocal = licenseId == Licensing.Read(false).id;

            Invoice = invoice;
            _brush = new SolidBrush(Color.Black);
            // A null or empty receipt_font falls back to Courier New, a monospaced family, and
            // every font below uses the chosen family.
            _font = string.IsNullOrEmpty(config.receipt_font) ? "Courier New" : config.receipt_font;
            // Each size passes a base size and receipt_font_size_ratio to PrintUtils.GetFontSize.
            // The result is cast to float because the Font constructor takes a float size.
            _bodyFontSmall = new Font(_font,
                (float) PrintUtils.GetFontSize(8, config.receipt_font_size_ratio));
            _bodyFont11 = new Font(_font,
                (float) PrintUtils.GetFontSize(11, config.receipt_font_size_ratio));
            _bodyFont11Bold = new Font(_font,
                (float) PrintUtils.GetFontSize(11, config.receipt_font_size_ratio), FontStyle.Bold);
            _bodyFont = new Font(_font, (float) PrintUtils.GetFontSize(10, config.receipt_font_size_ratio));
            _bodyFontBold = new Font(_font,
                (float) PrintUtils.GetFontSize(10, config.receipt_font_size_ratio), FontStyle.Bold);
            _titleFont = new Font(_font, (float) PrintUtils.GetFontSize(14, config.receipt_font_size_ratio),
                FontStyle.Bold);
            _subtitleFont = new Font(_font, (float) PrintUtils.GetFontSize(13, config.receipt_font_size_ratio),
                FontStyle.Bold);
            _font20 = new Font(_font, (float) PrintUtils.GetFontSize(20, config.receipt_font_size_ratio),
                FontStyle.Bold);
            _font30 = new Font(_font, (float) PrintUtils.GetFontSize(30, config.receipt_font_size_ratio),
                FontStyle.Bold);
           // Read once here, so every Wrap call in the print pass uses the same setting.
           _byWord = config.receipt_by_word;
        }

        /// <summary>
        /// Builds a PrintDocument for the named printer with the custom paper size and starts the
        /// job. The actual drawing happens in pdoc_PrintPage, which PrintDocument.Print invokes.
        /// </summary>
        public void Print(string printerName) {
            try {
                PrintDocument pdoc = new PrintDocument();
               // A custom size of 280 by 999999 hundredths of an inch is set as the default page,
               // so the PrintPage graphics are laid out on this narrow, tall page.
               var size = new PaperSize("Custom", PDOC_WIDTH, PDOC_HEIGHT);
                pdoc.PrinterSettings.DefaultPageSettings.PaperSize = size;
                pdoc.PrinterSettings.PrinterName = printerName;
                // The handler must be attached before Print; without it the job would contain no
                // drawing.
                pdoc.PrintPage += new PrintPageEventHandler(pdoc_PrintPage);
                pdoc.Print();
            }
            catch (Exception e) {
                // Exceptions caught here are reported to Sentry and not rethrown, so the caller
                // gets no signal that the receipt did not print.
                SentrySdk.CaptureException(e);
            }
        }

        /// <summary>
        /// Draws the whole receipt top to bottom in one pass. It resets the layout fields first, so
        /// a repeated print starts from the same positions. Each section tests its own condition,
        /// and _offset carries the position from one section to the next and into ProcessLine.
        /// </summary>
        private void pdoc_PrintPage(object sender, PrintPageEventArgs e) {
            // Far alignment right-aligns text drawn into a rectangle. Label/value rows therefore
            // draw the label left-aligned and the value flush against the rectangle's right edge
            // at x = 280.
            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Far;
            g = e.Graphics;
            _startX = 0;
            // The -80 shift applies only when a logo is drawn; the no-logo branch resets this to
            // 0.
            _startY = -80;

            _offset = 20;
            _indent = 5;
            // Worked values: _indent is 5, _columnGap1 is 45, _columnGap2 is 175 and _columnGap3
            // is 210.
            _columnGap1 = 40 + _indent;
            _columnGap2 = 130 + _columnGap1;
            _columnGap3 = 35 + _columnGap2;
            // With a logo, the header is the logo followed by the company name and alias in body
            // font. Without one, the name is drawn in the larger bold title font instead.
            if (AppDb.logo != null) {
                var logo =  (Image) AppDb.logo.Clone();
                // The shared AppDb.logo is cloned and the clone is drawn. Integer division centres
                // it: a 200-wide logo sits at x = 40. Its y of 30 - _offset = 10 does not include
                // _startY.
                g.DrawImage(logo, (float) ((PDOC_WIDTH - logo.Width) / 2), 30 - _offset,
                    logo.Width, logo.Height);
                // Example: with a logo 60 high, _offset becomes 20 + 106 + 60 = 186. The first
                // name line then draws at -80 + 186 = 106, which is 36 units below the logo's
                // bottom edge at 70.
                _offset += 106 + logo.Height;
                
                //Company name
                string companyName = _wrapper.Wrap(Config.company_name.ToUpper(), 25, true);
                foreach (string line in companyName.Split('\n')) {
                    var pageWidth = 280;
                    var measure = g.MeasureString(line, _bodyFont);
                    var left = (pageWidth - measure.Width) / 2;
                    g.DrawString(line.ToUpper(), _bodyFont, _brush, left, _startY + _offset);

                    _offset += g.MeasureString("I", _bodyFont).Height;
                }

                // 第二名称
                if (!string.IsNullOrEmpty(Config.company_name_alias?.Trim())) {
                    // Reached only when the trimmed alias is non-empty. The null-conditional calls
                    // keep a null alias from throwing before that test.
                    string companyNameAlias = _wrapper.Wrap(Config.company_name_alias?.ToUpper(), 25, true);
                    foreach (string line in companyNameAlias.Split('\n')) {
                        var pageWidth = 280;
                        var measure = g.MeasureString(line, _bodyFont);
                        var left = (pageWidth - measure.Width) / 2;
                        g.DrawString(line.ToUpper(), _bodyFont, _brush, left, _startY + _offset);

                        _offset += g.MeasureString("I", _bodyFont).Height;
                    }
                }
            } else {
                // No upward shift without a logo, so the first name line draws at y = 20.
                _startY = 0;
                // Wrapped to 20 rather than 25 and drawn in the bold title font; later header
                // lines return to the body font.
                string headerCompany = _wrapper.Wrap(Config.company_name, 20, true);
                foreach (string line in headerCompany.Split('\n')) {
                    var pageWidth = 280;
                    var measure = g.MeasureString(line, _titleFont);
                    var left = (pageWidth - measure.Width) / 2;
                    g.DrawString(line.ToUpper(), _titleFont, _brush, left, _startY + _offset);

                    _offset += g.MeasureString("I", _titleFont).Height;
                }

                // 第二名称
                var alias = Config.company_name_alias;
                // A null or whitespace-only alias prints nothing. A set alias is upper-cased,
                // wrapped to 25 and centred in body font, as in the logo branch.
                if (alias != null) {
                    if (!string.IsNullOrEmpty(alias.Trim())) {
                        string headerCompanyAlias = _wrapper.Wrap(alias.ToUpper(), 25, true);
                        foreach (string line in headerCompanyAlias.Split('\n')) {
                            var pageWidth = 280;
                            var measure = g.MeasureString(line, _bodyFont);
                            var left = (pageWidth - measure.Width) / 2;
                            g.DrawString(line.ToUpper(), _bodyFont, _brush, left, _startY + _offset);

                            _offset += g.MeasureString("I", _bodyFont).Height;
                        }
                    }
                }
            }

            // Address lines are upper-cased at draw time, centred one by one, and each advances
            // the cursor by one body line.
            string companyAddress = _wrapper.Wrap(Config.company_address, 25, _byWord);
            foreach (string line in companyAddress.Split('\n')) {
                var pageWidth = 280;
                var measure = g.MeasureString(line, _bodyFont);
                var left = (pageWidth - measure.Width) / 2;
                g.DrawString(line.ToUpper(), _bodyFont, _brush, left, _startY + _offset);
                _offset += g.MeasureString("I", _bodyFont).Height;
            }

            // Only the first wrapped line is measured for centring. The whole wrapped text, which
            // may span several lines, is drawn from that left position, with the TEL: prefix only
            // on the first line.
            string companyTel = _wrapper.Wrap(Config.company_tel, 25, _byWord);
            if (!string.IsNullOrEmpty(companyTel)) {
                var pageWidth = 280;
                var measure = g.MeasureString("TEL: " + companyTel.Split('\n')[0], _bodyFont);
                var left = (pageWidth - measure.Width) / 2;
                g.DrawString("TEL: " + companyTel, _bodyFont, _brush, left, _startY + _offset);
            }
            
            // This loop runs LinesCount() + 1 times and sits outside the emptiness check, so the
            // space is added whether or not a telephone line was drawn.
            for (int i = 0; i <= companyTel.LinesCount(); i++) {
                _offset += g.MeasureString("I", _bodyFont).Height;
            }

            // company_tax_reg_no is trimmed without a null check, so the config must supply a
            // non-null string. A blank value skips the GST line.
            if (!string.IsNullOrEmpty(Config.company_tax_reg_no.Trim())) {
                var pageWidth = 280;
                var measure = g.MeasureString("GST REG NO. " + Config.company_tax_reg_no.ToUpper(), _bodyFont);
                var left = (pageWidth - measure.Width) / 2;
                g.DrawString("GST REG NO. " + Config.company_tax_reg_no.ToUpper(), _bodyFont, _brush, left, _startY + _offset);
                _offset += g.MeasureString(Config.company_tax_reg_no, _bodyFont).Height + 2;
            }
            
            // The receipt_name_type heading prints when a tax registration exists or
            // receipt_tax_invoice is on. It is upper-cased directly, so it must be non-null
            // whenever either holds.
            if (!string.IsNullOrEmpty(Config.company_tax_reg_no.Trim()) || Config.receipt_tax_invoice) {
                var pageWidth = 280;
                var measure = g.MeasureString(Config.receipt_name_type.ToUpper(), _bodyFont);
                var left = (pageWidth - measure.Width) / 2;
                g.DrawString(Config.receipt_name_type.ToUpper(), _bodyFont, _brush, left, _startY + _offset);

                _offset += g.MeasureString(Config.company_tax_reg_no, _bodyFont).Height + 2;
            }
            // The VOID banner needs both action and status to be Voided; either one alone prints
            // nothing.
            if (Invoice.action == InvoiceAction.Voided && Invoice.status == InvoiceStatus.Voided) {
                var pageWidth = 280;
                var measure = g.MeasureString("VOID", _font20);
                var left = (pageWidth - measure.Width) / 2;
                g.DrawString("VOID", _font20, _brush, left, _startY + _offset);

                _offset += g.MeasureString("VOID", _font20).Height + 2;
            }

            // Fixed 10-unit gap before the order-number block.
            _offset += 10;

            // Value column for TABLE, EMPLOYEE, PAX, TAKE-AWAY, OPEN and CLOSE rows: 120 + 5 =
            // 125.
            var col2X = 120 + _indent;

            // Delivery orders show the platform short id, if any, in the 30-point font. Other
            // orders show call_num in the same font, and only when it is above zero.
            if (Invoice.type == InvoiceType.Delivery) {
                if (!string.IsNullOrEmpty(Invoice?.etc?.delivery_platform_short_id)) {
                    var pageWidth = 280;
                    var measure = g.MeasureString(Invoice?.etc?.delivery_platform_short_id, _font30);
                    var left = (pageWidth - measure.Width) / 2;
                    g.DrawString(Invoice?.etc?.delivery_platform_short_id, _font30, _brush, left, _startY + _offset);

                    _offset += g.MeasureString("I", _font30).Height;
                    
                }
            } else {
                if (Invoice.call_num > 0) {
                    var pageWidth = 280;
                    var measure = g.MeasureString(Invoice.call_num.ToString().ToUpper(), _font30);
                    var left = (pageWidth - measure.Width) / 2;
                    g.DrawString(Invoice.call_num.ToString().ToUpper(), _font30, _brush, left, _startY + _offset);

                    _offset += g.MeasureString("I", _font30).Height;
                }
            }

            if (Invoice.type == InvoiceType.Delivery) {
                // Delivery block: a title-font heading, then the address, recipient name and
                // phone, each indented to x = 35. Each part prints only when non-empty.
                var rectDelivery = new
                    Rectangle((int) (_startX + _indent), (int) (_startY + _offset), (int) (280 - _indent),
                        (int) g.MeasureString("A", _titleFont).Height);

                g.DrawString("DELIVERY TO: ", _titleFont, _brush, rectDelivery);

                _offset += g.MeasureString("MUCH", _titleFont).Height + 2;

                if (!string.IsNullOrEmpty(Invoice.to_address?.Address1) ||
                    !string.IsNullOrEmpty(Invoice.to_address?.Address2) ||
                    !string.IsNullOrEmpty(Invoice.to_address?.Postcode)) {
                    // Address1, Address2 and Postcode are joined with single spaces and wrapped to
                    // 18. The block prints if any one of the three is non-empty; a missing part
                    // leaves an extra space.
                    string line = _wrapper.Wrap(
                        $"{Invoice.to_address?.Address1} {Invoice.to_address?.Address2} {Invoice.to_address?.Postcode}",
                        18, false);
                    g.DrawString(line, _titleFont, _brush, _startX + _indent + 30, _startY + _offset);

                    for (int i = 0; i <= line.LinesCount(); i++) {
                        _offset += g.MeasureString("I", _titleFont).Height + 2;
                    }
                }

                if (!string.IsNullOrEmpty(Invoice.to_address?.Name)) {
                    g.DrawString(Invoice.to_address?.Name ?? "", _titleFont, _brush, _startX + _indent + 30,
                        _startY + _offset);
                    _offset += g.MeasureString("MUCH", _titleFont).Height + 2;
                }

                if (!string.IsNullOrEmpty(Invoice.to_address?.PhoneNumber)) {
                    // The phone goes through PhoneNumberUtils.GetPhoneNumber before drawing; a
                    // null result prints as an empty string.
                    g.DrawString(PhoneNumberUtils.GetPhoneNumber(Invoice.to_address.PhoneNumber) ?? "", _titleFont, _brush,
                        _startX + _indent + 30, _startY + _offset);
                    _offset += g.MeasureString("MUCH", _titleFont).Height + 2;
                }
            }

            // After a 10-unit gap, a non-blank remark is prefixed with NOTE:, wrapped to 31 and
            // drawn as one multi-line string at the margin.
            if (!string.IsNullOrEmpty(Invoice?.remark?.Trim())) {
                _offset += 10;
                string line = _wrapper.Wrap("NOTE: " + Invoice?.remark?.Trim(), 31, false);
                g.DrawString(line, _bodyFont, _brush, _startX + _indent, _startY + _offset);
                for (int i = 0; i <= line.LinesCount(); i++) {
                    _offset += g.MeasureString("I", _bodyFont).Height + 2;
                }
            }


            // This font is built on every print from receipt_invoice_no_font, so the reference
            // number's size does not depend on receipt_font_size_ratio.
            Font bodyFont = new Font(_font, (float) Config.receipt_invoice_no_font);
            g.DrawString("#" + Invoice.ref_id, bodyFont, _brush, _startX + _indent, _startY + _offset);
            _offset += g.MeasureString("DOE", bodyFont).Height + 2;

            //for not show id, only show last 3 id
            if (Config.receipt_no_waiting) {
                // Substring keeps the last three characters, so a ref_id ending in 0427 prints
                // 427. ref_id needs at least three characters or Substring throws.
                g.DrawString(Invoice.ref_id.Substring(Invoice.ref_id.Length - 3) ?? "", _font20, _brush, _startX + _indent,
                    _startY + _offset);
                _offset += g.MeasureString("DOE", _font20).Height + 2;
            }


            // The TABLE row needs a local license, a Normal invoice and Config.variant other than
            // 2. Read(table_id) must return a table, because its name is read directly.
            if (_isLocal && Invoice.type == InvoiceType.Normal &&
                Config.variant != 2) {
                g.DrawString(Config.floor_plan_table_name.ToUpper() + ": ", _titleFont, _brush, _startX + _indent,
                    _startY + _offset);
                g.DrawString(_tableService.Read(Invoice.table_id).name, _titleFont, _brush, _startX + col2X,
                    _startY + _offset);
                _offset += g.MeasureString("DOE", _titleFont).Height + 2;
            }

            // Only on the local license, and only after Exist confirms the user, so Read is never
            // reached for an unknown user_id.
            if (_isLocal && _userService.Exist(Invoice.user_id, false)) {
                g.DrawString("EMPLOYEE:", _bodyFont, _brush, _startX + _indent, _startY + _offset);
                g.DrawString(_userService.Read(Invoice.user_id).name, _bodyFont, _brush, _startX + col2X,
                    _startY + _offset);
                _offset += g.MeasureString("DOE", _bodyFont).Height + 2;
            }

            // A non-zero pax takes precedence; the TAKE-AWAY row with the table name prints only
            // when pax is zero.
            if (Invoice.pax != 0) {
                g.DrawString("PAX:", _bodyFont, _brush, _startX + _indent, _startY + _offset);
                g.DrawString(Invoice.pax.ToString(), _bodyFont, _brush, _startX + col2X, _startY + _offset);
                _offset += g.MeasureString("DOE", _bodyFont).Height + 2;
            } else if (_isLocal && Invoice.type == InvoiceType.TakeAway) {
                g.DrawString("TAKE-AWAY: ", _bodyFont, _brush, _startX + _indent, _startY + _offset);
                g.DrawString(_tableService.Read(Invoice.table_id).name, _titleFont, _brush, _startX + col2X,
                    _startY + _offset);
                _offset += g.MeasureString("DOE", _titleFont).Height + 2;
            }

            g.DrawString("OPEN:", _bodyFont, _brush, _startX + _indent, _startY + _offset);
            // datetime_open is converted with Convert.ToDateTime and printed as
            // day/month/two-digit year with 24-hour time and seconds.
            g.DrawString(Convert.ToDateTime(Invoice.datetime_open).ToString("dd/MM/yy HH:mm:ss"), _bodyFont, _brush,
                _startX + col2X, _startY + _offset);
            _offset += g.MeasureString("ANN", _bodyFont).Height + 2;
            // Open invoices get no CLOSE row. Voided invoices show their stored close time; any
            // other action shows the clock time at the moment of printing.
            if (Invoice.action != InvoiceAction.Open) {
                g.DrawString("CLOSE:", _bodyFont, _brush, _startX + _indent, _startY + _offset);
                if (Invoice.action == InvoiceAction.Voided) {
                    g.DrawString(Convert.ToDateTime(Invoice.datetime_close).ToString("dd/MM/yy HH:mm:ss"), _bodyFont,
                        _brush, _startX + col2X, _startY + _offset);
                }
                else {
                    g.DrawString(DateTime.Now.ToString("dd/MM/yy HH:mm:ss"), _bodyFont, _brush, _startX + col2X,
                        _startY + _offset);
                }
                _offset += g.MeasureString("ANN", _bodyFont).Height + 2;
            }

            // Dashed separator drawn from x = 0 rather than the margin. Its length is fixed text,
            // so how much of the width it covers depends on the font.
            g.DrawString("-----------------------------------------------", _bodyFont, _brush, _startX,
                _startY + _offset);
            _offset += g.MeasureString("JANE", _bodyFont).Height + 2;

            // Column headings at x = 5, 45 and 210 match the positions used by every item row
            // below.
            g.DrawString("QTY", _bodyFont, _brush, _startX + _indent, _startY + _offset);
            g.DrawString("ITM", _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);

            g.DrawString("AMT", _bodyFont, _brush, _startX + _columnGap3, _startY + _offset);
            _offset += g.MeasureString("I", _bodyFont).Height + 2;


            // Only lines whose item has is_print set appear. Combo and Service items are laid out
            // inline; every other type goes through ProcessLine, which may split one line into
            // several rows.
            foreach (InvoiceLine line in Invoice.invoice_line.Where(x => x.item.is_print)) {
                if (line.item.type == ItemType.Combo) {
                    // A combo prints as a single unit, so the quantity column always shows 1
                    // regardless of the line's quantity.
                    g.DrawString("1", _bodyFont, _brush, _startX + _indent, _startY + _offset);
                    string itemLine = _wrapper.Wrap(line.item.name, 19, _byWord);
                    g.DrawString(itemLine, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);

                    // Redeem items show subtotal_point as whole points. Others show the
                    // pre-discount subtotal in the culture's N format, e.g. 1234.5 prints 1,234.50
                    // under en-US.
                    if (line.item.is_redeem) {
                        g.DrawString(line.subtotal_point.ToString("0") + " pt", _bodyFont, _brush,
                            _startX + _columnGap3,
                            _startY + _offset);
                    }
                    else {
                        g.DrawString(line.subtotal_before_discount.ToString("N"), _bodyFont, _brush,
                            _startX + _columnGap3,
                            _startY + _offset);
                    }

                    // Moves past the wrapped name: LinesCount() + 1 rows, each one body line plus
                    // 2.
                    for (int i = 0; i <= itemLine.LinesCount(); i++) {
                        _offset += g.MeasureString("I", _bodyFont).Height + 2;
                    }

                    // With a line discount, a 40-unit rule is drawn across the amount column at
                    // mid-height of the row now at _offset. The discounted subtotal goes one line
                    // below that. This block leaves _offset unchanged, so the next row starts at
                    // the same height.
                    if (line.discount_amount > 0 || line.discount_percent > 0) {
                        g.DrawLine(new Pen(Color.Black, 1),
                            new Point((int) (_startX + _columnGap3), 
                                (int) (_startY + _offset + g.MeasureString("I", _bodyFont).Height / 2 - 1)),
                            new Point((int) (_startX + _columnGap3 + 40), (int) (_startY + _offset +
                                g.MeasureString("I", _bodyFont).Height / 2 - 1)));
                       g.DrawString(line.subtotal.ToString("N"), _bodyFont, _brush,
                            _startX + _columnGap3,
                            _startY + _offset + g.MeasureString("I", _bodyFont).Height);
                    }

                    // The combo's own alias prints only when set and when receipt_disable_alias in
                    // the global AppDb.config is off.
                    if (!string.IsNullOrEmpty(line.item.alias) && !AppDb.config.receipt_disable_alias) {
                        string lineAlias = _wrapper.Wrap(line.item.alias, 19, _byWord);
                        g.DrawString(lineAlias, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
                        for (int i = 0; i <= lineAlias.LinesCount(); i++) {
                            _offset += g.MeasureString("I", _bodyFont).Height + 2;
                        }
                    }

                    

                    // NON-DISC. needs three things: the item is not discountable, it is either not
                    // member-discountable or the invoice has no customer, and receipt_no_discount
                    // is enabled.
                    if (!line.item.discountable) {
                        if (!line.item.discountable_member || Invoice.customer_id == 0) {
                            if (Config.receipt_no_discount) {
                                g.DrawString("NON-DISC.", _bodyFontSmall, _brush, _startX + _columnGap1,
                                    _startY + _offset);
                                _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                            }
                        }
                    }
                    
                    // Exemption notes use the small font at the item column, and each advances the
                    // cursor by one small line plus 2.
                    if (line.item.is_tax_exempt) {
                        g.DrawString("TAX EXEMPTED", _bodyFontSmall, _brush, _startX + _columnGap1,
                            _startY + _offset);
                        _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                    }

                    // Take-out lines are marked service-charge exempt, as are items flagged exempt
                    // themselves.
                    if (line.is_take_out || line.item.is_service_charge_exempt) {
                        g.DrawString("S.C. EXEMPTED", _bodyFontSmall, _brush, _startX + _columnGap1,
                            _startY + _offset);
                        _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                    }
                    
                    /* пример 3 * cola, 2 * cocktail пример 1 * cola
                     
                    combo item id 1, орден 1, заказано 2
                    combo item id 1, орден 2, заказано 1
                    combo item id 2, орден 1, заказано 1
                    
                    содержить популярные комбо которое тоже две (Cola id=1, Cocktail id=2)
                    */
                    var invoices = line.invoice_combo_itemized.ToList();
                    
                    // популярные комбо без повтооров (Cola, Cocktail);
                    var availableCombos = new List<int>();
                    
                    
                    // Collects distinct component item ids in first-seen order, so each component
                    // prints once, in the order it first appears among the itemized records.
                    foreach (var item in invoices) {
                        if (!availableCombos.Contains(item.combo_item.item.id)) {
                            availableCombos.Add(item.combo_item.item.id);
                        }
                    }
                    // вывод всех комбо должны быть без повторов;
                    foreach (var item_id in availableCombos) {
                        
                        // вывод комбо только одна комбо
                        var comboItem = invoices.FirstOrDefault(x=>x.combo_item.item.id == item_id);
                        // пример вывода (2X COLA)
                        var count = invoices.Count(x => x.combo_item.item.id == item_id);
                        // The count is the number of itemized records for that component, not a
                        // summed quantity: records with ids 7, 7 and 9 print 2 X for item 7 and 1
                        // X for item 9.
                        string waitText = $"{count} X ";
                        // comboItem is the first record for this id. It cannot be null, because
                        // item_id came from the same list, and its name and alias stand for every
                        // record of that id.
                        string waitOrder = waitText + comboItem.combo_item.item.name;
                        
                        var comboLine = _wrapper.Wrap(waitOrder, 19, _byWord);
                        g.DrawString(comboLine, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);


                        for (int i = 0; i <= comboLine.LinesCount(); i++) {
                            _offset += g.MeasureString("I", _bodyFont).Height + 2;
                        }
                        
                        // вывод комбо alias
                        if (!string.IsNullOrEmpty(comboItem.combo_item.item.alias)) {
                            // Component aliases print whenever set; receipt_disable_alias is not
                            // consulted for them.
                            string comboAlias = comboItem.combo_item.item.alias;
                            var comboAliasLine = _wrapper.Wrap(comboAlias, 19, _byWord);
                            g.DrawString(comboAliasLine, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
                            for (int i = 0; i <= comboAliasLine.LinesCount(); i++) {
                                _offset += g.MeasureString("I", _bodyFont).Height + 2;
                            }
                        }
                    }
                } else if (line.item.type == ItemType.Service) {
                    // тут буду вывод тех данных для товара когда нужно выводить каждый товар
                    foreach (var itemized in line.invoice_itemized) {
                        // Service items print one row per itemized record, each with quantity 1
                        // and that record's own actual_price or points, followed by its alias,
                        // notes and staff names.
                        g.DrawString("1", _bodyFont, _brush, _startX + _indent, _startY + _offset);
                        var itemLine = _wrapper.Wrap(line.item.name, 19, _byWord);
                        g.DrawString(itemLine, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);

                        if (line.item.is_redeem) {
                            g.DrawString(itemized.actual_price_point.ToString("0") + " pt", _bodyFont, _brush,
                                _startX + _columnGap3,
                                _startY + _offset);
                        }
                        else {
                            g.DrawString(itemized.actual_price.ToString("N"), _bodyFont, _brush,
                                _startX + _columnGap3,
                                _startY + _offset);    
                        }


                        for (int i = 0; i <= itemLine.LinesCount(); i++) {
                            _offset += g.MeasureString("I", _bodyFont).Height + 2;
                        }


                        // The same alias rule as combos applies: the alias is shown unless the
                        // global receipt_disable_alias is on.
                        if (!string.IsNullOrEmpty(line.item.alias) && !AppDb.config.receipt_disable_alias) {
                            string itemAlias =  _wrapper.Wrap(line.item.alias, 19, _byWord);
                            g.DrawString(itemAlias, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
                            for (int i = 0; i <= itemAlias.LinesCount(); i++) {
                                _offset += g.MeasureString("I", _bodyFont).Height + 2;
                            }
                        }

                        if (!line.item.discountable) {
                            if (!line.item.discountable_member || Invoice.customer_id == 0) {
                                if (Config.receipt_no_discount) {
                                    g.DrawString("NON-DISC.", _bodyFontSmall, _brush, _startX + _columnGap1,
                                        _startY + _offset);
                                    _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                                }
                            }
                        }
                        
                        if (line.item.is_tax_exempt) {
                            g.DrawString("TAX EXEMPTED", _bodyFontSmall, _brush, _startX + _columnGap1,
                                _startY + _offset);
                            _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                        }

                        if (line.is_take_out || line.item.is_service_charge_exempt) {
                            g.DrawString("S.C. EXEMPTED", _bodyFontSmall, _brush, _startX + _columnGap1,
                                _startY + _offset);
                            _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                        }
                        // Staff names are comma-joined behind Served By, upper-cased, wrapped to
                        // 24 and drawn in the small font. These rows advance without the usual +2
                        // gap.
                        if (itemized.invoice_itemized_user != null && itemized.invoice_itemized_user.Count > 0) {
                            string line_server_by = "Served By " + string.Join(",", itemized.invoice_itemized_user.Select(x => x.user.name).ToArray());
                            string line_server_by_wait = _wrapper.Wrap(line_server_by.ToUpper(), 24, false);
                            g.DrawString(line_server_by_wait, _bodyFontSmall, _brush, _startX + _columnGap1,
                                _startY + _offset);
                            for (int i = 0; i <= line_server_by_wait.LinesCount(); i++) {
                                _offset += g.MeasureString("I", _bodyFontSmall).Height;
                            }    
                        }
                    }
                    
                } else {
                    // Every other item type, weight items included, is printed through
                    // ProcessLine.
                    ProcessLine(line);
                }
            }

            // Closes the item list with a 10-unit gap and a separator.
            _offset += 10;
            g.DrawString("-----------------------------------------------", _bodyFont, _brush, _startX,
                _startY + _offset);
            _offset += g.MeasureString("I", _bodyFont).Height + 2;

            Rectangle rect = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset), (int) (280 - _indent),
                (int) g.MeasureString("A", _bodyFont).Height);

            // Exactly one payment prints PAYMENT BY: with its method name. Two or more list each
            // method with its tendered amount. A null or empty list prints neither.
            if (Invoice.payment != null && Invoice.payment.Count == 1) {
                foreach (PaymentModel item in Invoice.payment) {
                    // Label/value rows use a rectangle from x = 5 to x = 280, one line tall. The
                    // label is drawn left-aligned and the value right-aligned through strFormat.
                    Rectangle rectPayment = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                        (int) (280 - _indent), (int) g.MeasureString("VERY", _bodyFont).Height);
                    g.DrawString("PAYMENT BY:", _bodyFont, _brush, rectPayment);
                    g.DrawString(item?.payment_method?.name?.ToUpper(), _bodyFont, _brush, rectPayment,
                        strFormat);
                    _offset += g.MeasureString("LOVE", _bodyFont).Height + 2;
                }
            }else if (Invoice.payment != null && Invoice.payment.Count > 1) {
                foreach (PaymentModel item in Invoice.payment) {
                    Rectangle rectPayment = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                        (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                    g.DrawString(item.payment_method.name.ToUpper(), _bodyFont, _brush, rectPayment);
                    g.DrawString(Config.currency_symbol + item.tender_amount.ToString("N"), _bodyFont, _brush,
                        rectPayment, strFormat);
                    _offset += g.MeasureString("LOVE", _bodyFont).Height + 2;
                }
            }

            Rectangle rectSub = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
            // The subtotal row is always printed, whatever the adjustments below.
            g.DrawString("SUBTOTAL:", _bodyFont, _brush, rectSub);
            g.DrawString(Config.currency_symbol + Invoice.subtotal.ToString("N"), _bodyFont, _brush, rectSub,
                strFormat);
            _offset += g.MeasureString("VERY", _bodyFont).Height + 2;

            // Each adjustment row below prints only when its own test passes. Deductions carry a
            // minus sign before the currency symbol.
            if (Invoice.deduction_package > 0) {
                Rectangle rectPackage = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("PKG DEDUCTION:", _bodyFont, _brush, rectPackage);
                g.DrawString("-" + Config.currency_symbol + Invoice.deduction_package.ToString("N"), _bodyFont, _brush,
                    rectPackage, strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            // Fixed discounts show Invoice.discount as the amount. Percentage discounts use it as
            // the rate in the label and print discount_amount: discount 10 with discount_amount
            // 4.50 prints 10% DISCOUNT: and -$4.50 when the symbol is $.
            if (Invoice.discount_type == CalcType.FixedAmount && Invoice.discount > 0) {
                Rectangle rectDiscount = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("FLAT DISCOUNT:", _bodyFont, _brush, rectDiscount);
                g.DrawString("-" + Config.currency_symbol + Invoice.discount.ToString("N"), _bodyFont, _brush,
                    rectDiscount, strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }
            else if (Invoice.discount_type == CalcType.Percentage && Invoice.discount > 0) {
                Rectangle rectDiscount = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString($"{Invoice.discount}% DISCOUNT:", _bodyFont, _brush, rectDiscount);
                g.DrawString("-" + Config.currency_symbol + Invoice.discount_amount.ToString("N"), _bodyFont, _brush,
                    rectDiscount, strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            // Labels are wrapped to 18 to leave room for the right-aligned amount, and the
            // rectangle is 100 tall so wrapped lines are not clipped. The cursor then moves
            // LinesCount() + 1 body lines plus 2. A calc type that is neither fixed nor percentage
            // prints an empty label with the amount.
            if (Invoice.discount_list != null) {
                foreach (InvoiceDiscount discount in Invoice.discount_list) {
                    string questLine = "";
                    if (discount.discount_calc_type == CalcType.FixedAmount) {
                        questLine = _wrapper.Wrap(discount.name + " CPN:", 18, _byWord);
                    }
                    else if (discount.discount_calc_type == CalcType.Percentage) {
                        questLine =
                            _wrapper.Wrap($"{discount.name} CPN@{discount.discount_percent}% OFF:", 18,
                                _byWord);
                    }

                    Rectangle rectCustom = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                        (int) (280 - _indent), 100);
                    g.DrawString(questLine, _bodyFont, _brush, rectCustom);
                    g.DrawString("-" + Config.currency_symbol + discount.discount_amount.ToString("N"), _bodyFont,
                        _brush, rectCustom, strFormat);
                    _offset += g.MeasureString("VERY", _bodyFont).Height * (questLine.LinesCount() + 1) + 2;
                }
            }

            if (Invoice.service_charge != 0) {
                Rectangle rectCharge = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);

                // The label's rate comes from the current Config.service_charge_rate with no
                // decimals, while the amount is the invoice's stored service_charge.
                var chargeRate = Config.service_charge_rate.ToString("N0");
                g.DrawString($"{chargeRate}% SERVICE CHARGE:", _bodyFont, _brush, rectCharge);
                g.DrawString(Config.currency_symbol + Invoice.service_charge.ToString("N"), _bodyFont, _brush,
                    rectCharge, strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            // Delivery charge needs a non-zero amount and a Delivery invoice; other invoice types
            // never show it.
            if (Invoice.delivery_charge != 0 && Invoice.type == InvoiceType.Delivery) {
                Rectangle rectCharge = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("DELIVERY CHARGE:", _bodyFont, _brush, rectCharge);
                g.DrawString(Config.currency_symbol + Invoice.delivery_charge.ToString("N"), _bodyFont, _brush,
                    rectCharge, strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            if (Invoice.tax != 0) {
                Rectangle rectTax = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                // The tax label is built from the current Config.tax_rate and tax_name; the amount
                // is the invoice's stored tax.
                g.DrawString($"{Config.tax_rate}% {Config.tax_name.ToUpper()}:", _bodyFont, _brush, rectTax);
                g.DrawString(Config.currency_symbol + Invoice.tax.ToString("N"), _bodyFont, _brush, rectTax, strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }


            if (Invoice.deduction_balance > 0) {
                Rectangle rectBalance = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("BALANCE DEDUCTION:", _bodyFont, _brush, rectBalance);
                g.DrawString("-" + Config.currency_symbol + Invoice.deduction_balance.ToString("N"), _bodyFont, _brush,
                    rectBalance,
                    strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            if (Invoice.deduction_voucher > 0) {
                Rectangle rectVoucher = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("VOUCHER DEDUCTION:", _bodyFont, _brush, rectVoucher);
                g.DrawString("-" + Config.currency_symbol + Invoice.deduction_voucher.ToString("N"), _bodyFont, _brush,
                    rectVoucher, strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            if (Invoice.deduction_point > 0) {
                Rectangle rectPoint = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("POINT DEDUCTION:", _bodyFont, _brush, rectPoint);
                // Points are shown as a whole number after the currency symbol, with a pt suffix.
                g.DrawString("-" + Config.currency_symbol + Invoice.deduction_point.ToString("0") + " pt", _bodyFont,
                    _brush, rectPoint,
                    strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            if (Invoice.rounding != 0) {
                Rectangle rectRounding = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("ROUNDING:", _bodyFont, _brush, rectRounding);
                g.DrawString(Config.currency_symbol + Invoice.rounding.ToString("N"), _bodyFont, _brush, rectRounding,
                    strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }
            
            if (Invoice.tip != 0) {
                Rectangle rectTip = new Rectangle((int)(_startX + _indent), (int)(_startY + _offset), 
                    (int)(280 - _indent), (int)g.MeasureString("A", _bodyFont).Height);
                g.DrawString("TIP:", _bodyFont, _brush, rectTip);
                g.DrawString(Config.currency_symbol + Invoice.tip.ToString("N"), _bodyFont, _brush, rectTip,
                    strFormat);
                _offset += g.MeasureString("VERY", _bodyFont).Height + 2;
            }

            // With a deposit, three totals print: grand_total, the deposit as a negative
            // two-decimal value, and grand_total minus deposit. For example, 120.00 and 20 give
            // -20.00 and 100.00. Invoice.reservation and its payment_method must be set, because
            // the deposit label reads the name directly.
            if (Invoice.deposit > 0) {
                Rectangle rectTotalNoDeposit = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("TOTAL (Excl. Deposit):", _bodyFont11Bold, _brush, rectTotalNoDeposit);
                g.DrawString(Config.currency_symbol + Invoice.grand_total.ToString("N"), _bodyFont11Bold, _brush,
                    rectTotalNoDeposit,
                    strFormat);
                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;

                Rectangle rectTotalwithDeposit = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("Deposit (Paid in " + Invoice.reservation.payment_method.name + "):", _bodyFont11Bold,
                    _brush, rectTotalwithDeposit);
                g.DrawString(Config.currency_symbol + Invoice.deposit.ToString("-0.00"), _bodyFont11Bold, _brush,
                    rectTotalwithDeposit,
                    strFormat);
                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;

                Rectangle rectTotalInDeposit = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("TOTAL (Incl. Deposit):", _bodyFont11Bold, _brush, rectTotalInDeposit);
                g.DrawString(
                    Config.currency_symbol + (Invoice.grand_total - Invoice.deposit).ToString("N"), _bodyFont11Bold,
                    _brush,
                    rectTotalInDeposit, strFormat);
                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;
            }
            else if (Config.customization_cambodia) {
                Rectangle rectTotalUsb = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("TOTAL(USD):", _bodyFont11Bold, _brush, rectTotalUsb);
                g.DrawString(Config.currency_symbol + Invoice.grand_total.ToString("N"), _bodyFont11Bold, _brush,
                    rectTotalUsb,
                    strFormat);
                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;


                Rectangle rectTotalKhr = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("TOTAL(KHR):", _bodyFont11Bold, _brush, rectTotalKhr);
                // The second figure is grand_total times 4100, cast to int, integer-divided by 100
                // and multiplied back, dropping the last two digits. For example, 12.34 gives
                // 50594, then 505, then 50500, printed as R50500.
                g.DrawString("R" + (((int) ((Invoice.grand_total) * 4100) / 100)*100).ToString("0"), _bodyFont11Bold,
                    _brush,
                    rectTotalKhr, strFormat);
                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;
            }
            else {
                // Default single total in the bold 11-point font.
                Rectangle rectTotal = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                g.DrawString("TOTAL:", _bodyFont11Bold, _brush, rectTotal);
                g.DrawString(Config.currency_symbol + Invoice.grand_total.ToString("N"), _bodyFont11Bold, _brush,
                    rectTotal,
                    strFormat);
                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;
            }

            //tender
            if (Invoice.payment != null && Invoice.payment.Count > 0) {
                // Tender and change rows need all of these: at least one payment, a tendered sum
                // above grand_total, a cash payment among the payments, and a Closed or Voided
                // invoice. Exact or short tenders print nothing here.
                if (Invoice.payment.Sum(x => x.tender_amount) > Invoice.grand_total) {
                    if (Invoice.payment.Any(x => x.payment_method.is_cash)) {
                        if (Invoice.action == InvoiceAction.Closed || 
                            Invoice.action == InvoiceAction.Voided) {
                            if (Config.customization_cambodia) {
                                // Under the Cambodia customisation, the KHR tender sum is shown if
                                // any payment has an alternate tender amount; otherwise the USD
                                // tender sum is shown. Both change sums follow.
                                if (Invoice.payment.Any(x => x.tender_amount_alt > 0)) {
                                    Rectangle rectTenderedKhr = new Rectangle((int) (_startX + _indent), 
                                        (int) (_startY + _offset),
                                        (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                                    g.DrawString("AMT TENDER(KHR):", _bodyFont, _brush, rectTenderedKhr);
                                    g.DrawString("R" + Invoice.payment.Sum(x => x.tender_amount_alt).ToString("0"),
                                        _bodyFont,
                                        _brush, rectTenderedKhr, strFormat);
                                    _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;
                                }
                                else {
                                    Rectangle rectTenderedKhr = new Rectangle((int) (_startX + _indent), 
                                        (int) (_startY + _offset),
                                        (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                                    g.DrawString("AMT TENDER(USD):", _bodyFont, _brush, rectTenderedKhr);
                                    g.DrawString(Config.currency_symbol + Invoice.payment.Sum(x => x.tender_amount).ToString("N"),
                                        _bodyFont,
                                        _brush, rectTenderedKhr, strFormat);
                                    _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;
                                }

                                Rectangle rectTendered = new Rectangle((int)(_startX + _indent), (int)(_startY + _offset),
                                    (int)(280 - _indent), (int)g.MeasureString("A", _bodyFont).Height);
                                g.DrawString("CHANGE(USD):", _bodyFont, _brush, rectTendered);
                                // Change figures are summed from each payment's stored
                                // change_amount and change_amount_alt, not derived from tender
                                // minus total.
                                g.DrawString(Config.currency_symbol + Invoice.payment.Sum(x => x.change_amount).ToString("N"), _bodyFont,
                                    _brush, rectTendered,
                                    strFormat);
                                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;


                                Rectangle rectTenderedKh = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                                g.DrawString("CHANGE(KHR):", _bodyFont, _brush, rectTenderedKh);
                                g.DrawString("R" + Invoice.payment.Sum(x => x.change_amount_alt).ToString("0"), _bodyFont,
                                    _brush, rectTenderedKh,
                                    strFormat);
                                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;
                            }
                            else {
                                // The standard layout prints the summed tender and the summed
                                // stored change, each right-aligned with the currency symbol.
                                Rectangle rectTendered = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                                g.DrawString("AMT TENDER:", _bodyFont, _brush, rectTendered);
                                g.DrawString(Config.currency_symbol + Invoice.payment.Sum(x => x.tender_amount).ToString("N"), _bodyFont,
                                    _brush, rectTendered,
                                    strFormat);
                                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;

                                Rectangle rectTenderedKh = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFont).Height);
                                g.DrawString("CHANGE:", _bodyFont, _brush, rectTenderedKh);
                                g.DrawString(Config.currency_symbol + Invoice.payment.Sum(x => x.change_amount).ToString("N"), _bodyFont,
                                    _brush, rectTenderedKh,
                                    strFormat);
                                _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;
                            }
                        }
                    }
                }
            }


            //Create a new line
            _offset += 30;


            //Payment Source Method
            if (!string.IsNullOrEmpty(Invoice.payment_source_method)) {
                // Each payment-source row appears only when its field is non-empty, in the small
                // font.
                Rectangle rectPaymentMethod = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                g.DrawString("PAYMENT TYPE: ", _bodyFontSmall, _brush, rectPaymentMethod);
                g.DrawString(Invoice.payment_source_method + " ", _bodyFontSmall, _brush, rectPaymentMethod,
                    strFormat);
                _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;
            }

            if (!string.IsNullOrEmpty(Invoice.payment_source_charge_ref)) {
                Rectangle rectPaymentRef = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                g.DrawString("REF: ", _bodyFontSmall, _brush, rectPaymentRef);
                g.DrawString(Invoice.payment_source_charge_ref + " ", _bodyFontSmall, _brush, rectPaymentRef, strFormat);
                _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;
            }

            if (!string.IsNullOrEmpty(Invoice.payment_source_last4)) {
                Rectangle rectPaymentLast4 = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                g.DrawString("CARD NUM: ", _bodyFontSmall, _brush, rectPaymentLast4);
                // Only the stored last four digits are printed, behind a fixed mask.
                g.DrawString("**** **** **** " + Invoice.payment_source_last4 + " ", _bodyFontSmall, _brush,
                    rectPaymentLast4, strFormat);
                _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;
            }

            //Membership
            if (Invoice.customer_id != 0 && Invoice.customer != null && Config.receipt_customer_info) {
                // The membership block needs a non-zero customer_id, a loaded customer and
                // receipt_customer_info. It starts after a 10-unit gap.
                _offset += 10;
                if (!string.IsNullOrEmpty(Invoice.customer.DisplayName)) {
                    Rectangle rectMembershipName = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                        (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                    g.DrawString("MEMBER NAME: ", _bodyFontSmall, _brush, rectMembershipName);
                    g.DrawString(Invoice.customer.DisplayName ?? "", _bodyFontSmall, _brush, rectMembershipName,
                        strFormat);
                    _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;
                }

                // The delivery-address phone is preferred over the customer's stored phone, and at
                // most one MEMBER TEL row is printed.
                if (!string.IsNullOrEmpty(Invoice.to_address?.PhoneNumber)) {
                    Rectangle rectMembershipTel = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                        (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                    g.DrawString("MEMBER TEL: ", _bodyFontSmall, _brush, rectMembershipTel);
                    g.DrawString(Invoice.to_address.PhoneNumber ?? "", _bodyFontSmall, _brush, rectMembershipTel,
                        strFormat);
                    _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;
                }
                else if (!string.IsNullOrEmpty(Invoice.customer.PhoneNumber)) {
                    Rectangle rectMembershipTel = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                        (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                    g.DrawString("MEMBER TEL: ", _bodyFontSmall, _brush, rectMembershipTel);
                    g.DrawString(Invoice.customer.PhoneNumber ?? "", _bodyFontSmall, _brush, rectMembershipTel,
                        strFormat);
                    _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;
                }

                // Points and credit balance always print inside the membership block, even when
                // zero.
                Rectangle rectMembershipPoints = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                g.DrawString("POINTS:", _bodyFontSmall, _brush, rectMembershipPoints);
                g.DrawString(Invoice.customer.Point.ToString(), _bodyFontSmall, _brush, rectMembershipPoints,
                    strFormat);

                _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;
                Rectangle rectMembershipBalance = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                g.DrawString("BALANCE:", _bodyFontSmall, _brush, rectMembershipBalance);
                g.DrawString(Config.currency_symbol + Invoice.customer.Credit.ToString("N"), _bodyFontSmall, _brush,
                    rectMembershipBalance, strFormat);
                _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;

                //Membership purchase history
                Rectangle rectMembershipPurchases = new Rectangle((int) (_startX + _indent), (int) (_startY + _offset),
                    (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);
                g.DrawString("PURCHASES:", _bodyFontSmall, _brush, _startX + _indent, _startY + _offset);
                _offset += g.MeasureString("MUCH", _bodyFontSmall).Height + 2;

                // Fetches the member's itemized purchases at print time. Entries with
                // available_quantity of zero or less are skipped; the rest show the wrapped name
                // on the left and x with the quantity on the right.
                var items = _purchaseHistory.GetAvailableItemizedByCustomerId(Invoice.customer_id);

                foreach (var item in items) {
                    if (item.available_quantity <= 0) continue;

                    Rectangle rectMembershipItemPurchases = new Rectangle((int) (_startX + _indent),
                        (int) (_startY + _offset),
                        (int) (280 - _indent), (int) g.MeasureString("A", _bodyFontSmall).Height);

                    var purchaseLine = _wrapper.Wrap(item.item.name, 19, _byWord);
                    g.DrawString(purchaseLine, _bodyFontSmall, _brush, rectMembershipItemPurchases);
                    g.DrawString("x" + item.available_quantity.ToString(), _bodyFontSmall, _brush,
                        rectMembershipItemPurchases, strFormat);

                    for (int i = 0; i <= purchaseLine.LinesCount(); i++) {
                        _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                    }
                }
            }

            //Print on signature
            if (Invoice.invoice_signature != null && !string.IsNullOrEmpty(Invoice.invoice_signature.img)) {
                // The image loads only if a file exists at the Location.Signature path; otherwise
                // the whole signature section, caption included, is skipped.
                var filePath = Location.Signature(Invoice.invoice_signature.img);
                if (File.Exists(filePath)) {
                    var image = Image.FromFile(Location.Signature(Invoice.invoice_signature.img));
                    // Scaled through ToolKit.ScaleImage with 270 and 86 as the target width and
                    // height before being centred on the 280-wide page.
                    var signature = ToolKit.ScaleImage(image, 270, 86);
                    _offset += 50;
                    // The +50 and -50 cancel, so y is the previous _offset minus the image height
                    // and the image's bottom edge sits at that old cursor value. _startY is not
                    // added here, unlike the text rows.
                    g.DrawImage(signature, (280 - signature.Width) / 2, _offset - signature.Height - 50, 
                        signature.Width, signature.Height);
                    _offset += 20;

                    // The rule goes 20 units below the cursor, then the caption follows.
                    g.DrawString(
                        "-----------------------------------------------",
                        _bodyFont, _brush, _startX,
                        _startY + _offset);
                    _offset += g.MeasureString("I", _bodyFont).Height + 2;
                
                    var pageWidth = 280;
                    var measure = g.MeasureString("CUSTOMER SIGNATURE", _bodyFont);
                    var left = (pageWidth - measure.Width) / 2;
                    // Drawn 8 units above the current row, so the caption sits just under the
                    // rule.
                    g.DrawString("CUSTOMER SIGNATURE", _bodyFont, _brush, left, _startY + _offset - 8);    
                }
            }

            //Create a new line
            _offset += 20;
            // The footer is wrapped to 25 after a 10-unit gap, and each line is centred
            // individually.
            if (!string.IsNullOrEmpty(Config.receipt_footer_message)) {
                _offset += 10;
                string line = _wrapper.Wrap(Config.receipt_footer_message, 25, false);
                foreach (string l in line.Split('\n')) { 
                    var pageWidth = 280;
                    var measure = g.MeasureString(l, _bodyFont);
                    var left = (pageWidth - measure.Width) / 2;
                    g.DrawString(l, _bodyFont, _brush, left, _startY + _offset);
                    _offset += g.MeasureString("MUCH", _bodyFont).Height + 2;   
                }
            }
        }

        /// <summary>
        /// Lets InvoiceLineService.Categorize turn one invoice line into the rows to print, passing
        /// receipt_print_item_remark. Each row goes through PrintLine, then the original line's
        /// discount list prints once after all of them.
        /// </summary>
        private void ProcessLine(InvoiceLine line) {
            var isPrintItemRemark = Config.receipt_print_item_remark;
            var itemLines = _invoiceLineService.Categorize(line, ObjectState.Selected, true, false, isPrintItemRemark, true);
            foreach (InvoiceLine l in itemLines) {
                PrintLine(l);
            }

            PrintDiscountList(line);
        }

        /// <summary>
        /// A null discount_list prints nothing. Each discount gives one row: name@percent% Off at
        /// the item column and the negative amount at the amount column. The cursor moves one line
        /// per discount even if the wrapped label spans more lines.
        /// </summary>
        private void PrintDiscountList(InvoiceLine line) {
            if (line.discount_list == null) {
                return;
            }

            foreach (InvoiceLineDiscount discount in line.discount_list) {
                string discountLine = $"{discount.name}@{discount.discount_percent}% Off";
                string lineWrapped = _wrapper.Wrap(discountLine, 19, false);
                g.DrawString(lineWrapped, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
                g.DrawString("-" + discount.discount_amount.ToString("N"), _bodyFont, _brush,
                    _startX + _columnGap3,
                    _startY + _offset);
                _offset += g.MeasureString("I", _bodyFont).Height + 2;
            }
        }

        /// <summary>
        /// Draws one categorised row and its sub-rows, advancing _offset after each. It reads
        /// invoice_itemized[0] for the discount, unit price, modifiers and remark, so the line must
        /// carry at least one itemized record.
        /// </summary>
        private void PrintLine(InvoiceLine line) {
            // Weight items show the weight with two decimals in the quantity column, e.g. 1.25.
            // Others show the quantity as a whole number, e.g. 3.
            if (line.item.type == ItemType.Weight) {
                g.DrawString(line.weight.ToString("N"), _bodyFont, _brush, _startX + _indent, _startY + _offset);
            }
            else {
                g.DrawString(line.quantity.ToString("N0"), _bodyFont, _brush, _startX + _indent,
                    _startY + _offset);
            }

            var lineWrapped = _wrapper.Wrap(line.item.name, 19, _byWord);
            g.DrawString(lineWrapped, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
            

            if (line.item.is_redeem) {
                g.DrawString(line.subtotal_point.ToString("0") + " pt", _bodyFont, _brush, _startX + _columnGap3,
                    _startY + _offset);
            }
            else {
                g.DrawString(line.subtotal_before_discount.ToString("N"), _bodyFont, _brush, _startX + _columnGap3,
                    _startY + _offset);
            }

            for (int i = 0; i <= lineWrapped.LinesCount(); i++) {
                _offset += g.MeasureString("I", _bodyFont).Height + 2;
            }

            // This alias row prints whenever the alias is set; receipt_disable_alias is not
            // consulted in this method.
            if (!string.IsNullOrEmpty(line.item.alias)) {
                string itemAlias = _wrapper.Wrap(line.item.alias, 19, _byWord);
                g.DrawString(itemAlias, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
                for (int i = 0; i <= itemAlias.LinesCount(); i++) {
                    _offset += g.MeasureString("I", _bodyFont).Height + 2;
                }
            }

      
            // The first itemized record alone decides whether a discount row appears and whether
            // it is flat or a percentage. The printed amount sums discount_amount over all records
            // with default formatting, so three records of 1.5 print -4.5.
            if ((line.invoice_itemized[0]?.discount_amount > 0 || line.invoice_itemized[0]?.discount_percent > 0)) {
                if (line.invoice_itemized[0].discount_calc_type == CalcType.FixedAmount) {
                    string lineRemisExp = "Flat Disc.";
                    g.DrawString(lineRemisExp, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
                    g.DrawString("-" + line.invoice_itemized.Sum(x => x.discount_amount).ToString(), _bodyFont, _brush,
                        _startX + _columnGap3,
                        _startY + _offset);
                    _offset += g.MeasureString("I", _bodyFont).Height + 2;
                }
                else if (line.invoice_itemized[0].discount_calc_type == CalcType.Percentage) {
                    string lineCustomDisc = $"{line.invoice_itemized[0].discount_percent}% Off";
                    g.DrawString(lineCustomDisc, _bodyFont, _brush, _startX + _columnGap1, _startY + _offset);
                    g.DrawString("-" + line.invoice_itemized.Sum(x => x.discount_amount).ToString(), _bodyFont, _brush,
                        _startX + _columnGap3,
                        _startY + _offset);
                    _offset += g.MeasureString("I", _bodyFont).Height + 2;
                }
            }

            // Weight items show weight X unit_price, e.g. ( 1.25 X 8.00 ). Non-weight lines with
            // quantity above 1 show the quantity and the first record's actual_price. Redeem items
            // show neither breakdown.
            if (line.item.type == ItemType.Weight && !line.item.is_redeem) {
                g.DrawString("( " + line.weight.ToString("N") + " X " + line.invoice_itemized[0].unit_price.ToString("N") + " )", _bodyFont, _brush,
                    _startX + _columnGap1 + 30, _startY + _offset);
                _offset += g.MeasureString("I", _bodyFont).Height + 2;
            }
            else if (line.quantity > 1 && !line.item.is_redeem) {
                g.DrawString("( " + line.quantity.ToString("N") + " X " + line.invoice_itemized[0].actual_price + " )",
                    _bodyFont, _brush,
                    _startX + _columnGap1 + 30, _startY + _offset);
                _offset += g.MeasureString("I", _bodyFont).Height + 2;
            }


            if (!line.item.discountable) {
                if (!line.item.discountable_member || Invoice.customer_id == 0) {
                    if (Config.receipt_no_discount) {
                        g.DrawString("NON-DISC.", _bodyFontSmall, _brush, _startX + _columnGap1, _startY + _offset);
                        _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
                    }
                }
            }

            if (line.item.is_tax_exempt) {
                g.DrawString("TAX EXEMPTED", _bodyFontSmall, _brush, _startX + _columnGap1, _startY + _offset);
                _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
            }

            if (line.is_take_out || line.item.is_service_charge_exempt) {
                g.DrawString("S.C. EXEMPTED", _bodyFontSmall, _brush, _startX + _columnGap1, _startY + _offset);
                _offset += g.MeasureString("I", _bodyFontSmall).Height + 2;
            }
            // Only modifiers with is_print set are listed. Free ones show as [name] and priced
            // ones as [name+symbol+price]; if none is printable, no row appears.
            if (line.invoice_itemized[0].invoice_itemized_modifier != null && line.invoice_itemized[0].invoice_itemized_modifier.Count > 0) {
                var modifiers = line.invoice_itemized[0].invoice_itemized_modifier.Where(x=>x.item_modifier.is_print).ToList();
                if (modifiers != null && modifiers.Count>0) {
                    string fullLine = string.Empty;
                    // With receipt_modifier_newline, each modifier ends with Environment.NewLine
                    // and the cursor advances LinesCount() small lines, using a strict bound.
                    // Otherwise the modifiers are concatenated, wrapped to 24, and the loop runs
                    // LinesCount() + 1 times.
                    if (Config.receipt_modifier_newline) {
                        foreach (var modifier in modifiers) {
                            if (modifier.item_modifier.price == 0) {
                                fullLine += $"[{modifier.item_modifier.name}]" + Environment.NewLine;
                            }
                            else {
                                fullLine +=
                                    $"[{modifier.item_modifier.name}+{Config.currency_symbol}{modifier.item_modifier.price}]" +
                                    Environment.NewLine;
                            }
                        }

                        g.DrawString(fullLine, _bodyFontSmall, _brush, _startX + _columnGap1, _startY + _offset);

                        for (int i = 0; i < fullLine.LinesCount(); i++) {
                            _offset += g.MeasureString("I", _bodyFontSmall).Height;
                        }
                    }
                    else {
                        foreach (var modifier in modifiers) {
                            if (modifier.item_modifier.price == 0) {
                                fullLine += $"[{modifier.item_modifier.name}]";
                            }
                            else {
                                fullLine +=
                                    $"[{modifier.item_modifier.name}+{Config.currency_symbol}{modifier.item_modifier.price}]";
                            }
                        }

                        string splitedLine = _wrapper.Wrap(fullLine, 24, false);
                        g.DrawString(splitedLine, _bodyFontSmall, _brush, _startX + _columnGap1, _startY + _offset);

                        for (int i = 0; i <= splitedLine.LinesCount(); i++) {
                            _offset += g.MeasureString("I", _bodyFontSmall).Height;
                        }    
                    }
                }
            }

            // This check reads the global AppDb.config, while ProcessLine passes
            // Config.receipt_print_item_remark to Categorize. The first record's remark is wrapped
            // to 24 in the small font, with no +2 gap per line.
            if (AppDb.config.receipt_print_item_remark) {
                if (!string.IsNullOrEmpty(line.invoice_itemized[0].remark)) {
                    var remark = _wrapper.Wrap(line.invoice_itemized[0].remark, 24, false);
                    g.DrawString(remark, _bodyFontSmall, _brush, _startX + _columnGap1, _startY + _offset);

                    for (int i = 0; i <= remark.LinesCount(); i++) {
                        _offset += g.MeasureString("I", _bodyFontSmall).Height;
                    }
                }
            }
        }
    }
}
