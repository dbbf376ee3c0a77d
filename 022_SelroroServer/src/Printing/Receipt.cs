/*
 * Draws one invoice as a narrow receipt and sends it to a named printer with System.Drawing
 * printing. print builds a PrintDocument and pdoc_PrintPage draws the whole receipt on one very
 * tall page: header, banners, order details, item table, totals, payment data, member data and
 * footer. Every section draws at startY + Offset and then adds its own measured height to Offset,
 * so sections depend on running in the order written. Combo and meal lines are laid out inline;
 * every other line goes through ProcessLine, which splits it with InvoiceLineService and draws the
 * pieces with PrintLine and PrintDiscountList. Callers set invoice and config before print; most
 * feature flags come from the global AppDb.config.
 */
using Flurl.Http;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Selroro.Identity;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Extensions;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.User;
using Selroro.Server.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Net.Http;
using Action = Selroro.Server.Domain.Enum.Action;
using Status = Selroro.Server.Domain.Enum.Status;

using Sentry;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Interfaces;

namespace Selroro.Server.Printing
{
    /// <summary>
    /// An instance keeps mutable drawing state (g, Offset, column positions) that pdoc_PrintPage
    /// sets and its helpers read and advance. ProcessLine, PrintLine and PrintDiscountList
    /// therefore only work while pdoc_PrintPage is running, after it has set g and reset the
    /// cursor.
    /// </summary>
    public class Receipt
    {
        /// <summary>
        /// Dependencies stored by the constructor: tables give the dine-in and take-away table
        /// names, users give the employee name, StringWrapper wraps every multi-line text,
        /// InvoiceLineService splits lines in ProcessLine, and the purchase-history service lists
        /// the member's remaining purchases.
        /// </summary>
        private readonly TableService _tableService;
        private readonly UserService _userService;
        private readonly IdentityService _identityService;
        private readonly StringWrapper _stringWrapper;
        private readonly InvoiceLineService _invoiceLineService;
        private readonly CustomerPurchaseHistoryService _purchaseHistory;

        /// <summary>
        /// PaperSize takes hundredths of an inch, so the page is 2.8 inches wide. The very large
        /// height lets a receipt of any length fit on one page. pdoc_width is also the reference
        /// width for all centring, as x = (280 - text width) / 2.
        /// </summary>
        const int pdoc_height = 999999;
        const int pdoc_width = 280;

        /// <summary>
        /// Graphics of the page being printed, assigned at the start of pdoc_PrintPage and shared
        /// with the helper methods, which draw on it without receiving it as a parameter.
        /// </summary>
        private Graphics g;

        /// <summary>
        /// Must be set before print; pdoc_PrintPage dereferences it throughout without a null
        /// check, and any exception thrown while drawing ends up in the catch in print.
        /// </summary>
        public Invoice invoice { get; set; }
        /// <summary>
        /// Supplies company name, address, telephone, tax number, currency symbol and footer text.
        /// Switches such as tax-invoice, alias and deposit handling are read from AppDb.config
        /// instead, and a few labels (alias, currency in multi-payment rows) come from there too.
        /// </summary>
        public ConfigModel config { get; set; }

        /// <summary>
        /// Layout cursor: startX and startY are the page origin, both reset to 0 per page. Offset
        /// is the running y position below startY. indent is the left margin, and the three
        /// columnGap values are x positions used by the item table.
        /// </summary>
        private int startX;
        private int startY;
        private float Offset;
        private float indent;
        private float columnGap1;
        private float columnGap2;
        private float columnGap3;

        /// <summary>
        /// Read once per instance from the global config and passed as the third argument of Wrap
        /// for item names, aliases, address, telephone and coupon names.
        /// </summary>
        readonly bool BY_WORD = AppDb.config.receipt_by_word;
        readonly SolidBrush brush = new(Color.Black);

        /// <summary>
        /// Static, so the face name is fixed when the type is first used; a later change to
        /// receipt_font does not reach new instances. A null or empty setting falls back to Courier
        /// New.
        /// </summary>
        static readonly string FONT = string.IsNullOrEmpty(AppDb.config.receipt_font) ? "Courier New" : AppDb.config.receipt_font;  

        /// <summary>
        /// Each font is a base point size passed through PrintUtils.GetFontSize with the configured
        /// ratio. These are instance fields, so a ratio change applies to every Receipt created
        /// afterwards.
        /// </summary>
        readonly Font body_font_small = new(FONT, (float)PrintUtils.GetFontSize(8, AppDb.config.receipt_font_size_ratio));
        readonly Font BODY_FONT_11 = new(FONT, (float)PrintUtils.GetFontSize(11, AppDb.config.receipt_font_size_ratio));
        readonly Font BODY_FONT_11_BOLD = new(FONT, (float)PrintUtils.GetFontSize(11, AppDb.config.receipt_font_size_ratio), FontStyle.Bold);
        readonly Font body_font = new(FONT, (float)PrintUtils.GetFontSize(10, AppDb.config.receipt_font_size_ratio));
        readonly Font body_font_bold = new(FONT, (float)PrintUtils.GetFontSize(10, AppDb.config.receipt_font_size_ratio), FontStyle.Bold);
        readonly Font title_font = new(FONT, (float)PrintUtils.GetFontSize(14, AppDb.config.receipt_font_size_ratio), FontStyle.Bold);
        readonly Font subtitle_font = new(FONT, (float)PrintUtils.GetFontSize(13, AppDb.config.receipt_font_size_ratio), FontStyle.Bold);
        readonly Font font_20 = new(FONT, (float)PrintUtils.GetFontSize(20, AppDb.config.receipt_font_size_ratio), FontStyle.Bold);
        /// <summary>
        /// Built from base size 22, not 30; it is the largest font here and is used for the
        /// delivery short id and the call number.
        /// </summary>
        readonly Font font_30 = new(FONT, (float)PrintUtils.GetFontSize(22, AppDb.config.receipt_font_size_ratio), FontStyle.Bold);

        /// <summary>
        /// Only stores the dependencies; fonts and the BY_WORD flag come from field initializers,
        /// and no drawing state is prepared until pdoc_PrintPage runs.
        /// </summary>
        public Receipt(TableService tableService, UserService userService, IdentityService identityService, StringWrapper stringWrapper, InvoiceLineService invoiceLineService, CustomerPurchaseHistoryService purchaseHistory)
        {
            _tableService = tableService;
            _userService = userService;
            _identityService = identityService;
            _stringWrapper = stringWrapper;
            _invoiceLineService = invoiceLineService;
            _purchaseHistory = purchaseHistory;
        }

