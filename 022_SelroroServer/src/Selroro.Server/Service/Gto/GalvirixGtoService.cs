/*
 * Builds a pipe-delimited sales summary for the day in m.datetime from that day's invoices, saves
 * it as a text file in the GTO location and uploads it. GenerateAndUpload names the file, reads
 * invoices and items, gets the record from GenerateLine, writes it and then uploads it by SFTP or
 * FTP. Machine id, port, tax rate and server settings all come from the shared AppDb.config, so it
 * must be loaded before any call.
 */
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Product.Item;
using System.Runtime.InteropServices;
using Telerik.Reporting;
using Telerik.Reporting.Processing;

namespace Selroro.Server.Service.Implementation.Gto
{
    public class GalvirixGtoService
    {
        private readonly InvoiceService _invoiceService;
        private readonly ItemService _itemService;

        public GalvirixGtoService(InvoiceService invoiceService, ItemService itemService)
        {
            _invoiceService = invoiceService;
            _itemService = itemService;
        }

        public bool GenerateAndUpload(GtoModel m)
        {
            var dataString = string.Empty;

            var datetime = m.datetime.ToString("yyyyMMdd");
            var time = DateTime.Now.ToString("hhmmss");
            // The name joins the machine id, the business date as yyyyMMdd and the current clock
            // time, so runs for the same date in different seconds produce separate files.
            string gtoFileName = $"{AppDb.config.gto_machine_id}_{datetime}_{time}.txt";
            var filePath = Location.GTO(gtoFileName);

            var invoices = _invoiceService.Read(m.datetime, false).invoice;
            var items = _itemService.Read(false).item;
            // Y when any item has a positive tax rate, otherwise N.
            var isGst = items.Any(x => x.tax_rate > 0) ? "Y" : "N";

            // The hour field is fixed at 0000, the batch id is the model's id, and the date is put
            // day-first for the record body.
            var line = GenerateLine(invoices.ToList(), m.datetime.ToString("ddMMyyyy"), "0000", m.id.ToString(), isGst);

            dataString += line;

            File.WriteAllText(filePath, dataString);

            // If the file is not found after writing, the method returns false and nothing is
            // uploaded.
            if (!File.Exists(filePath))
            {
                return false;
            }

            // FTP SETTING
            var ftpConn = new FtpConnModel()
            {
                port = GetFtpPort(),
                svr = AppDb.config.gto_ftp_svr,
                usr = AppDb.config.gto_ftp_usr,
                pwd = AppDb.config.gto_ftp_pwd
            };

            bool result = false;
            string ftpType = AppDb.config.gto_ftp_type.ToLower();
            // Only 'sftp', in any letter case, selects SftpHelper; every other value, including an
            // empty one, goes to plain FTP.
            switch (ftpType)
            {
                case "sftp":
                    result = SftpHelper.Upload(ftpConn, gtoFileName, filePath, true);
                    break;
                default:
                    result = FtpHelper.Upload(ftpConn, gtoFileName, filePath);
                    break;
            }
            if (result)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty or non-numeric gto_ftp_port yields 0 instead of throwing, and the upload
        /// helpers receive that 0 as the port.
        /// </summary>
        private int GetFtpPort()
        {
            string port = AppDb.config.gto_ftp_port;

            if (string.IsNullOrEmpty(port))
            {
                return 0;
            }

            if (int.TryParse(port, out int result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// The fields are, in order: machine id, date, batch id, hour, invoice count, pre-tax
        /// total, tax, discount and pax.
        /// </summary>
        string GenerateLine(List<global::Selroro.Server.Domain.Entities.Invoice> list, string datetime, string hour, string batch_id, string is_gst)
        {
            var result = string.Empty;

            result += AppDb.config.gto_machine_id + "|";
            result += datetime + "|";
            result += batch_id + "|";
            result += hour + "|";

            result += $"{list.Count}|";

            // The pre-tax amount per invoice is grand_total minus tax; for example, invoices of
            // 107.00/7.00 and 53.50/3.50 give 150.00.
            var subtotal = list.Sum(x => (x.grand_total - x.tax));
            var total = subtotal.ToString("0.00");
            result += total + "|";


            // Tax is worked out from the configured percentage, not summed from the invoices:
            // 150.00 at a tax_rate of 9 gives 13.50, rounded half away from zero to two places.
            var tax = subtotal * (AppDb.config.tax_rate / 100m);
            tax = Math.Round(tax, 2, MidpointRounding.AwayFromZero);
            result += tax.ToString("0.00") + "|";

            // The discount adds each invoice's discount_amount to line-level reductions, counting
            // only lines with a positive pre-discount subtotal; for example, 5.00 plus a line that
            // drops from 20.00 to 18.00 gives 7.00.
            var plusPositiveDiscount = Math.Round(
                list.Sum(x => x.discount_amount)
                + list.SelectMany(x => x.invoice_line)
                    .Where(x => x.subtotal_before_discount > 0).Sum(x => x.subtotal_before_discount - x.subtotal),
                2, MidpointRounding.AwayFromZero);
            result += plusPositiveDiscount.ToString("0.00") + "|";

            // The pax sum is the last field, so the record has no trailing pipe.
            result += list.Sum(x => x.pax).ToString();

            return result;
        }
    }
}
