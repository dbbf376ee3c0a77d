/*
 * Builds a one-line CSV with the net sales of the invoices read for the GTO datetime. It writes
 * that line to a local file in the GTO folder. It then uploads the file over SFTP or FTP, as set
 * by gto_ftp_type. Returns true only if the file exists after writing and the upload reports
 * success.
 */
using System;
using System.Linq;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Domain.Models;
using Selroro.Server.Helper;
using Selroro.Server.Global;
using System.IO;
using Selroro.Server.Infrastructure;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Service.Implementation.Gto
{
    public class BkptGtoService
    {
        private readonly InvoiceService _invoiceService;

        public BkptGtoService(InvoiceService invoiceService)
        {
            _invoiceService = invoiceService;
        }

        public bool GenerateAndUpload(GtoModel m)
        {
            string content = string.Empty;

            // The second argument is passed as false to the invoice read; the invoice array of the
            // result is used.
            Selroro.Server.Domain.Entities.Invoice[] inv_lst = _invoiceService.Read(m.datetime, false).invoice;

            string str_date_time = m.datetime.ToString("yyyy-MM-ddTHH:mm:ss");
            string filename_datetime = m.datetime.ToString("yyMMddHHmmss");
            // Net sales are the sum of grand_total minus tax, e.g. 107.00−7.00 and 53.50−3.50 give
            // "150.00"; no invoices give "0.00".
            string str_total_amt_mkt = inv_lst.Sum(x => (x.grand_total - x.tax)).ToString("0.00");
            // Fields are mall id, machine id, a constant 1, the ISO-style timestamp and the
            // amount.
            string str_line = $"{AppDb.config.gto_mall_id},{AppDb.config.gto_machine_id},1,{str_date_time},{str_total_amt_mkt}";

            // The name is mall id + machine id + the 12-digit yyMMddHHmmss stamp + ".csv"; the
            // same name is used locally and remotely.
            string filename = AppDb.config.gto_mall_id + AppDb.config.gto_machine_id + filename_datetime + ".csv";
            string file = Location.GTO(filename);

            content = str_line;

            File.WriteAllText(file, content);

            // make sure the file exist
            if (!File.Exists(file))
                return false;

            FtpConnModel connm = new FtpConnModel
            {
                port = GetFtpPort(),
                svr = AppDb.config.gto_ftp_svr,
                usr = AppDb.config.gto_ftp_usr,
                pwd = AppDb.config.gto_ftp_pwd
            };

            bool b = false;
            // Only "sftp" in any letter case selects SFTP; every other value, including "ftp",
            // uses FTP.
            switch(AppDb.config.gto_ftp_type.ToLower())
            {
                case "sftp":
                    b = SftpHelper.Upload(connm, filename, file, true);
                    break;
                case "ftp":
                default:
                    b = FtpHelper.Upload(connm, filename, file);
                    break;
            }

            if (b)
                return true;

            return false;
        }

        private int GetFtpPort()
        {
            // An empty or non-numeric port setting yields 0.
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
    }
}
