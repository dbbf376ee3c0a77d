/*
 * Builds a text file of 24 pipe-delimited hourly sales lines for one day from paid invoices, then
 * uploads it by SFTP or FTP and returns whether the upload succeeded. GenerateAndUpload loads the
 * day's invoices, keeping those whose payment list is not null, and groups them by datetime_close
 * into one-hour windows. It passes each hour's group to GenerateLine, which computes totals per
 * tender type from the invoices and the shared AppDb.config. The file is written under
 * Global.Location.GTO before the upload step reads it by path.
 */
using Selroro.Server.Domain.Models;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Infrastructure;
namespace Selroro.Server.Service.Implementation.Gto
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;

    public class NpcGtoService : GtoBaseService
    {
        #region FIELD AND CONSTRUCTOR

        private readonly Implementation.Invoice.InvoiceService _invoiceService;
        private readonly Product.Item.ItemService _itemService;

        public NpcGtoService(Implementation.Invoice.InvoiceService invoiceService, Product.Item.ItemService itemService)
        {
            _invoiceService = invoiceService;
            _itemService = itemService;
        }

        #endregion




        public bool GenerateAndUpload(GtoModel m)
        {
            var ret = string.Empty;
            var ymd = m.datetime.ToString("yyyyMMdd");         
            // The name is "H", then the configured machine id, an underscore, the yyyyMMdd date
            // and ".txt". The same name is used for the local file and the remote upload.
            var fn = $"H{AppDb.config.gto_machine_id}_{ymd}.txt";
            var fp = Global.Location.GTO(fn);

            //get invoices according to date
            IEnumerable<Invoice> invoices = _invoiceService.Read(m.datetime,false).invoice.Where(x=>x.payment != null);
            List<ItemModel> goodsList = _itemService.Read(false).item;
            var is_gst = AppDb.config.tax ? "Y" : "N";

            /*
             * Loop through each hour of the whole day.
             * Filter the invoice list to get specific hour.
             * Include that hour in text file.
             * Repeat until 23 hour done
             */

            for (int i = 0; i < 24; i++)
            {

               var hh = i.ToString("00");
               // The hour bounds are built by formatting the day with a fixed time and parsing it
               // back with Convert.ToDateTime, so the parse follows the current culture. The end
               // bound is inclusive at hh:59:59.
               var datetime_start = Convert.ToDateTime(m.datetime.ToString("yyyy-MM-dd " + hh + ":00:00"));
               var datetime_end = Convert.ToDateTime(m.datetime.ToString("yyyy-MM-dd " + hh + ":59:59"));
               var hourlyInvoices = invoices.Where(x=> x.datetime_close>= datetime_start && x.datetime_close <= datetime_end).ToList();
               var line = GenerateLine(hourlyInvoices, m.datetime.ToString("ddMMyyyy"), hh, m.id.ToString(),is_gst);
               // Every hour from 00 to 23 gets a line, even with no invoices. Such a line has
               // count 0 and 0.00 amounts. Each line, including the last, ends with
               // Environment.NewLine.
               ret = ret + line + Environment.NewLine;
            }


            // WriteAllText replaces any existing file of the same name, so rerunning for the same
            // day overwrites the earlier output.
            File.WriteAllText(fp, ret);

            // Returns false without attempting an upload when the file is not present after
            // writing.
            if (!File.Exists(fp)) {
                return false;
            }


            //upload to ftp
            var ftpModel = new FtpConnModel
            {
                port = GetFtpPort(),
                svr = AppDb.config.gto_ftp_svr,
                usr = AppDb.config.gto_ftp_usr,
                pwd = AppDb.config.gto_ftp_pwd
            };


            var ftpResult = false;

            // The type is compared in lower case. Only "sftp" selects the SFTP helper, and any
            // other value falls through to plain FTP.
            switch (AppDb.config.gto_ftp_type.ToLower())
            {
                case "sftp":
                    ftpResult = Helper.SftpHelper.Upload(ftpModel, fn, fp, true);
                    break;
                default:
                    ftpResult = Helper.FtpHelper.Upload(ftpModel, fn, fp);
                    break;
            };

            // The result is the helper's upload outcome. The local file stays on disk either way.
            if (ftpResult)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns 18 fields: machine id, batch, date (ddMMyyyy), hour, invoice count, then amounts
        /// formatted "0.00", then pax, and finally the GST flag, with no trailing pipe.
        /// </summary>
        private string GenerateLine(List<Invoice> list, string datetime, string hour, string batch_id, string is_gst) {
            string ret = string.Empty;
            ret += AppDb.config.gto_machine_id + "|"; // gto_machine_id
            ret += batch_id + "|"; // batch_id
            ret += datetime + "|";// date (dd MM yyyy)
            ret += hour + "|";// hour

            //IN - Invoice In
            ret += $"{list.Count}|";// invoice count            

            // Gross excludes tax. For example, grand_total 10.70 with tax 0.70 gives 10.00.
            decimal gross_sales_forthehour = list.Sum((Invoice x) => x.grand_total - x.tax);
            string value = gross_sales_forthehour.ToString("0.00");            
            ret += value + "|";// Gts Sales Amt

            decimal gst_collected_forthehour = list.Sum((Invoice x) => x.tax);
            string value2 = gst_collected_forthehour.ToString("0.00");   
            ret += value2 + "|";// Gst Amt
            // Adds invoice-level discount_amount to the per-line reductions
            // (subtotal_before_discount minus subtotal) of lines whose pre-discount subtotal is
            // positive. The sum is rounded to two places away from zero. For example, 1.00 plus a
            // line going from 5.00 to 4.50 gives 1.50.
            string value3 = Math.Round(list.Sum((Invoice x) => x.discount_amount) + (from x in list.SelectMany((Invoice x) => x.invoice_line)
                where x.subtotal_before_discount > 0m
                select x into z
                select z.subtotal_before_discount - z.subtotal).Sum(), 2, MidpointRounding.AwayFromZero).ToString("0.00");

            ret += value3 + "|";// Discount Amt
            
            string value5 = list.Sum((Invoice x) => x.service_charge).ToString("0.00");
            ret += value5 + "|";// Service Charge Amt
            
            string value6 = list.Sum((Invoice x) => x.pax).ToString();
            ret += value6 + "|";// Pax
            
            // Net tendered on cash payments (tender minus change), less the whole tax of each
            // invoice that has at least one cash payment. For example, tender 20.00 with change
            // 9.30 and tax 0.70 gives 10.70 - 0.70 = 10.00.
            decimal cash_sales_forthehour = list.SelectMany((Invoice x) => x?.payment).Where((PaymentModel x) => x.payment_method.is_cash).Sum((PaymentModel x) => x.tender_amount - x.change_amount) - (from x in list
           where x.payment.Any((PaymentModel y) => y.payment_method.is_cash)
           select x).Sum((Invoice x) => x.tax);
            string value7 = cash_sales_forthehour.ToString("0.00");
            ret += value7 + "|";// Cash Sales Amt
            
            // Same pattern as cash, but matching NETS by exact, case-sensitive codename or
            // payment_method_code strings.
            decimal nets_sales_forthehour = list.SelectMany((Invoice x) => x.payment).Where((PaymentModel x) => x.payment_method.codename == "nets" || x.payment_method.payment_method_code == "NETS").Sum((PaymentModel x) => x.tender_amount - x.change_amount) - (from x in list
           where x.payment.Any((PaymentModel y) => y.payment_method.codename == "nets" || y.payment_method.payment_method_code == "NETS")
           select x).Sum((Invoice x) => x.tax);
            string value8 = nets_sales_forthehour.ToString("0.00");
            ret += value8 + "|";// Nets Sales Amt
            
            decimal vi_sales_forthehour = list.SelectMany((Invoice x) => x.payment).Where((PaymentModel x) => x.payment_method.codename == "visa" || x.payment_method.payment_method_code == "VISA").Sum((PaymentModel x) => x.tender_amount - x.change_amount) - (from x in list
           where x.payment.Any((PaymentModel y) => y.payment_method.codename == "visa" || y.payment_method.payment_method_code == "VISA")
           select x).Sum((Invoice x) => x.tax);
            string value9 = vi_sales_forthehour.ToString("0.00");
            ret += value9 + "|";// VI Sales Amt
            
            // Mastercard is matched by any of three spellings across codename and
            // payment_method_code.
            decimal mc_sales_forthehour = list.SelectMany((Invoice x) => x.payment).Where((PaymentModel x) => x.payment_method.codename == "mast" || x.payment_method.payment_method_code == "mc" || x.payment_method.payment_method_code == "MAST").Sum((PaymentModel x) => x.tender_amount - x.change_amount) - (from x in list
           where x.payment.Any((PaymentModel y) => y.payment_method.codename == "mast" || y.payment_method.payment_method_code == "mc" || y.payment_method.payment_method_code == "MAST")
           select x).Sum((Invoice x) => x.tax);
            string value10 = mc_sales_forthehour.ToString("0.00");
            ret += value10 + "|";// MC Sales Amt
            
            decimal amex_sales_forthehour = list.SelectMany((Invoice x) => x.payment).Where((PaymentModel x) => x.payment_method.codename == "AMEX" || x.payment_method.payment_method_code == "amex").Sum((PaymentModel x) => x.tender_amount - x.change_amount) - (from x in list
           where x.payment.Any((PaymentModel y) => y.payment_method.codename == "AMEX" || y.payment_method.payment_method_code == "amex")
           select x).Sum((Invoice x) => x.tax);
            string value11 = amex_sales_forthehour.ToString("0.00");
            ret += value11 + "|";// Amex Sales Amt

            // Voucher is always written as 0.00.
            string value12 = "0.00";
            ret += value12 + "|";// Voucher Amt
            
            // The remainder after subtracting the five named tenders from gross. For example, a
            // 10.00 gross paid fully in cash gives 0.00.
            string value13 = (gross_sales_forthehour - cash_sales_forthehour - nets_sales_forthehour - vi_sales_forthehour - mc_sales_forthehour - amex_sales_forthehour).ToString("0.00"); 
            ret += value13 + "|";// Other Modes of Payment Amt

            // "Y" or "N" from config.tax, set once per file by the caller.
            ret += is_gst;// Is GST
            return ret;
        }
    }
}
