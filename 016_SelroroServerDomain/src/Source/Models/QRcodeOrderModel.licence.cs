/*
 * License model for QR code ordering that combines a variant taken from the config with a table, a
 * folder and a license id; config must not be null when the full constructor is used.
 */
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;

namespace Selroro.Server.Domain.Models
{
    public class QRcodeOrderLicenseModel
    {
        public int variant { get; set; }
        public int license_id { get; set; }
        public TableModel table { get; set; }

        public string folder { get; set; }
        public QRcodeOrderLicenseModel() { }
        public QRcodeOrderLicenseModel(ConfigModel config, TableModel table, string folder, int license_id)
        {
            this.variant = config.variant;
            this.table = table;
            this.folder = folder;
            this.license_id = license_id;
        }
    }
}
