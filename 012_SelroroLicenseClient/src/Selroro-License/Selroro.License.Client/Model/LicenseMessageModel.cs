/*
 * SMS request posted to the server's sms path by LicenseMessageService, which sets error on this
 * same object when sending fails.
 */
using Selroro.Error;
using Selroro.License.Client.Enum;
using System.Collections.Generic;

namespace Selroro.License.Client.Model
{
    public class LicenseMessageModel
    {
        public int license_id { get; set; }

        public List<string> destination_list { get; set; }

        public string message { get; set; }

        public SmsType type { get; set; }

        public ErrorModel error { get; set; }
    }
}
