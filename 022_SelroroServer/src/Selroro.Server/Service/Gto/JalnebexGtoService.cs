/*
 * Writes a one-line daily takings record for m.datetime and uploads it to the configured server.
 * GenerateAndUpload reads that day's invoices and formats the machine id, date, model id, invoice
 * count, summed grand total and summed tax. It writes them to TD_<yyyyMMdd>.txt and then sends the
 * file by SFTP or FTP according to AppDb.config.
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
using Telerik.Reporting;
using Telerik.Reporting.Processing;

namespace Selroro.Server.Service.Implementation.Gto
{
    public class JalnebexGtoService
    {
        private readonly InvoiceService _invoiceService;

        public JalnebexGtoService(InvoiceService invoiceService)
        {
            _invoiceService = invoiceService;
        }

        public bool GenerateAndUpload(GtoModel m)
        {
            var invoices = _invoiceService.Read(m.datetime, false).invoice;
            var shtd = m.datetime.ToString("yyyyMMdd");
            var count = invoices.Length;
            var total = invoices.Sum(x => x.grand_total).ToString("0.00");
            var tax = invoices.Sum(x => x.tax).ToString("0.00");
            
            // Totals are summed straight from the invoice fields: grand totals of 107.00 and 53.50
            // with taxes of 7.00 and 3.50 give a count of 2, a total of 160.50 and tax of 10.50.
            string dataString = $"{AppDb.config.gto_machine_id}|{shtd}|{m.id}|{count}|{total}|{tax}";
            // The name depends only on the date, so rerunning for the same day overwrites the
            // earlier file before the upload.
            string fileName = "TD_" + shtd + ".txt";
            string filePath = Location.GTO(fileName);
            File.WriteAllText(filePath, dataString);

            // A file that is missing after the write ends the call with false and no upload.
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
            // 'sftp' in any letter case uses SftpHelper, with a true flag passed as its last
            // argument; any other type value goes to FtpHelper.
            switch (ftpType)
            {
                case "sftp":
                    result = SftpHelper.Upload(ftpConn, fileName, filePath, true);
                    break;
                default:
                    result = FtpHelper.Upload(ftpConn, fileName, filePath);
                    break;
            }
            if (result)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// An empty or unparsable port setting gives 0, which is passed on as the connection port.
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
    }
}
