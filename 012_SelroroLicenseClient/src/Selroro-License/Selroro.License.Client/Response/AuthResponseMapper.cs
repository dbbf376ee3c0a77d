/*
 * Shape of the server's auth reply. LicenseAuthService reads status_code and reason_code only.
 */
using Selroro.License.Client.Enum;

namespace Selroro.License.Client.Response
{
    public class AuthResponseMapper
    {
        public ResponseStatusCode status_code { get; set; }

        public ResponseReasonCode reason_code { get; set; }

        public string status_description { get; set; }

        public object payload { get; set; }
    }
}
