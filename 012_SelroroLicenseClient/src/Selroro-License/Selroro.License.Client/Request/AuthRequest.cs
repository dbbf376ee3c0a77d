/*
 * Caller-facing auth request. LicenseAuthService.Process returns this same instance, setting error
 * when a step fails and leaving it untouched on success.
 */
using Selroro.Interfaces;
using Selroro.License.Client.Enum;

namespace Selroro.License.Client.Request
{
    public class AuthRequest
    {
        public string phone_country_code { get; set; }
        public string phone_no { get; set; }
        public string otp { get; set; }
        public RequestCode request { get; set; }
        public ErrorModel error { get; set; }
    }
}
