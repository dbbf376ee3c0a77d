/*
 * Writes one text file for each invoice read for the GTO datetime, in id order. Each file holds a
 * single pipe-separated line made by GenerateLine. The file is named from the machine id and the
 * invoice's close time. Upload then sends the files in that same order over SFTP or FTP. It stops
 * at the first missing file or failed upload and returns false; uploads done before that point
 * stay on the server.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Invoice;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Gto
{
    public class CnptGtoService
    {
        private readonly InvoiceService _invoiceService;

        public CnptGtoService(InvoiceService invoiceService)
        {
            _invoiceService = invoiceService;
        }

        public bool GenerateAndUpload(GtoModel m)
        {
            List<string> files = new List<string>();

            Selroro.Server.Domain.Entities.Invoice[] inv_lst = _invoiceService.Read(m.datetime, false).invoice;

            foreach (Selroro.Server.Domain.Entities.Invoice inv in inv_lst.OrderBy(x => x.id))
            {
                // content starts empty for each invoice, so each file holds only its own line.
                string content = string.Empty;

                string str_date = inv.datetime_close.ToString("yyyyMMdd");
                string str_time = inv.datetime_close.ToString("HHmmss");
                string filename = $"{AppDb.config.gto_machine_id}_{str_date}_{str_time}.txt";
                string file = Location.GTO(filename);

                string str_line = this.GenerateLine(inv);
                content += str_line;

                File.WriteAllText(file, content);

                files.Add(file);
            }

            return this.Upload(files);
        }

        private bool Upload(List<string> files)
        {
            // ret starts true, so an empty list returns true without connecting.
            bool ret = true;

            FtpConnModel connm = new FtpConnModel
            {
                port = GetFtpPort(),
                svr = AppDb.config.gto_ftp_svr,
                usr = AppDb.config.gto_ftp_usr,
                pwd = AppDb.config.gto_ftp_pwd
            };

            foreach (string file in files)
            {
                // make sure the file exist
                if (!File.Exists(file))
                {
                    ret = false;
                    // break skips all remaining files; no later file is tried after one failure.
                    break;
                }

                string _filename = Path.GetFileName(file);
                // The path is joined with no separator, so a folder setting needs its own trailing
                // slash to act as a directory.
                string _fileremote = AppDb.config.gto_ftp_path + _filename;
                // Any gto_ftp_type other than "sftp" in some letter case goes to FTP.
                if (AppDb.config.gto_ftp_type.ToLower() == "sftp")
                {
                    if (!SftpHelper.Upload(connm, _fileremote, file, true))
                    {
                        ret = false;
                        break;
                    }
                }
                else // default to ftp
                {
                    if (!FtpHelper.Upload(connm, _fileremote, file))
                    {
                        ret = false;
                        break;
                    }
                }
            }

            return ret;
        }

        private int GetFtpPort()
        {
            string port = AppDb.config.gto_ftp_port;
            if (string.IsNullOrEmpty(port))
                return 0;

            int val;
            if (int.TryParse(port, out val))
            {
                return val;
            }

            return 0;
        }

        private string GenerateLine(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            string value = string.Empty;

            // Total discount is the invoice discount_amount plus, for lines with a positive
            // pre-discount subtotal, subtotal_before_discount − subtotal.
            decimal disc = invoice.discount_amount
                + invoice.invoice_line
                .Where(x => x.subtotal_before_discount > 0)
                .Sum(x => x.subtotal_before_discount - x.subtotal);

            if (invoice.discount_list != null)
                disc += invoice.discount_list.Sum(x => x.discount_amount);

            // E.g. 5 + (20 − 18) + a listed 1.255 = 8.255, which rounds away from zero to 8.26.
            disc = Math.Round(disc, 2, MidpointRounding.AwayFromZero);

            value += AppDb.config.gto_machine_id + "|";
            value += invoice.ref_id + "|";

            // Three tender slots follow: each amount is tender_amount − change_amount with its
            // type code, e.g. 50 tendered with 7.50 change gives "42.50|1|" for cash; empty slots
            // get "0.00|0|" and payments after the third are left out.
            if (invoice.payment.Count > 0)
            {
                string val = (invoice.payment[0].tender_amount - invoice.payment[0].change_amount).ToString("0.00");
                value += val + "|";
                value += this.GetPaymentType(invoice.payment[0]) + "|";
            }
            else
            {
                value += "0.00|";
                value += "0|";
            }

            if (invoice.payment.Count > 1)
            {
                string val = (invoice.payment[1].tender_amount - invoice.payment[1].change_amount).ToString("0.00");
                value += val + "|";
                value += this.GetPaymentType(invoice.payment[1]) + "|";
            }
            else
            {
                value += "0.00|";
                value += "0|";
            }

            if (invoice.payment.Count > 2)
            {
                string val = (invoice.payment[2].tender_amount - invoice.payment[2].change_amount).ToString("0.00");
                value += val + "|";
                value += this.GetPaymentType(invoice.payment[2]) + "|";
            }
            else
            {
                value += "0.00|";
                value += "0|";
            }

            value += invoice.tax.ToString("0.00") + "|";
            // Unlike tax, disc uses the default decimal format, so it is not forced to two decimal
            // places.
            value += $"{disc}|";
            value += invoice.datetime_close.ToString("yyyyMMdd") + "|";

            // Hour, minute and second are separate fields, in 24-hour two-digit form.
            string hh = invoice.datetime_close.ToString("HH");
            value += hh + "|";

            string mm = invoice.datetime_close.ToString("mm");
            value += mm + "|";

            string ss = invoice.datetime_close.ToString("ss");
            value += ss + "|";

            value += $"{invoice.pax}|";
            // The line ends with pax and a constant 0 and has no trailing separator, giving 16
            // fields in all.
            value += '0';

            return value;
        }

        private string GetPaymentType(PaymentModel payment)
        {
            // Codes are matched case-sensitively; any other code, such as "nets" in lower case,
            // maps to "8".
            switch (payment.payment_method.payment_method_code)
            {
                case "CASH":
                    return "1";
                case "VISA":
                    return "2";
                case "MAST":
                    return "3";
                case "AMEX":
                    return "4";
                case "NETS":
                    return "5";
                default:
                    return "8";
            }
        }
    }
}