        /// <summary>
        /// Builds a PrintDocument for the named printer, sets the custom paper size and attaches
        /// pdoc_PrintPage as the page handler, then calls Print, which runs the handler. Any
        /// exception, including one thrown while drawing, is reported with
        /// SentrySdk.CaptureException and not rethrown, so the caller gets no signal that printing
        /// failed.
        /// </summary>
        public void print(string printer_name)
        {
            try
            {
                PrintDocument p = new();
                // The paper size goes onto the printer's default page settings, so each page the
                // document raises uses 280 by 999999.
                PaperSize ps = new("Custom", pdoc_width, pdoc_height);
                p.PrinterSettings.DefaultPageSettings.PaperSize = ps;
                p.PrinterSettings.PrinterName = printer_name;
                // The handler never sets HasMorePages, which defaults to false, so the event fires
                // once and the whole receipt must fit on that single page.
                p.PrintPage += new PrintPageEventHandler(pdoc_PrintPage);
                p.Print();
            } 
            catch (Exception ex)
            {
                // Capturing here keeps the failure out of the caller; a bad printer name and a
                // null invoice field both end at this line.
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Draws the full receipt in one pass. Section order: company header (skipped in
        /// check-print mode), receipt title, NOT PAID BILL or VOID banner, delivery id or call
        /// number, delivery address, remark, invoice number, order details, item table, payments,
        /// totals, tender and change, card data, member block, footer. To add a section, draw at
        /// startY + Offset and then add its height, or it will overlap the next one.
        /// </summary>
        void pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Far alignment used with a rectangle spanning the page width, so a label drawn
            // without it and a value drawn with it share one row: label at the left margin, value
            // at the right edge.
            StringFormat drawFormatRight = new StringFormat();
            drawFormatRight.Alignment = StringAlignment.Far;

            g = e.Graphics;
            // These fields live on the instance, so they are reset on every page event; otherwise
            // a second print with the same instance would start where the previous receipt ended.
            this.startX = 0;
            this.startY = 0;
            this.Offset = 20;
            this.indent = 5;
            // Column positions with indent 5: columnGap1 = 40 + 5 = 45 is the item-name column,
            // columnGap2 = 130 + 45 = 175, and columnGap3 = 35 + 175 + 8 = 218 is the amount
            // column. Quantities are drawn at the indent, x = 5.
            this.columnGap1 = 40 + this.indent;
            this.columnGap2 = 130 + this.columnGap1;
            this.columnGap3 = 35 + this.columnGap2 + 8;

            // Check-print mode needs both a CheckPrint action and the check_print_not_paid_bill
            // option. It skips the company header and receipt title and adds the inverted NOT PAID
            // BILL banner.
            bool check_print_mode = invoice.action == Action.InvoiceAction.CheckPrint && AppDb.config.check_print_not_paid_bill;

            if (!check_print_mode)
            {
                // With a logo, the logo is drawn centred and the company name uses body_font
                // wrapped at 25. Without one, the name uses the larger title_font wrapped at 20.
                if (AppDb.logo != null)
                {
                    // Draws a clone of the shared AppDb.logo rather than the shared image object
                    // itself.
                    var logo = (Image)AppDb.logo.Clone();
                    Image image = logo;

                    // The logo starts 10 units above the default cursor: Offset goes from 20 to
                    // 10. The image is centred as (280 - width) / 2, so a 200-wide logo sits at x
                    // = 40. The cursor then moves past the image height plus 2.
                    Offset += -10;
                    g.DrawImage(image, (pdoc_width - image.Width) / 2, startY + Offset, image.Width, image.Height);
                    Offset += 2 + image.Height;

                    // The name is upper-cased before wrapping, and the wrapped text is split on
                    // '\n' so that each piece can be measured and centred on its own.
                    var name = _stringWrapper.Wrap(config.company_name.ToUpper(), 25, true);
                    string[] paragraphsPrint = name.Split('\n');

                    // Each wrapped piece is centred separately, x = (280 - measured width) / 2.
                    // The cursor advances by the height of a single "I", so every header line gets
                    // the same pitch whatever glyphs it holds.
                    foreach (var para in paragraphsPrint)
                    {
                        float width = pdoc_width;
                        SizeF stringSize = new SizeF();
                        stringSize = g.MeasureString(para, body_font);
                        float x = (width - stringSize.Width) / 2;

                        g.DrawString(para.ToUpper(), body_font, brush, x, startY + Offset);
                        Offset += g.MeasureString("I", body_font).Height;
                    }

                    // The alias block is skipped when the alias is null, empty or only whitespace;
                    // the null-conditional Trim makes a null alias count as empty.
                    if (!string.IsNullOrEmpty(AppDb.config.company_name_alias?.Trim()))
                    {
                        var name_alias = _stringWrapper.Wrap(config.company_name_alias?.ToUpper(), 25, true);
                        string[] paragraphsPrint_alias = name_alias.Split('\n');

                        foreach (var para in paragraphsPrint_alias)
                        {
                            float width = pdoc_width;
                            SizeF stringSize = new SizeF();
                            stringSize = g.MeasureString(para, body_font);
                            float x = (width - stringSize.Width) / 2;

                            g.DrawString(para.ToUpper(), body_font, brush, x, startY + Offset);
                            Offset += g.MeasureString("I", body_font).Height;
                        }
                    }
                }
                else
                {
                    // startY is already 0 from the reset above. Without a logo the header begins
                    // at the default cursor of 20 instead of 10.
                    startY = 0;
                    var name = _stringWrapper.Wrap(config.company_name, 20, true);
                    string[] paragraphsPrint = name.Split('\n');

                    foreach (var para in paragraphsPrint)
                    {
                        float width = pdoc_width;
                        SizeF stringSize = new SizeF();
                        stringSize = g.MeasureString(para, title_font);
                        float x = (width - stringSize.Width) / 2;

                        g.DrawString(para.ToUpper(), title_font, brush, x, startY + Offset);
                        Offset += g.MeasureString("I", title_font).Height;

                    }

                    // Same alias rule as the logo branch: null, empty or whitespace aliases print
                    // nothing, others are upper-cased, wrapped at 25 and centred line by line in
                    // body_font.
                    if (AppDb.config.company_name_alias != null)
                    {
                        var name_alias = AppDb.config.company_name_alias;
                        if (!string.IsNullOrEmpty(name_alias.Trim()))
                        {
                            var name_alias_formatted = _stringWrapper.Wrap(name_alias.ToUpper(), 25, true);
                            string[] paragraphsPrint_alias = name_alias_formatted.Split('\n');

                            foreach (var para in paragraphsPrint_alias)
                            {
                                float width = pdoc_width;
                                SizeF stringSize = new SizeF();
                                stringSize = g.MeasureString(para, body_font);
                                float x = (width - stringSize.Width) / 2;

                                g.DrawString(para.ToUpper(), body_font, brush, x, startY + Offset);
                                Offset += g.MeasureString("I", body_font).Height;
                            }
                        }
                    }
                }

                // Address lines are wrapped at 25 with the BY_WORD flag, then centred one by one
                // and upper-cased when drawn.
                string receiptheadprint = _stringWrapper.Wrap(config.company_address, 25, this.BY_WORD);
                string[] paragraphreceiptheadPrint = receiptheadprint.Split('\n');
                foreach (var para in paragraphreceiptheadPrint)
                {
                    float width = pdoc_width;
                    SizeF stringSize = new SizeF();
                    stringSize = g.MeasureString(para, body_font);
                    float x = (width - stringSize.Width) / 2;

                    g.DrawString(para.ToUpper(), body_font, brush, x, startY + Offset);
                    Offset += g.MeasureString("I", body_font).Height;
                }

                // "TEL: " is prefixed once to the whole wrapped text. Centring measures only "TEL:
                // " plus the first wrapped line, so any later lines begin at that same x.
                string contactprint = _stringWrapper.Wrap(config.company_tel, 25, this.BY_WORD);
                if (!string.IsNullOrEmpty(contactprint))
                {
                    float width = pdoc_width;
                    SizeF stringSize = new SizeF();
                    string contactPrintfirstPart = contactprint.Split('\n')[0];
                    stringSize = g.MeasureString("TEL: " + contactPrintfirstPart, body_font);
                    float x = (width - stringSize.Width) / 2;

                    g.DrawString("TEL: " + contactprint, body_font, brush, x, startY + Offset);
                }
                // This advance sits outside the emptiness check, so it runs even without a
                // telephone number. It moves down one line pitch per counted line plus one; for
                // example, a count of 1 moves two lines.
                for (int i = 0; i <= ToolKit.LinesCount(contactprint); i++)
                    Offset += g.MeasureString("I", body_font).Height;

                // company_tax_reg_no must not be null, because Trim is called on it directly; a
                // blank value skips the GST line. The advance uses the height of the registration
                // text plus 2.
                if (!string.IsNullOrEmpty(config.company_tax_reg_no.Trim()))
                {
                    float width = pdoc_width;
                    SizeF stringSize = new SizeF();
                    stringSize = g.MeasureString("GST REG NO. " + config.company_tax_reg_no.ToUpper(), body_font);
                    float x = (width - stringSize.Width) / 2;

                    g.DrawString("GST REG NO. " + config.company_tax_reg_no.ToUpper(), body_font, brush, x, startY + Offset);
                    Offset += g.MeasureString(config.company_tax_reg_no, body_font).Height + 2;
                }
            }
            else
            {
                startY = 0;
            }

            // The title from receipt_name_type prints when a tax registration number exists or
            // receipt_tax_invoice is on, but never in check-print mode. receipt_name_type must be
            // non-null, because ToUpper is called on it.
            if (!string.IsNullOrEmpty(config.company_tax_reg_no.Trim()) || AppDb.config.receipt_tax_invoice)
            {
                if (!check_print_mode)
                {
                    float width4 = pdoc_width;
                    SizeF stringSize4 = new SizeF();
                    stringSize4 = g.MeasureString(AppDb.config.receipt_name_type.ToUpper(), body_font);
                    float x4 = (width4 - stringSize4.Width) / 2;

                    g.DrawString(AppDb.config.receipt_name_type.ToUpper(), body_font, brush, x4, startY + Offset);
                    Offset += g.MeasureString(config.company_tax_reg_no, body_font).Height + 2;
                }
            }

            // The banner is inverted. A black rectangle as wide as the text and one title-font
            // line high is filled first, then the text is drawn over it in white. Reversing the
            // two calls would hide the text.
            if (check_print_mode)
            {
                float width7 = pdoc_width;
                SizeF stringSize7 = new SizeF();
                stringSize7 = g.MeasureString("NOT PAID BILL", title_font);
                float x7 = (width7 - stringSize7.Width) / 2;

                // The rectangle height is truncated to int, while the text height used for the
                // advance below is not.
                g.FillRectangle(new SolidBrush(Color.Black), x7, startY + Offset, g.MeasureString("NOT PAID BILL", title_font).Width, (int)g.MeasureString("A", title_font).Height);
                g.DrawString("NOT PAID BILL", title_font, new SolidBrush(Color.White), x7, startY + Offset);
                Offset += g.MeasureString("NOT PAID BILL", title_font).Height + 2;
            }

            // VOID prints only when both the current action and the stored status are Void.
            if (invoice.action == Action.InvoiceAction.Void && invoice.status == Status.InvoiceStatus.Void)
            {
                float width5 = pdoc_width;
                SizeF stringSize5 = new SizeF();
                stringSize5 = g.MeasureString("VOID", font_20);
                float x5 = (width5 - stringSize5.Width) / 2;

                g.DrawString("VOID", font_20, brush, x5, startY + Offset);
                Offset += g.MeasureString("VOID", font_20).Height + 2;
            }

            // An extra 10-unit gap separates the header from the order section.
            Offset += 10;
            // left1 = 120 + 5 = 125 is the x position of values in the label/value rows that
            // follow: table, employee, pax, and the open and close times.
            var left1 = 120 + indent;

            // Delivery invoices show the platform short id in the largest font, and other invoice
            // types show call_num when it is positive, so the two never both print. A delivery
            // invoice without a short id shows neither.
            if (invoice.type == Domain.Types.InvoiceType.Delivery)
            {
                if (!string.IsNullOrEmpty(invoice?.etc?.delivery_platform_short_id))
                {
                    float width = pdoc_width;
                    SizeF stringSize = new SizeF();
                    stringSize = g.MeasureString(invoice?.etc?.delivery_platform_short_id.ToUpper(), font_30);
                    float x = (width - stringSize.Width) / 2;

                    g.DrawString(invoice?.etc?.delivery_platform_short_id.ToUpper(), font_30, brush, x, startY + Offset);
                    Offset += g.MeasureString("I", font_30).Height;
                }
            }

            // Unlike every other font, this size is taken straight from receipt_invoice_no_font,
            // without GetFontSize scaling.
            Font invoice_num_font = new Font(FONT, (float)AppDb.config.receipt_invoice_no_font);

            if (invoice.type != Domain.Types.InvoiceType.Delivery)
            {
                // A call number of zero or below is treated as absent and prints nothing.
                if (invoice.call_num > 0)
                {
                    float width3 = pdoc_width;
                    SizeF stringSize3 = new SizeF();
                    stringSize3 = g.MeasureString(invoice.call_num.ToString().ToUpper(), font_30);
                    float x3 = (width3 - stringSize3.Width) / 2;

                    g.DrawString(invoice.call_num.ToString().ToUpper(), font_30, brush, x3, startY + Offset);
                    Offset += g.MeasureString("I", font_30).Height;
                }
            }

            if (invoice.type == InvoiceType.Delivery)
            {
                // The delivery block needs a non-empty Address1. After the title-font "DELIVERY
                // TO:" heading, each detail line is drawn 30 units further in than the margin.
                if (!string.IsNullOrEmpty(invoice.to_address?.Address1))
                {
                    Rectangle rect1 = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", title_font).Height);

                    g.DrawString("DELIVERY TO: ", title_font, brush, rect1);
                    Offset += g.MeasureString("MUCH", title_font).Height + 2;

                    if (!string.IsNullOrEmpty(invoice.to_address?.Address1) ||
                        !string.IsNullOrEmpty(invoice.to_address?.Address2) ||
                        !string.IsNullOrEmpty(invoice.to_address?.Postcode))
                    {
                        // Address1, Address2 and Postcode are joined with single spaces, wrapped
                        // at 18 and drawn as one multi-line string. The loop reserves one
                        // title-font line pitch plus 2 per counted line plus one.
                        var map_path = _stringWrapper.Wrap($"{invoice.to_address?.Address1} {invoice.to_address?.Address2} {invoice.to_address?.Postcode}", 18, false);

                        g.DrawString(map_path, title_font, brush, startX + indent + 30, startY + Offset);

                        for (int i = 0; i <= ToolKit.LinesCount(map_path); i++)
                            Offset += g.MeasureString("I", title_font).Height + 2;
                    }

                    // Name and phone each take one line. The phone is formatted by
                    // PhoneNumberUtils and falls back to an empty string when that returns null.
                    if (!string.IsNullOrEmpty(invoice.to_address?.Name))
                    {
                        g.DrawString(invoice.to_address?.Name ?? "", title_font, brush, startX + indent + 30, startY + Offset);
                        Offset += g.MeasureString("MUCH", title_font).Height + 2;
                    }

                    if (!string.IsNullOrEmpty(invoice.to_address?.PhoneNumber))
                    {
                        g.DrawString(PhoneNumberUtils.GetPhoneNumber(invoice.to_address.PhoneNumber) ?? "", title_font, brush, startX + indent + 30, startY + Offset);
                        Offset += g.MeasureString("MUCH", title_font).Height + 2;
                    }
                }
            }

            // A whitespace-only remark is skipped. Otherwise it is trimmed, prefixed with "NOTE:
            // ", wrapped at 31 and drawn as one multi-line string whose height the loop then
            // reserves.
            if (!string.IsNullOrEmpty(invoice?.remark?.Trim()))
            {
                Offset += 10;

                var dn_remark = _stringWrapper.Wrap("NOTE: " + invoice?.remark?.Trim(), 31, false);

                g.DrawString(dn_remark, body_font, brush, startX + indent, startY + Offset);

                for (int i = 0; i <= ToolKit.LinesCount(dn_remark); i++)
                    Offset += g.MeasureString("I", body_font).Height + 2;
            }

            // The invoice reference is always printed, prefixed with "#", in the configured
            // invoice-number font.
            g.DrawString("#" + invoice.ref_id, invoice_num_font, brush, startX + indent, startY + Offset);
            Offset += g.MeasureString("LUONG", invoice_num_font).Height + 2;

            if (AppDb.config.receipt_no_waiting)
            {
                // Prints the last three characters of ref_id in font_20; for example, ABC1042
                // gives 042. ref_id must have at least three characters, or Substring throws and
                // the exception ends the page and reaches the catch in print.
                g.DrawString(invoice.ref_id.Substring(invoice.ref_id.Length - 3) ?? "", font_20, brush, startX + indent, startY + Offset);
                Offset += g.MeasureString("LUONG", font_20).Height + 2;
            }

            if (invoice.type == InvoiceType.DineIn)
            {
                // The dine-in table row is left out when variant is 2. Its label comes from
                // floor_plan_table_name and its value from the table service by table_id.
                if (AppDb.config.variant != 2)
                { 
                    g.DrawString(AppDb.config.floor_plan_table_name.ToUpper() + ": ", title_font, brush, startX + indent, startY + Offset);
                    g.DrawString(_tableService.Read(invoice.table_id).name, title_font, brush, startX + left1, startY + Offset);
                    Offset += g.MeasureString("LUONG", title_font).Height + 2;
                }
            }

            // The employee row appears only when the user exists; Exist is called with false as
            // its second argument before Read fetches the name.
            if (_userService.Exist(invoice.user_id, false))
            {
                g.DrawString("EMPLOYEE:", body_font, brush, startX + indent, startY + Offset);
                g.DrawString(_userService.Read(invoice.user_id).name, body_font, brush, startX + left1, startY + Offset);
                Offset += g.MeasureString("LUONG", body_font).Height + 2;
            }

            // Zero pax prints nothing; any other value, including a negative one, prints as is.
            if (invoice.pax != 0)
            {
                g.DrawString("PAX:", body_font, brush, startX + indent, startY + Offset);
                g.DrawString(invoice.pax.ToString(), body_font, brush, startX + left1, startY + Offset);
                Offset += g.MeasureString("LUONG", body_font).Height + 2;
            }

            // Child pax and take-away are alternatives in one if/else chain. A take-away invoice
            // whose child pax row prints does not get the take-away table row.
            if (invoice.child_pax > 0 && AppDb.config.pax_detail)
            {
                g.DrawString("CHILD PAX:", body_font, brush, startX + indent, startY + Offset);
                g.DrawString(invoice.child_pax.ToString(), body_font, brush, startX + left1, startY + Offset);
                Offset += g.MeasureString("LUONG", body_font).Height + 2;
            }
            else if (invoice.type == InvoiceType.Takeaway)
            {
                g.DrawString("TAKE-AWAY: ", body_font, brush, startX + indent, startY + Offset);
                g.DrawString(_tableService.Read(invoice.table_id).name, title_font, brush, startX + left1, startY + Offset);
                Offset += g.MeasureString("LUONG", title_font).Height + 2;
            }

            // The open time is always printed. Convert.ToDateTime turns the stored value into a
            // DateTime, formatted as two-digit day, month and year followed by 24-hour time with
            // seconds.
            g.DrawString("OPEN:", body_font, brush, startX + indent, startY + Offset);
            g.DrawString(Convert.ToDateTime(invoice.datetime_open).ToString("dd/MM/yy HH:mm:ss"), body_font, brush, startX + left1, startY + Offset);
            Offset += g.MeasureString("THI", body_font).Height + 2;

            // Check prints show no close time. Voids print the recorded datetime_close, and every
            // other action prints the clock time at the moment of printing.
            if (invoice.action != Action.InvoiceAction.CheckPrint)
            {
                g.DrawString("CLOSE:", body_font, brush, startX + indent, startY + Offset);
                if (invoice.action == Action.InvoiceAction.Void)
                {
                    g.DrawString(Convert.ToDateTime(invoice.datetime_close).ToString("dd/MM/yy HH:mm:ss"), body_font, brush, startX + left1, startY + Offset);
                }
                else
                {
                    g.DrawString(DateTime.Now.ToString("dd/MM/yy HH:mm:ss"), body_font, brush, startX + left1, startY + Offset);
                }
                Offset += g.MeasureString("THI", body_font).Height + 2;
            }

            // The divider is a fixed run of dashes drawn from x = 0, not from the indent.
            g.DrawString("-----------------------------------------------", body_font, brush, startX, startY + Offset);

            Offset += g.MeasureString("KIM", body_font).Height + 2;
            // Table header at x = 5, 45 and 218, matching the columns used by every item row
            // below.
            g.DrawString("QTY", body_font, brush, startX + indent, startY + Offset);
            g.DrawString("ITM", body_font, brush, startX + columnGap1, startY + Offset);
            g.DrawString("AMT", body_font, brush, startX + columnGap3, startY + Offset);

            Offset += g.MeasureString("I", body_font).Height + 2;

            // Only lines whose item has is_print set appear. Combo and Meal items are laid out
            // inline here, and every other type goes through ProcessLine. line.item is cast to
            // ItemEntity in each branch, so items must be of that type.
            foreach (var line in this.invoice.invoice_line.Where(x => x.item.is_print))
            {
                // A combo always shows quantity 1 and its name. A redeemed combo shows
                // subtotal_point in the amount column; any other combo shows the money subtotal.
                if (((ItemEntity)line.item).type == ItemType.Combo)
                {
                    g.DrawString("1", body_font, brush, startX + indent, startY + Offset);

                    // Print Item Name
                    var print_name = _stringWrapper.Wrap(((ItemEntity)line.item).name, 19, this.BY_WORD);
                    g.DrawString(print_name, body_font, brush, startX + columnGap1, startY + Offset);


                    // Print Item Subtotal
                    if (line.item.is_redeem)
                    {
                        // Points are formatted without decimals, so 150.0 prints as "150 pt".
                        g.DrawString(line.subtotal_point.ToString("0") + " pt", body_font, brush, startX + columnGap3, startY + Offset);
                    }
                    else
                    {
                        var item_name = _stringWrapper.Wrap(((ItemEntity)line.item).name, 19, this.BY_WORD);
                        g.DrawString(item_name, body_font, brush, startX + columnGap1, startY + Offset);

                        // Name and price columns are measured from the same starting Offset.
                        // offsetPos is the bottom of the wrapped name and offsetPosSub the bottom
                        // of the one or two price lines, and the row ends at whichever is lower.
                        // For example, a name taking three pitches wins over a two-line struck-out
                        // price.
                        var offsetPos = Offset;
                        for (int i = 0; i <= ToolKit.LinesCount(item_name); i++)
                            offsetPos += g.MeasureString("I", body_font).Height + 2;

                        var offsetPosSub = Offset;
                        // When the line is discounted and receipt_print_original_price is on, the
                        // pre-discount amount is drawn first and struck through, and the
                        // discounted subtotal follows on the next line. Otherwise only the
                        // subtotal is drawn.
                        if(line.subtotal != line.subtotal_before_discount && AppDb.config.receipt_print_original_price)
                        {
                            var before_disc = line.subtotal_before_discount.ToString("N");
                            var stringSize = g.MeasureString(before_disc, body_font);
                            var lineWidth = stringSize.Width;
                            g.DrawString(before_disc, body_font, brush, startX + columnGap3, startY + offsetPosSub);
                            g.DrawLine(new Pen(Color.Black, 1), new Point((int)(startX + columnGap3), (int)(startY + offsetPosSub + g.MeasureString("I", body_font).Height / 2 - 1)), new Point((int)(startX + columnGap3 + lineWidth), (int)(startY + offsetPosSub + g.MeasureString("I", body_font).Height / 2 - 1)));
                            // Heights are truncated to int in the price column but not in the name
                            // column, so each price line steps by the whole part of the text
                            // height plus 2.
                            offsetPosSub += (int)g.MeasureString("I", body_font).Height + 2;

                            g.DrawString(line.subtotal.ToString("N"), body_font, brush, startX + columnGap3, startY + offsetPosSub);
                            offsetPosSub += (int)g.MeasureString("I", body_font).Height + 2;
                        }
                        else
                        {
                            g.DrawString(line.subtotal.ToString("N"), body_font, brush, startX + columnGap3, startY + offsetPosSub);
                            offsetPosSub += (int)g.MeasureString("I", body_font).Height + 2;
                        }

                        // Taking the maximum keeps the next row clear of whichever column ran
                        // deeper.
                        Offset = Math.Max(offsetPos, offsetPosSub);
                    }

                    // The alias is drawn under the name unless receipt_disable_alias is set, and
                    // then reserves its own counted lines.
                    if (!string.IsNullOrEmpty(((ItemEntity)line.item).alias) && !AppDb.config.receipt_disable_alias)
                    {
                        var alias = _stringWrapper.Wrap(((ItemEntity)line.item).alias, 19, this.BY_WORD);
                        g.DrawString(alias, body_font, brush, startX + columnGap1, startY + Offset);

                        for (int i = 0; i <= ToolKit.LinesCount(alias); i++)
                            Offset += g.MeasureString("I", body_font).Height + 2;

                    }

                    // Per-line discount note, shown only for non-redeemed lines whose subtotal
                    // differs from the pre-discount subtotal. Any other calc type, or a zero
                    // amount or percent, prints nothing.
                    if (!line.item.is_redeem && line.subtotal != line.subtotal_before_discount)
                    {
                        if(line.discount_amount > 0 && line.discount_calc_type == CalcType.FixedAmount)
                        {
                            // The "0.##" format drops trailing zeros, so 2.50 prints as "$2.5 Off"
                            // and 10 as "$10 Off". The dollar sign is literal, not
                            // config.currency_symbol.
                            var disc_amount = line.discount_amount.ToString("0.##");
                            g.DrawString($"${disc_amount} Off", body_font, brush, startX + columnGap1, startY + Offset);
                            Offset += g.MeasureString("I", body_font).Height + 2;
                        }
                        else if (line.discount_percent > 0 && line.discount_calc_type == CalcType.Percentage)
                        {
                            var disc_percent = line.discount_percent.ToString("0.##");
                            g.DrawString($"{disc_percent}% Off", body_font, brush, startX + columnGap1, startY + Offset);
                            Offset += g.MeasureString("I", body_font).Height + 2;
                        }
                    }

                    //Print No Discount
                    if(!((ItemEntity)line.item).discountable)
                    {
                        // NON-DISC. needs receipt_no_discount. It shows for non-discountable items
                        // unless the item is member-discountable and the invoice has a customer,
                        // that is when customer_id is nonzero.
                        if (!((ItemEntity)line.item).discountable_member || invoice.customer_id == 0)
                        {
                            if(AppDb.config.receipt_no_discount)
                            {
                                g.DrawString("NON-DISC.", body_font_small, brush, startX + columnGap1, startY + Offset);
                                Offset += g.MeasureString("I", body_font_small).Height + 2;
                            }
                        }
                    }

                    // Status labels use the small font and stack under the name, each adding one
                    // small-font pitch plus 2.
                    if (((ItemEntity)line.item).is_tax_exempt)
                    {
                        g.DrawString("TAX EXEMPTED", body_font_small, brush, startX + columnGap1, startY + Offset);
                        Offset += g.MeasureString("I", body_font_small).Height + 2;
                    }

                    // S.C. EXEMPTED marks take-out lines as well as items flagged exempt from
                    // service charge.
                    if (line.is_take_out || ((ItemEntity)line.item).is_service_charge_exempt)
                    {
                        g.DrawString("S.C. EXEMPTED", body_font_small, brush, startX + columnGap1, startY + Offset);
                        Offset += g.MeasureString("I", body_font_small).Height + 2;
                    }

                    //Print combo item
                    if(!AppDb.config.receipt_no_combo_detail)
                    {
                        // Combo picks are grouped by item id in first-seen order, and each group
                        // is counted. For example, picks A, B, A print as "2 X A" then "1 X B",
                        // and each group shows its alias when aliases are enabled.
                        var comboItemizeds = line.invoice_combo_itemized.ToList();
                        var itemIds = new List<int>();
                        foreach (var combo in comboItemizeds)
                        {
                            if (!itemIds.Contains(combo.combo_item.item.id))
                            {
                                itemIds.Add(combo.combo_item.item.id);
                            }
                        }

                        foreach (var item_id in itemIds)
                        {
                            // The first pick of each id supplies the name and alias for the whole
                            // group; it always exists because the ids come from the same list.
                            var comboItemized = comboItemizeds.FirstOrDefault(x => x.combo_item.item.id == item_id);

                            var qty = $"{comboItemizeds.Count(x => x.combo_item.item.id == item_id)} X ";
                            var item_name = qty + comboItemized.combo_item.item.name;

                            var combo_name = _stringWrapper.Wrap(item_name, 19, this.BY_WORD);
                            g.DrawString(combo_name, body_font, brush, startX + columnGap1, startY + Offset);

                            for (int i = 0; i <= ToolKit.LinesCount(combo_name); i++)
                                Offset += g.MeasureString("I", body_font).Height + 2;

                            if (!string.IsNullOrEmpty(comboItemized.combo_item.item.alias) && !AppDb.config.receipt_disable_alias)
                            {
                                var alias = comboItemized.combo_item.item.alias;
                                var combo_alias = _stringWrapper.Wrap(alias, 19, this.BY_WORD);
                                g.DrawString(combo_alias, body_font, brush, startX + columnGap1, startY + Offset);

                                for (int i = 0; i <= ToolKit.LinesCount(combo_alias); i++)
                                    Offset += g.MeasureString("I", body_font).Height + 2;

                            }
                        }
                    }
                }
                else if (((ItemEntity)line.item).type == ItemType.Meal)
                {
                    // A meal prints one block per itemized entry, each with quantity 1. Each block
                    // carries the same name, price, alias and status labels, plus a Served By list
                    // when users are attached to that entry.
                    foreach (var itemized in line.invoice_itemized)
                    {
                        g.DrawString("1", body_font, brush, startX + indent, startY + Offset);

                        // Print Item Name
                        var item_name = _stringWrapper.Wrap(((ItemEntity)line.item).name, 19, this.BY_WORD);
                        g.DrawString(item_name, body_font, brush, startX + columnGap1, startY + Offset);


                        // Print Item Subtotal
                        if (((ItemEntity)line.item).is_redeem)
                        {
                            // Redeemed meals show each entry's own actual_price_point, without
                            // decimals.
                            g.DrawString(itemized.actual_price_point.ToString("0") + " pt", body_font, brush, startX + columnGap3, startY + Offset);
                        }
                        else
                        {
                            var itemNameFormatted = _stringWrapper.Wrap(((ItemEntity)line.item).name, 19, this.BY_WORD);
                            g.DrawString(itemNameFormatted, body_font, brush, startX + columnGap1, startY + Offset);

                            var offsetPos = Offset;
                            for (int i = 0; i <= ToolKit.LinesCount(itemNameFormatted); i++)
                                offsetPos += g.MeasureString("I", body_font).Height + 2;

                            var offsetPosSub = Offset;
                            if (line.subtotal != line.subtotal_before_discount && AppDb.config.receipt_print_original_price)
                            {
                                var before_disc = line.subtotal_before_discount.ToString("N");
                                var stringSize = g.MeasureString(before_disc, body_font);
                                var lineWidth = stringSize.Width;
                                g.DrawString(before_disc, body_font, brush, startX + columnGap3, startY + offsetPosSub);
                                g.DrawLine(new Pen(Color.Black, 1), new Point((int)(startX + columnGap3), (int)(startY + offsetPosSub + g.MeasureString("I", body_font).Height / 2 - 1)), new Point((int)(startX + columnGap3 + lineWidth), (int)(startY + offsetPosSub + g.MeasureString("I", body_font).Height / 2 - 1)));
                                offsetPosSub += (int)g.MeasureString("I", body_font).Height + 2;

                                g.DrawString(line.subtotal.ToString("N"), body_font, brush, startX + columnGap3, startY + offsetPosSub);
                                offsetPosSub += (int)g.MeasureString("I", body_font).Height + 2;
                            }
                            else
                            {
                                g.DrawString(line.subtotal.ToString("N"), body_font, brush, startX + columnGap3, startY + offsetPosSub);
                                offsetPosSub += (int)g.MeasureString("I", body_font).Height + 2;
                            }

                            Offset = Math.Max(offsetPos, offsetPosSub);
                        }

                        for (int i = 0; i <= ToolKit.LinesCount(item_name); i++)
                            Offset += g.MeasureString("I", body_font).Height + 2;

                        if (!string.IsNullOrEmpty(((ItemEntity)line.item).alias))
                        {
                            var alias = _stringWrapper.Wrap(((ItemEntity)line.item).alias, 19, this.BY_WORD);
                            g.DrawString(alias, body_font, brush, startX + columnGap1, startY + Offset);

                            for (int i = 0; i <= ToolKit.LinesCount(alias); i++)
                                Offset += g.MeasureString("I", body_font).Height + 2;
                        }

                        //Print No Discount
                        if (!((ItemEntity)line.item).discountable)
                        {
                            if (!((ItemEntity)line.item).discountable_member || invoice.customer_id == 0)
                            {
                                if (AppDb.config.receipt_no_discount)
                                {
                                    g.DrawString("NON-DISC.", body_font_small, brush, startX + columnGap1, startY + Offset);
                                    Offset += g.MeasureString("I", body_font_small).Height + 2;
                                }
                            }
                        }

                        if (((ItemEntity)line.item).is_tax_exempt)
                        {
                            g.DrawString("TAX EXEMPTED", body_font_small, brush, startX + columnGap1, startY + Offset);
                            Offset += g.MeasureString("I", body_font_small).Height + 2;
                        }

                        if (line.is_take_out || ((ItemEntity)line.item).is_service_charge_exempt)
                        {
                            g.DrawString("S.C. EXEMPTED", body_font_small, brush, startX + columnGap1, startY + Offset);
                            Offset += g.MeasureString("I", body_font_small).Height + 2;
                        }

                        // Served By names are joined with commas, upper-cased, wrapped at 24 and
                        // set in the small font. Each counted line advances without the +2 spacing
                        // used elsewhere.
                        if (itemized.invoice_itemized_user != null && itemized.invoice_itemized_user.Count > 0)
                        {
                            var sevedBy = "Served By " + string.Join(",", itemized.invoice_itemized_user.Select(x => x.user.name).ToArray());
                            var servedByWrapped = _stringWrapper.Wrap(sevedBy.ToUpper(), 24, false);

                            g.DrawString(servedByWrapped, body_font_small, brush, startX + columnGap1, startY + Offset);
                            for (int i = 0; i <= ToolKit.LinesCount(servedByWrapped); i++)
                                Offset += g.MeasureString("I", body_font_small).Height;
                        }
                    }
                }
                else
                {
                    // Every item type other than Combo and Meal is split and drawn through
                    // ProcessLine, which advances Offset itself.
                    ProcessLine(line);
                }
            }

            // Closing divider for the item table, followed by one line pitch.
            g.DrawString("-----------------------------------------------", body_font, brush, startX, startY + Offset);
            Offset += g.MeasureString("I", body_font).Height + 2;

            Rectangle rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

            // A null payment list skips this block as well as the tender and change section
            // further down.
            if (invoice.payment != null)
            {
                if (invoice.payment.Count <= 1)
                {
                    foreach (PaymentModel payment in invoice.payment)
                    {
                        rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("VERY", body_font).Height);

                        g.DrawString("PAYMENT BY:", body_font, brush, rect);
                        // With at most one payment, the row reads "PAYMENT BY:" with the method
                        // name at the right. The null-conditional chain tolerates a missing
                        // payment method or name.
                        g.DrawString(payment?.payment_method?.name?.ToUpper(), body_font, brush, rect, drawFormatRight);
                        Offset += g.MeasureString("LOVE", body_font).Height + 2;
                    }
                }
                else
                {
                    // With several payments, each gets its own row: method name on the left,
                    // tendered amount with the currency symbol on the right. Here payment_method
                    // and its name must be non-null.
                    foreach (PaymentModel payment in invoice.payment)
                    {
                        rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);
                        g.DrawString(payment.payment_method.name.ToUpper(), body_font, brush, rect);
                        g.DrawString(AppDb.config.currency_symbol + payment.tender_amount.ToString("N"), body_font, brush, rect, drawFormatRight);
                        Offset += g.MeasureString("LOVE", body_font).Height + 2;
                    }
                }
            }

            // Subtotal is always printed; the rows below each appear only when their amount is
            // nonzero or positive.
            rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

            g.DrawString("SUBTOTAL:", body_font, brush, rect);
            g.DrawString(config.currency_symbol + invoice.subtotal.ToString("N"), body_font, brush, rect, drawFormatRight);
            Offset += g.MeasureString("VERY", body_font).Height + 2;

            // Deductions are shown with a leading minus before the currency symbol, so a deduction
            // of 5 prints as "-" + symbol + "5.00".
            if(invoice.deduction_package > 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("PKG DEDUCTION:", body_font, brush, rect);
                g.DrawString("-" + config.currency_symbol + invoice.deduction_package.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            // Invoice-level discount. A fixed discount prints the discount value itself; a
            // percentage discount puts the rate in the label and discount_amount on the right.
            if (invoice.discount_type == CalcType.FixedAmount && invoice.discount > 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString($"FLAT DISCOUNT:", body_font, brush, rect);
                g.DrawString("-" + config.currency_symbol + invoice.discount.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }
            else if (invoice.discount_type == CalcType.Percentage && invoice.discount > 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                // For example, discount 10 with discount_amount 4.5 prints "10% DISCOUNT:" and "-"
                // + symbol + "4.50".
                g.DrawString($"{invoice.discount}% DISCOUNT:", body_font, brush, rect);
                g.DrawString("-" + config.currency_symbol + invoice.discount_amount.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            if (invoice.discount_list != null)
            {
                // Each coupon is wrapped at 18. A fixed coupon shows "CPN:" and a percentage
                // coupon shows its percent. Any other calc type leaves the name empty but still
                // prints the amount.
                foreach(var discount in invoice.discount_list)
                {
                    var discount_name = "";
                    if (discount.discount_calc_type == CalcType.FixedAmount)
                    {
                        discount_name = _stringWrapper.Wrap($"{discount.name} CPN:", 18, this.BY_WORD);
                    }
                    else if (discount.discount_calc_type == CalcType.Percentage)
                    {
                        discount_name = _stringWrapper.Wrap($"{discount.name} CPN@{discount.discount_percent}% OFF:", 18, this.BY_WORD);
                    }  

                    // The rectangle is 100 units tall, so a wrapped coupon name can run over
                    // several lines inside it.
                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)100);

                    g.DrawString(discount_name, body_font, brush, rect);
                    g.DrawString("-" + config.currency_symbol + discount.discount_amount.ToString("N"), body_font, brush, rect, drawFormatRight);
                    // The cursor moves by (count + 1) line heights plus 2; for example, a count of
                    // 1 moves two body lines plus 2.
                    Offset += g.MeasureString("VERY", body_font).Height * (ToolKit.LinesCount(discount_name) + 1) + 2;
                }
            }

            // Service charge is shown when nonzero, including negative values.
            if (invoice.service_charge != 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                // The rate is formatted with "N0", so 10.0 prints as "10% SERVICE CHARGE:".
                var ServiceChargeR = AppDb.config.service_charge_rate.ToString("N0");
                g.DrawString(ServiceChargeR + "% SERVICE CHARGE:", body_font, brush, rect);
                g.DrawString(config.currency_symbol + invoice.service_charge.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            // The delivery charge appears only on delivery invoices, even if another invoice type
            // carries a nonzero value.
            if (invoice.delivery_charge != 0 && invoice.type == InvoiceType.Delivery)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("DELIVERY CHARGE:", body_font, brush, rect);
                g.DrawString(config.currency_symbol + invoice.delivery_charge.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            // The tax label combines tax_rate in default formatting with the upper-cased tax_name,
            // and the amount comes from invoice.tax.
            if (invoice.tax != 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString($"{AppDb.config.tax_rate}% {AppDb.config.tax_name.ToUpper()}:", body_font, brush, rect);
                g.DrawString(config.currency_symbol + invoice.tax.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;

                // The Malaysia customization adds a fixed "8% SST (Incl.)" line showing
                // alchohol_tax. It sits inside the tax block, so an invoice with zero tax never
                // shows it.
                if (AppDb.config.customization_malaysia)
                {
                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                    g.DrawString("8% SST (Incl.):", body_font, brush, rect);
                    g.DrawString(config.currency_symbol + invoice.alchohol_tax.ToString("N"), body_font, brush, rect, drawFormatRight);
                    Offset += g.MeasureString("VERY", body_font).Height + 2;
                }
            }

            // Balance, voucher and point deductions each print only when positive, with a leading
            // minus.
            if (invoice.deduction_balance > 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("BALANCE DEDUCTION:", body_font, brush, rect);
                g.DrawString("-" + config.currency_symbol + invoice.deduction_balance.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            if (invoice.deduction_voucher > 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("VOUCHER DEDUCTION:", body_font, brush, rect);
                g.DrawString("-" + config.currency_symbol + invoice.deduction_voucher.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            // Point deductions keep the currency symbol in front and add " pt", with no decimals,
            // so 150 prints as "-" + symbol + "150 pt".
            if (invoice.deduction_point > 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("POINT DEDUCTION:", body_font, brush, rect);
                g.DrawString("-" + config.currency_symbol + invoice.deduction_point.ToString("0") + " pt", body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            // Rounding can be negative. The "N" format then puts the minus after the currency
            // symbol, e.g. symbol + "-0.02".
            if (invoice.rounding != 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("ROUNDING:", body_font, brush, rect);
                g.DrawString(config.currency_symbol + invoice.rounding.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            // A tip is shown when nonzero.
            if (invoice.tip != 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("TIP:", body_font, brush, rect);
                g.DrawString(config.currency_symbol + invoice.tip.ToString("N"), body_font, brush, rect, drawFormatRight);
                Offset += g.MeasureString("VERY", body_font).Height + 2;
            }

            // With a deposit, the total becomes three bold lines, and the reservation's payment
            // method name is read. invoice.reservation and its payment_method must therefore be
            // set whenever deposit is positive.
            if (invoice.deposit > 0)
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("TOTAL (Excl. Deposit):", BODY_FONT_11_BOLD, brush, rect);
                g.DrawString(config.currency_symbol + invoice.deposit.ToString("N"), BODY_FONT_11_BOLD, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font).Height + 2;

                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("Deposit (Paid in " + invoice.reservation.payment_method.name + "):", BODY_FONT_11_BOLD, brush, rect);
                // In the custom format "-0.00" the minus is a literal, so a deposit of 20 prints
                // as symbol + "-20.00".
                g.DrawString(config.currency_symbol + invoice.deposit.ToString("-0.00"), BODY_FONT_11_BOLD, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font).Height + 2;

                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("TOTAL (Incl. Deposit):", BODY_FONT_11_BOLD, brush, rect);
                // The last line is grand_total - deposit; for example, 80.00 - 20.00 prints as
                // 60.00.
                g.DrawString(config.currency_symbol + (invoice.grand_total - invoice.deposit).ToString("N"), BODY_FONT_11_BOLD, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font).Height + 2;
            }
            else if (AppDb.config.customization_cambodia)
            {
                // The Cambodia customization prints the total twice, labelled USD and KHR.
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("TOTAL(USD):", BODY_FONT_11_BOLD, brush, rect);
                g.DrawString(config.currency_symbol + invoice.grand_total.ToString("N"), BODY_FONT_11_BOLD, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font).Height + 2;

                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);
                // The KHR figure is truncated to int and then to a whole hundred. For example,
                // grand_total 12.345 gives 12.345 * 4100 = 50614.5, then 50614, then 50614 / 100 =
                // 506, then 50600.
                var dollarsToRies = (int)(invoice.grand_total * 4100) / 100 * 100;
                g.DrawString("TOTAL(KHR):", BODY_FONT_11_BOLD, brush, rect);
                g.DrawString("R" + dollarsToRies.ToString("0"), BODY_FONT_11_BOLD, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font).Height + 2;
            }
            else
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                g.DrawString("TOTAL:", BODY_FONT_11_BOLD, brush, rect);
                g.DrawString(config.currency_symbol + invoice.grand_total.ToString("N"), BODY_FONT_11_BOLD, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font).Height + 2;
            }

            // Tender and change lines need all of these: a total tendered greater than
            // grand_total, at least one cash payment, and a Pay or Void action. Exact payments,
            // non-cash payments and check prints show none.
            if (invoice.payment != null)
            {
                // The sums run over every payment, not only the cash ones; for example, cash 50
                // plus card 20 against a total of 60 shows 70 tendered.
                if (invoice.payment.Sum(x => x.tender_amount) > invoice.grand_total)
                {
                    if (invoice.payment.Any(x => x.payment_method.is_cash))
                    {
                        if (invoice.action == Action.InvoiceAction.Pay || invoice.action == Action.InvoiceAction.Void)
                        {
                            if (AppDb.config.customization_cambodia)
                            {
                                // In the Cambodia case, the KHR tender row replaces the USD one
                                // when any payment has a positive alt amount. Both change rows
                                // follow in every case.
                                if (invoice.payment.Any(x => x.tender_amount_alt > 0))
                                {
                                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                                    g.DrawString("AMT TENDER(KHR):", body_font, brush, rect);
                                    g.DrawString("R" + invoice.payment.Sum(x => x.tender_amount_alt).ToString("0"), body_font, brush, rect, drawFormatRight);
                                    Offset += g.MeasureString("MUCH", body_font).Height + 2;
                                }
                                else
                                {
                                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                                    g.DrawString("AMT TENDER(USD):", body_font, brush, rect);
                                    g.DrawString(config.currency_symbol + invoice.payment.Sum(x => x.tender_amount).ToString("N"), body_font, brush, rect, drawFormatRight);
                                    Offset += g.MeasureString("MUCH", body_font).Height + 2;
                                }

                                // Change is the sum of change_amount over all payments, in USD
                                // with the currency symbol, then change_amount_alt summed, with no
                                // decimals.
                                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                                g.DrawString("CHANGE(USD):", body_font, brush, rect);
                                g.DrawString(config.currency_symbol + invoice.payment.Sum(x => x.change_amount).ToString("N"), body_font, brush, rect, drawFormatRight);
                                Offset += g.MeasureString("MUCH", body_font).Height + 2;

                                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);
                                g.DrawString("CHANGE(KHR):", body_font, brush, rect);
                                g.DrawString("R" + invoice.payment.Sum(x => x.change_amount_alt).ToString("0"), body_font, brush, rect, drawFormatRight);
                                Offset += g.MeasureString("MUCH", body_font).Height + 2;
                            }
                            else
                            {
                                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                                g.DrawString("AMT TENDER:", body_font, brush, rect);
                                g.DrawString(config.currency_symbol + invoice.payment.Sum(x => x.tender_amount).ToString("N"), body_font, brush, rect, drawFormatRight);
                                Offset += g.MeasureString("MUCH", body_font).Height + 2;

                                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font).Height);

                                g.DrawString("CHANGE:", body_font, brush, rect);
                                g.DrawString(config.currency_symbol + invoice.payment.Sum(x => x.change_amount).ToString("N"), body_font, brush, rect, drawFormatRight);
                                Offset += g.MeasureString("MUCH", body_font).Height + 2;
                            }


                        }
                    }

                }
            }

            // An extra 10-unit gap sits before the card and member details, which use the small
            // font.
            Offset += 10;
            // Each payment-source row prints only when its string is non-empty, and a trailing
            // space is appended to the right-aligned value.
            if (!string.IsNullOrEmpty(invoice.payment_source_method))
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                g.DrawString("PAYMENT TYPE: ", body_font_small, brush, rect);
                g.DrawString(invoice.payment_source_method + " ", body_font_small, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font_small).Height + 2;
            }

            if(!string.IsNullOrEmpty(invoice.payment_source_charge_ref))
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                g.DrawString("REF: ", body_font_small, brush, rect);
                g.DrawString(invoice.payment_source_charge_ref + " ", body_font_small, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font_small).Height + 2;
            }

            // Only the stored last four digits are printed, after a fixed masked prefix.
            if (!string.IsNullOrEmpty(invoice.payment_source_last4))
            {
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                g.DrawString("CARD NUM: ", body_font_small, brush, rect);
                g.DrawString("**** **** **** " + invoice.payment_source_last4 + " ", body_font_small, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font_small).Height + 2;
            }

            // The member block needs a nonzero customer_id, a loaded customer and the
            // receipt_customer_info option.
            if (invoice.customer_id != 0 && invoice.customer != null && AppDb.config.receipt_customer_info)
            {
                Offset += 10;

                if (!string.IsNullOrEmpty(invoice.customer.DisplayName))
                {
                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                    g.DrawString("MEMBER NAME: ", body_font_small, brush, rect);
                    g.DrawString(invoice.customer.DisplayName ?? "", body_font_small, brush, rect, drawFormatRight);
                    Offset += g.MeasureString("MUCH", body_font_small).Height + 2;
                }

                // The member telephone prefers the delivery address phone over the customer's own
                // phone; only one of them prints.
                if (!string.IsNullOrEmpty(invoice.to_address?.PhoneNumber))
                {
                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                    g.DrawString("MEMBER TEL: ", body_font_small, brush, rect);
                    g.DrawString(invoice.to_address.PhoneNumber ?? "", body_font_small, brush, rect, drawFormatRight);
                    Offset += g.MeasureString("MUCH", body_font_small).Height + 2;
                }
                else if (!string.IsNullOrEmpty(invoice.customer.PhoneNumber))
                {
                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                    g.DrawString("MEMBER TEL: ", body_font_small, brush, rect);
                    g.DrawString(invoice.customer.PhoneNumber ?? "", body_font_small, brush, rect, drawFormatRight);
                    Offset += g.MeasureString("MUCH", body_font_small).Height + 2;
                }

                // Points and balance always print inside the member block. Points use default
                // formatting and the balance uses "N" with the currency symbol.
                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                g.DrawString("POINTS:", body_font_small, brush, rect);
                g.DrawString(invoice.customer.Point.ToString(), body_font_small, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font_small).Height + 2;

                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                g.DrawString("BALANCE:", body_font_small, brush, rect);
                g.DrawString(config.currency_symbol + invoice.customer.Credit.ToString("N"), body_font_small, brush, rect, drawFormatRight);
                Offset += g.MeasureString("MUCH", body_font_small).Height + 2;

                rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                g.DrawString("PURCHASES:", body_font_small, brush, startX + indent, startY + Offset);
                Offset += g.MeasureString("MUCH", body_font_small).Height + 2;

                // Lists items the member still has available from earlier purchases, read at print
                // time by customer id.
                var purchaseHistories = _purchaseHistory.GetAvailableItemizedByCustomerId(invoice.customer_id);
                foreach (var purchaseHistory in purchaseHistories)
                {
                    // Entries with zero or negative available quantity are skipped.
                    if (purchaseHistory.available_quantity <= 0)
                    {
                        continue;
                    }

                    rect = new Rectangle((int)(startX + indent), (int)(startY + Offset), (int)(pdoc_width - indent), (int)g.MeasureString("A", body_font_small).Height);

                    // The name is wrapped at 19 and drawn in the small font, with "x" plus the
                    // quantity at the right edge. The loop then reserves the counted lines plus
                    // one.
                    var print_name = _stringWrapper.Wrap(purchaseHistory.item.name, 19, this.BY_WORD);

                    g.DrawString(print_name, body_font_small, brush, rect);
                    g.DrawString("x" + purchaseHistory.available_quantity.ToString(), body_font_small, brush, rect, drawFormatRight);


                    for (int i = 0; i <= ToolKit.LinesCount(print_name); i++)
                        Offset += g.MeasureString("I", body_font_small).Height + 2;
                }
            }

            if (!string.IsNullOrEmpty(config.receipt_footer_message))
            {
                // The footer is word-wrapped here by measured width, instead of by the character
                // counts Wrap uses elsewhere, and every line is centred.
                Offset += 10;

                float leftMarginPx = indent;
                float rightMarginPx = indent;
                // Usable width is 280 - 5 - 5 = 270.
                float contentWidth = pdoc_width - leftMarginPx - rightMarginPx;

                List<string> lines = new List<string>();
                // Measured with unbounded layout and GenericTypographic format, so the text is not
                // wrapped during measurement.
                SizeF singleLineSize = g.MeasureString(config.receipt_footer_message, body_font,
                    new SizeF(float.MaxValue, float.MaxValue), StringFormat.GenericTypographic);

                // A single font is chosen for the whole footer: body_font only when the message
                // fits within 270, otherwise body_font_small for every line.
                Font fontToUse = (singleLineSize.Width <= contentWidth) ? body_font : body_font_small;

                // Splits on CRLF, CR or LF. StringSplitOptions.None keeps empty entries, so blank
                // lines in the message survive as vertical gaps.
                string[] originalLines = config.receipt_footer_message.Split(new[] { "\r\n", "\r", "\n" },
                    StringSplitOptions.None);

                foreach (string originalLine in originalLines)
                {
                    // Blank or whitespace-only lines become empty entries, which the drawing loop
                    // turns into a one-line gap without drawing text.
                    if (string.IsNullOrWhiteSpace(originalLine))
                    {
                        lines.Add(string.Empty);
                        continue;
                    }

                    // Repeated spaces are dropped, so words are rejoined with single spaces.
                    string[] words = originalLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string currentLine = "";

                    // Greedy wrap: each word is appended while the measured line still fits within
                    // 270.
                    foreach (string word in words)
                    {
                        string testLine = currentLine.Length > 0 ? currentLine + " " + word : word;
                        SizeF textSize = g.MeasureString(testLine, fontToUse);

                        // A fitting test line is kept and the next word is tried.
                        if (textSize.Width <= contentWidth)
                        {
                            currentLine = testLine;
                            continue;
                        }

                        // The current line is flushed before a word that does not fit is handled.
                        if (currentLine.Length > 0)
                        {
                            lines.Add(currentLine);
                            currentLine = "";
                        }

                        // A word too wide even on its own is cut into chunks that each fit the
                        // width. The next word then starts a fresh line, because currentLine is
                        // left empty.
                        SizeF wordSize = g.MeasureString(word, fontToUse);
                        if (wordSize.Width > contentWidth)
                        {
                            string remainingWord = word;
                            while (remainingWord.Length > 0)
                            {
                                string chunk = "";
                                // Grows a prefix one character at a time and keeps the longest
                                // prefix that fits. For example, if 12 characters fit and 13 do
                                // not, the chunk is 12 characters and the loop continues with the
                                // rest.
                                for (int i = 1; i <= remainingWord.Length; i++)
                                {
                                    string test = remainingWord.Substring(0, i);
                                    if (g.MeasureString(test, fontToUse).Width > contentWidth)
                                    {
                                        chunk = remainingWord.Substring(0, i - 1);
                                        break;
                                    }
                                    chunk = test;
                                }
                                // Each chunk becomes its own line.
                                lines.Add(chunk);
                                remainingWord = remainingWord.Substring(chunk.Length);
                            }
                            continue;
                        }

                        // A word that fits alone but not on the current line starts the new line.
                        currentLine = word;
                    }

                    // Flushes the last partial line of each original line.
                    if (!string.IsNullOrEmpty(currentLine))
                    {
                        lines.Add(currentLine);
                    }
                }

                // Empty entries only advance the cursor. Other lines are centred inside the
                // margins and then advance by the same pitch.
                foreach (string line in lines)
                {
                    if (string.IsNullOrEmpty(line))
                    {
                        // A fixed sample string is measured for the line pitch, so every footer
                        // line, drawn or blank, moves down by the same amount plus 2.
                        Offset += g.MeasureString("Åy", fontToUse).Height + 2;
                        continue;
                    }

                    // Centring within the margins: a 170-wide line leaves 270 - 170 = 100, so gap
                    // = 50 + 5 = 55.
                    SizeF lineSize = g.MeasureString(line, fontToUse);
                    float lineSpacePx = contentWidth - lineSize.Width;
                    // The left margin is added back because contentWidth excludes it.
                    float gap = (lineSpacePx / 2f) + leftMarginPx;

                    g.DrawString(line, fontToUse, brush, gap, startY + Offset);

                    Offset += g.MeasureString("Åy", fontToUse).Height + 2;
                }
            }
        }

        /// <summary>
        /// Splits one invoice line through Categorize and prints each resulting order line with
        /// PrintLine. The invoice line's own discount list then follows once, after all its rows.
        /// </summary>
        void ProcessLine(InvoiceLine line)
        {
            var is_print_remark = AppDb.config.receipt_print_item_remark;
            // All flags except the item-remark setting are fixed here. The default ObjectState is
            // passed as the second argument.
            var result = _invoiceLineService.Categorize(line, default(Domain.Enum.State.ObjectState), true, false, is_print_remark, true);
            foreach(var orderline in result)
            {
                // Zero-subtotal order lines are dropped unless receipt_print_no_price_item is on.
                if(orderline.subtotal != 0 || AppDb.config.receipt_print_no_price_item)
                {
                    this.PrintLine(orderline);
                }
            }

            // Discounts are printed even when every order line was filtered out.
            this.PrintDiscountList(line);
        }

        /// <summary>
        /// Prints each discount of an invoice line as "name@percent% Off" in the name column, with
        /// the amount in the amount column.
        /// </summary>
        void PrintDiscountList(InvoiceLine line)
        {
            // A null discount list prints nothing.
            if (line.discount_list == null) return;

            foreach (var discount in line.discount_list)
            {
                // The percent always appears in the label, even for a fixed-amount discount.
                string discount_name = $"{discount.name}@{discount.discount_percent}% Off";
                var print_name = _stringWrapper.Wrap(discount_name, 19, false);
                g.DrawString(print_name, body_font, brush, startX + columnGap1, startY + Offset);

                // The amount has a leading minus and no currency symbol. Each discount advances a
                // single body line plus 2.
                g.DrawString("-" + discount.discount_amount.ToString("N"), body_font, brush, startX + columnGap3, startY + Offset);
                Offset += g.MeasureString("I", body_font).Height + 2;
            }
        }

        /// <summary>
        /// Draws one categorized line: quantity or weight, wrapped name, price column, unit
        /// breakdown, alias, status labels, modifiers and remark, advancing Offset after each.
        /// invoice_itemized must hold at least one entry, because the breakdown, modifiers and
        /// remark read index 0.
        /// </summary>
        void PrintLine(InvoiceLine line)
        {
            float tempOffset = startY + Offset;
            float tempOffsetPrice = startY + Offset;

            // Weighted items show their weight with two decimals, e.g. 1.5 as 1.50. Others show
            // quantity with none, e.g. 3.
            if (((ItemEntity)line.item).type == ItemType.Weighted)
            {
                g.DrawString(line.weight.ToString("N"), body_font, brush, startX + indent, startY + Offset);
            }
            else
            {
                g.DrawString(line.quantity.ToString("N0"), body_font, brush, startX + indent, startY + Offset);
            }

            // Print Item Name
            var item_name = _stringWrapper.Wrap(((ItemEntity)line.item).name, 19, this.BY_WORD);
            g.DrawString(item_name, body_font, brush, startX + columnGap1, startY + Offset);

            // Same two-column rule as the inline rows: the row ends at the lower of the name
            // bottom and the price bottom.
            var offsetPos = Offset;
            for (int i = 0; i <= ToolKit.LinesCount(item_name); i++)
                offsetPos += g.MeasureString("I", body_font).Height + 2;

            var offesetPosSub = Offset;
            // With a discount and receipt_print_original_price, the pre-discount amount is struck
            // through at half the text height minus 1, and the discounted subtotal follows below
            // it.
            if (line.subtotal != line.subtotal_before_discount && AppDb.config.receipt_print_original_price)
            {
                var before_disc = line.subtotal_before_discount.ToString("N");
                var stringSize = g.MeasureString(before_disc, body_font);
                var lineWidth = stringSize.Width;
                g.DrawString(before_disc, body_font, brush, startX + columnGap3, startY + offesetPosSub);
                g.DrawLine(new Pen(Color.Black, 1), new Point((int)(startX + columnGap3), (int)(startY + offesetPosSub + g.MeasureString("I", body_font).Height / 2 - 1)), new Point((int)(startX + columnGap3 + lineWidth), (int)(startY + offesetPosSub + g.MeasureString("I", body_font).Height / 2 - 1)));
                offesetPosSub += (int)g.MeasureString("I", body_font).Height + 2;

                g.DrawString(line.subtotal.ToString("N"), body_font, brush, startX + columnGap3, startY + offesetPosSub);
                offesetPosSub += (int)g.MeasureString("I", body_font).Height + 2;
            }
            else
            {
                g.DrawString(line.subtotal.ToString("N"), body_font, brush, startX + columnGap3, startY + offesetPosSub);
                offesetPosSub += (int)g.MeasureString("I", body_font).Height + 2;
            }

            // The next row starts below whichever column went deeper.
            Offset = Math.Max(offsetPos, offesetPosSub);

            // Unit breakdown, left out for delivery invoices and redeemed items; weighted takes
            // precedence over quantity. For example, weight 1.25 at unit_price 8 prints "( 1.25 X
            // 8.00 )".
            if (invoice.type != InvoiceType.Delivery && ((ItemEntity)line.item).type == ItemType.Weighted && !line.item.is_redeem)
            {
                g.DrawString("( " + line.weight.ToString("N") + " X " + ((InvoiceItemizedEntity)line.invoice_itemized[0]).unit_price.ToString("N") + " )", body_font, brush, startX + columnGap1 + 30, startY + Offset);
                Offset += g.MeasureString("I", body_font).Height + 2;
            }
            else if (invoice.type != InvoiceType.Delivery && line.quantity > 1 && !line.item.is_redeem)
            {
                // For a quantity above 1, the quantity uses "N" but actual_price uses default
                // formatting. Quantity 3 at 4.5 prints "( 3.00 X 4.5 )".
                g.DrawString("( " + line.quantity.ToString("N") + " X " + ((InvoiceItemizedEntity)line.invoice_itemized[0]).actual_price.ToString() + " )", body_font, brush, startX + columnGap1 + 30, startY + Offset);
                Offset += g.MeasureString("I", body_font).Height + 2;
            }

            // The alias is drawn under the name unless receipt_disable_alias is set, and reserves
            // its counted lines plus one.
            if (!string.IsNullOrEmpty(((ItemEntity)line.item).alias) && !AppDb.config.receipt_disable_alias)
            {
                var alias = _stringWrapper.Wrap(((ItemEntity)line.item).alias, 19, this.BY_WORD);
                g.DrawString(alias, body_font, brush, startX + columnGap1, startY + Offset);

                for (int i = 0; i <= ToolKit.LinesCount(alias); i++)
                    Offset += g.MeasureString("I", body_font).Height + 2;

                tempOffsetPrice = startY + Offset;
                tempOffset = startY + Offset;
            }

            //Print No Discount
            if (!((ItemEntity)line.item).discountable)
            {
                // NON-DISC. needs receipt_no_discount and shows unless the item is
                // member-discountable and the invoice has a customer.
                if (!((ItemEntity)line.item).discountable_member || invoice.customer_id == 0)
                {
                    if (AppDb.config.receipt_no_discount)
                    {
                        g.DrawString("NON-DISC.", body_font_small, brush, startX + columnGap1, startY + Offset);
                        Offset += g.MeasureString("I", body_font_small).Height + 2;
                    }
                }
            }

            if (((ItemEntity)line.item).is_tax_exempt)
            {
                g.DrawString("TAX EXEMPTED", body_font_small, brush, startX + columnGap1, startY + Offset);
                Offset += g.MeasureString("I", body_font_small).Height + 2;
            }

            // Take-out lines are labelled service-charge exempt along with items flagged exempt.
            if (line.is_take_out || ((ItemEntity)line.item).is_service_charge_exempt)
            {
                g.DrawString("S.C. EXEMPTED", body_font_small, brush, startX + columnGap1, startY + Offset);
                Offset += g.MeasureString("I", body_font_small).Height + 2;
            }

            // Modifiers print only when the first itemized entry has some and
            // receipt_modifier_removal is off. Only modifiers whose item_modifier has is_print set
            // are kept.
            if (line.invoice_itemized[0].invoice_itemized_modifier != null && line.invoice_itemized[0].invoice_itemized_modifier.Count > 0 && !AppDb.config.receipt_modifier_removal)
            {
                // A zero-price modifier prints as "[name]". A priced one prints as "[name+" +
                // symbol + price + "]", with the price in default formatting, e.g. "[Extra+$1.5]".
                var modifierQuery = line.invoice_itemized[0].invoice_itemized_modifier.Where(x => x.item_modifier.is_print == true);
                List<InvoiceItemizedModifierModel> modifiers = modifierQuery != null ? modifierQuery.ToList() : null;
                if (modifiers != null && modifiers.Count > 0)
                {
                    var modifier_string = string.Empty;
                    // In newline mode each modifier ends with Environment.NewLine and the text is
                    // drawn unwrapped. Otherwise all modifiers are concatenated and wrapped at 24.
                    if (AppDb.config.receipt_modifier_newline)
                    {
                        foreach (var modifier in modifiers)
                        {
                            if (((ItemModifierEntity)modifier.item_modifier).price == 0)
                            {
                                modifier_string = modifier_string + "[" + ((ItemModifierEntity)modifier.item_modifier).name + "]" + Environment.NewLine;
                            }
                            else
                            {
                                modifier_string = modifier_string + $"[{((ItemModifierEntity)modifier.item_modifier).name}+{config.currency_symbol}{((ItemModifierEntity)modifier.item_modifier).price}]" + Environment.NewLine;
                            }
                        }

                        g.DrawString(modifier_string, body_font_small, brush, startX + columnGap1, startY + Offset);

                        // This loop uses < instead of <=, so it advances one small-font pitch per
                        // counted line without the extra one, and with no +2 spacing.
                        for (int i = 0; i < ToolKit.LinesCount(modifier_string); i++)
                        {
                            Offset += g.MeasureString("I", body_font_small).Height;
                        }
                    }
                    else
                    {
                        foreach (var modifier in modifiers)
                        {
                            if (((ItemModifierEntity)modifier.item_modifier).price == 0)
                            {
                                modifier_string = modifier_string + "[" + ((ItemModifierEntity)modifier.item_modifier).name + "]";
                            }
                            else
                            {
                                modifier_string += $"[{((ItemModifierEntity)modifier.item_modifier).name}+{config.currency_symbol}{((ItemModifierEntity)modifier.item_modifier).price}]";
                            }
                        }

                        // Inline mode reserves the counted lines plus one, without +2 spacing.
                        var print_string = _stringWrapper.Wrap(modifier_string, 24, false);
                        g.DrawString(print_string, body_font_small, brush, startX + columnGap1, startY + Offset);

                        for (int i = 0; i <= ToolKit.LinesCount(print_string); i++)
                            Offset += g.MeasureString("I", body_font_small).Height;
                    }
                }
            }

            // The remark of the first itemized entry prints only with receipt_print_item_remark.
            // It is wrapped at 24 in the small font, and the loop reserves the counted lines plus
            // one.
            if (AppDb.config.receipt_print_item_remark && !string.IsNullOrEmpty(((InvoiceItemizedEntity)line.invoice_itemized[0]).remark))
            {
                var remarkString = _stringWrapper.Wrap(((InvoiceItemizedEntity)line.invoice_itemized[0]).remark, 24, false);
                g.DrawString(remarkString, body_font_small, brush, startX + columnGap1, startY + Offset);

                for (int i = 0; i <= ToolKit.LinesCount(remarkString); i++)
                    Offset += g.MeasureString("I", body_font_small).Height;
            }
        }
    }
}
