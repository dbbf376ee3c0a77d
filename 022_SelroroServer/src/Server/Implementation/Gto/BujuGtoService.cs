/*
 * Builds a fixed-width daily sales line for the GTO datetime and writes it to a local file. The
 * file name is built from the machine id and a three-digit counter taken from m.id. It uploads the
 * file under the configured remote folder over SFTP or FTP. Returns true only when the file exists
 * after writing and the upload succeeds.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Service.Implementation.Invoice;
using System;
using System.IO;
using System.Linq;
using Selroro.Server.Infrastructure;

namespace Selroro.Server.Service.Implementation.Gto
{
    public class BujuGtoService
    {
        private readonly InvoiceService _invoiceService;

        public BujuGtoService(InvoiceService invoiceService)
        {
            _invoiceService = invoiceService;
        }

        public bool GenerateAndUpload(GtoModel m)
        {
            string content = string.Empty;

            Selroro.Server.Domain.Entities.Invoice[] inv_lst = _invoiceService.Read(m.datetime, false).invoice;

            string str_date = m.datetime.ToString("yyyyMMdd");
            // The format pads the integer part to eight digits: a net total of 150 becomes
            // "00000150.00"; totals of 100000000 or more give a longer field.
            string str_total_mkt_amt = inv_lst.Sum(x => (x.grand_total - x.tax)).ToString("00000000.00");
            // Prefix D, machine id, yyyyMMdd and the amount, joined with no separators.
            string str_line = $"D{AppDb.config.gto_machine_id}{str_date}{str_total_mkt_amt}";

            // The extension cycles through three digits: id 1 gives ".000", id 1000 gives ".999"
            // and id 1001 gives ".000" again.
            string filename = $"D{AppDb.config.gto_machine_id}.{((m.id - 1) % 1000).ToString("000")}";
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

            // Only the remote name gets the folder; the local file keeps the bare name.
            filename = this.GetFtpRemotePath(filename);

            bool b = false;
            // Only "sftp" in any letter case selects SFTP; all other values fall back to FTP.
            switch (AppDb.config.gto_ftp_type.ToLower())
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
            string port = AppDb.config.gto_ftp_port;
            // An empty or unparsable port setting gives 0.
            if (string.IsNullOrEmpty(port))
                return 0;

            int val;
            if(int.TryParse(port, out val))
            {
                return val;
            }

            return 0;
        }

        private string GetFtpRemotePath(string filename)
        {
            // With no path configured the bare name is used; otherwise "/" joins them, e.g. path
            // "in" gives "in/" + filename.
            string path = AppDb.config.gto_ftp_path;
            if (string.IsNullOrEmpty(path))
                return filename;

            path += "/" + filename;
            return path;
        }
    }
}
