/*
 * Builds QR codes for table self-ordering. Generate empties the table folder, then for each table
 * writes a PNG that encodes JSON of the config, the table, the media route and the license id. It
 * zips the folder into table.zip beside it and returns the zip's media route. The request overload
 * runs Generate first and then emails that zip to the given recipients, returning
 * EmailService.Send's result.
 */
using Newtonsoft.Json;
using QRCoder;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Email;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Service.Implementation.Setting;
using System.IO;
using System.IO.Compression;

namespace Selroro.Server.Service.Implementation.Qrcode
{
    public class QRcodeOrderingMiscService
    {
        private readonly TableService _tableService;
        private readonly ConfigService _configService;
        private readonly QRCodeGenerator _qRCodeGenerator;
        private readonly EmailService _emailService;

        public QRcodeOrderingMiscService(TableService tableService, ConfigService configService, QRCodeGenerator qRCodeGenerator, EmailService emailService)
        {
            _tableService = tableService;
            _configService = configService;
            _qRCodeGenerator = qRCodeGenerator;
            _emailService = emailService;
        }

        // one QR code a table for the customers' self-ordering, put together in a zip under the QR code media
        public string Generate()
        {
            var folder = Path.Combine(AppDb.path_root, Location.QrcodeMedia(), "table");
            // The folder is emptied first so that codes of tables removed since the last run do
            // not end up in the zip.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);

            var config = _configService.Read();
            var license_id = Licensing.Read().id;
            foreach (var table in _tableService.Read().table)
            {
                var m = new QRcodeOrderLicenseModel(config, table, Location.QrcodeMediaRoute(), license_id);
                // ECC level Q lets a code be read with about a quarter of its codewords damaged.
                var data = _qRCodeGenerator.CreateQrCode(JsonConvert.SerializeObject(m), QRCodeGenerator.ECCLevel.Q);
                // The id in the file name keeps two tables with the same name apart, and
                // GetGraphic(20) draws 20 pixels per module.
                File.WriteAllBytes(Path.Combine(folder, $"{table.name}_{table.id}.png"), new PngByteQRCode(data).GetGraphic(20));
            }

            var zip = Zip();
            // ZipFile.CreateFromDirectory throws when the target exists, so an old zip is removed
            // first; the zip sits beside the folder, so it is not packed into itself.
            if (File.Exists(zip))
                File.Delete(zip);
            ZipFile.CreateFromDirectory(folder, zip);

            // Returns the media route of the zip, not its file path on disk.
            return $"{Location.QrcodeMediaRoute()}/{Path.GetFileName(zip)}";
        }

        public int Generate(QRcodeOrderRequest req)
        {
            // The codes are rebuilt before mailing, so the attachment matches the current tables.
            Generate();

            // The model is set on the shared service before Send, which sends whatever model it
            // holds.
            _emailService.EmailModel = new EmailModel
            {
                recipients = req.recipients,
                attachments = new[] { Zip() },
                subject = "QR code ordering",
                content = "The QR codes of the tables for ordering are attached."
            };
            return _emailService.Send();
        }

        /// <summary>
        /// Both Generate methods use this one path, so the email attaches the same zip that
        /// Generate wrote.
        /// </summary>
        private static string Zip() => Path.Combine(AppDb.path_root, Location.QrcodeMedia(), "table.zip");
    }
}
