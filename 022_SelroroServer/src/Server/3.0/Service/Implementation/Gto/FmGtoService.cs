/*
 * Builds a daily text report of closed invoices, one pipe-separated line for each hour of the day,
 * writes it to a local file and uploads that file over SFTP or FTP. GenerateAndUpload reads the
 * day's invoices once through InvoiceService and splits them into 24 hourly windows by close time.
 * It hands each window to GenerateLine, which sums counts, amounts, tax, discounts, service
 * charge, guests and per-payment-method totals into fields in a fixed order. Machine id, tax flag,
 * connection settings and remote folder all come from AppDb.config at call time, and GetFtpPort
 * and GetFtpRemotePath turn the port and folder settings into values the upload helpers take.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Product.Item;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Gto
{
    public class FmGtoService
    {
        private readonly InvoiceService _invoiceService;
        private readonly ItemService    _itemService;

        public FmGtoService(InvoiceService invoiceService,
                            ItemService itemService)
        {
            _invoiceService = invoiceService;
            _itemService    = itemService;
        }
        /// <summary>
        /// Returns false when the written file is not found afterwards or when the upload helper
        /// reports failure, and returns true only when the upload helper returns true.
        /// </summary>
        public bool GenerateAndUpload(GtoModel m)
        {
            string contentTxt   = string.Empty;
            string ctDatetime   = m.datetime.ToString("yyyyMMdd");
            // The name is H, then the machine id, an underscore, and the date as year, month, day
            // in eight digits; the same name, with any configured folder put in front, is used on
            // the server.
            string tgtFilename  = "H"+ AppDb.config.gto_machine_id + "_" + ctDatetime + ".txt";
            string path         = Location.GTO(tgtFilename);

            var invoiceList = _invoiceService.Read(m.datetime, false).invoice;
            var itemList    = _itemService.Read(false).item;

            string is_gst = AppDb.config.tax ? "Y" : "N";

            // Always writes 24 lines, including hours with no invoices; an empty list yields a
            // count of 0 and 0.00 for every amount.
            for (int i = 0; i < 24; i++) {
                string hour_text    = i.ToString("00");
                // Formatting the date with fixed clock text and parsing it back drops the time of
                // day in m.datetime, so each window is hh:00:00 to hh:59:59, counted from midnight
                // of that date.
                DateTime from       = Convert.ToDateTime(m.datetime.ToString("yyyy-MM-dd " + hour_text + ":00:00"));
                DateTime to         = Convert.ToDateTime(m.datetime.ToString("yyyy-MM-dd " + hour_text + ":59:59"));
                var invoices        = invoiceList.Where(x => x.datetime_close >= from && x.datetime_close <= to).ToList();
                
                // The date in each line is written as ddMMyyyy, unlike the yyyyMMdd in the
                // filename, and m.id is written as the batch id field.
                string content      = GenerateLine(invoices,  m.datetime.ToString("ddMMyyyy"), hour_text, m.id.ToString(), is_gst);
                contentTxt         += content + Environment.NewLine;
            }
            // WriteAllText replaces any earlier file with the same name.
            File.WriteAllText(path, contentTxt);

            if (File.Exists(path) == false) {
                return false;
            }

            FtpConnModel ftpConn = new() {
                port    = this.GetFtpPort(),
                svr     = AppDb.config.gto_ftp_svr,
                usr     = AppDb.config.gto_ftp_usr,
                pwd     = AppDb.config.gto_ftp_pwd
            };
            // upload
            bool result = false;
            tgtFilename = this.GetFtpRemotePath(tgtFilename);
            // Only the value sftp, in any letter case, selects SFTP; any other value uses plain
            // FTP.
            switch (AppDb.config.gto_ftp_type.ToLower()) {
                case "sftp":
                    result = SftpHelper.Upload(ftpConn, tgtFilename, path, true);
                    break;
                default:
                    result = FtpHelper.Upload(ftpConn, tgtFilename, path);
                    break;
            }
            if(result) {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Fields are written in a fixed order, 18 in all, each followed by a pipe except the final
        /// GST flag.
        /// </summary>
        private string GenerateLine(List<Domain.Entities.Invoice> list, 
                                    string datetime, string hour, string batch_id,
                                    string is_gst)
        {
            string content = string.Empty;

            // Machine ID
            content += AppDb.config.gto_machine_id + "|";

            // Batch ID
            content += batch_id + "|";
            
            // Datetime
            content += datetime + "|";
            
            // Hour
            content += hour + "|";

            // Total Bill
            content += $"{list.Count}|";

            // total Amount (Grand Total - Tax)
            decimal sum_amount = list.Sum(x => x.grand_total - x.tax);
            // The amount leaves out tax: an invoice with grand_total 107.00 and tax 7.00 adds
            // 100.00.
            string str_amount = sum_amount.ToString("0.00");
            content += str_amount + "|";

            // Total Gst
            decimal sum_gst = list.Sum(x => x.tax);
            string str_gst = sum_gst.ToString("0.00");
            content += str_gst + "|";

            // Total Discount
            string str_discount = Math.Round(
                list.Sum(x => x.discount_amount) +
                list.SelectMany(x => x.invoice_line)
                .Where(x => x.subtotal_before_discount > 0)
                .Sum(x => x.subtotal_before_discount - x.subtotal), 2, MidpointRounding.AwayFromZero)
                .ToString("0.00");
            // The discount adds each invoice's discount_amount to each line's
            // subtotal_before_discount minus subtotal, skipping lines whose pre-discount subtotal
            // is zero or less; a 5.00 invoice discount plus a line going from 20.00 to 18.00 gives
            // 7.00, rounded half away from zero to two places.
            content += str_discount + "|";

            // Total Service Charge
            string str_total_service_charge = list.Sum(x => x.service_charge).ToString("0.00");
            content += str_total_service_charge + "|";

            // Total Customer
            string str_total_customer = list.Sum(x => x.pax).ToString();
            // The guest count is written as a whole number, with no decimals.
            content += str_total_customer + "|";

            // Total Cash
            var method_cash_net = list.SelectMany(x => x.payment)
                .Where(x => x.payment_method.is_cash)
                .Sum(x => x.tender_amount - x.change_amount) - 
                list.Where(x => x.payment.Any(y => y.payment_method.is_cash)).Sum(x => x.tax);

            // Cash is tender minus change over all cash payments, less the full tax of each
            // invoice that has any cash payment; tendering 50.00 with 3.00 change on an invoice
            // taxed 4.00 gives 43.00. An invoice paid by several methods has its tax taken off
            // under each of them.
            content += method_cash_net.ToString("0.00") + "|";

            // Total Net
            var method_net = list.SelectMany(x => x.payment)
                .Where(x => x.payment_method.payment_method_code == "NETS")
                .Sum(x => x.tender_amount - x.change_amount) -
                list.Where(x => x.payment.Any(y => y.payment_method.payment_method_code == "NETS")).Sum(x => x.tax);

            // Payments match on the exact payment_method_code NETS, and tax is taken off by the
            // same rule as for cash.
            content += method_net.ToString("0.00") + "|";

            //  Total Visa
            var method_visa = list.SelectMany(x => x.payment)
                .Where(x => x.payment_method.payment_method_code == "VISA")
                .Sum(x => x.tender_amount - x.change_amount) -
                list.Where(x => x.payment.Any(y => y.payment_method.payment_method_code == "VISA")).Sum(x => x.tax);

            // Payments match on the exact code VISA, and tax is taken off by the same rule as for
            // cash.
            content += method_visa.ToString("0.00") + "|";

            //  Total Master
            var method_master = list.SelectMany(x => x.payment)
                .Where(x => x.payment_method.payment_method_code == "MAST")
                .Sum(x => x.tender_amount - x.change_amount) -
                list.Where(x => x.payment.Any(y => y.payment_method.payment_method_code == "MAST")).Sum(x => x.tax);

            // Payments match on the exact code MAST, and tax is taken off by the same rule as for
            // cash.
            content += method_master.ToString("0.00") + "|";

            // Total American Express
            var method_amex = list.SelectMany(x => x.payment)
                .Where(x => x.payment_method.payment_method_code == "MAST")
                .Sum(x => x.tender_amount - x.change_amount) -
                list.Where(x => x.payment.Any(y => y.payment_method.payment_method_code == "MAST")).Sum(x => x.tax);

            content += method_amex.ToString("0.00") + "|";

            // Total UnionPay
            string method_unionpay = "0.00";
            // This field is always written as 0.00.
            content += method_unionpay + "|";

            // Total Others
            string method_others = (sum_amount - method_cash_net - 
                method_net - 
                method_visa - 
                method_master - 
                method_amex).ToString("0.00");
            // Others is the amount without tax less the five method totals above; an amount of
            // 100.00 with cash 60.00 and VISA 30.00 leaves 10.00.
            content += method_others + "|";

            // GTO is gst?
            content += is_gst;

            // The line has no newline at the end; GenerateAndUpload adds it.
            return content;
        }
        /// <summary>
        /// An unset or non-numeric port setting gives 0, and that 0 goes on to the upload helpers
        /// as the port.
        /// </summary>
        private int GetFtpPort()
        {
            string port = AppDb.config.gto_ftp_port;
            if (string.IsNullOrEmpty(port)) {
                return 0;
            }
            if (int.TryParse(port, out int p)) {
                return p;
            }
            return 0;
        }
        /// <summary>
        /// With folder out and file a.txt this returns out/a.txt; with no folder set it returns the
        /// bare filename.
        /// </summary>
        private string GetFtpRemotePath(string filename)
        {
            string path = AppDb.config.gto_ftp_path;
            if (string.IsNullOrEmpty(path)) {
                return filename;
            }
            
            path += "/" + filename;
            
            return path;
        }
    }
}
