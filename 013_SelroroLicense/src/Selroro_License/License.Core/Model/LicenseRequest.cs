/*
 * Carries an api_key for a license call together with any ErrorModel met.
 */
using Selroro.Interfaces;

namespace Selroro.License.Core.Model
{
    public class LicenseRequest
    {
        public string api_key { get; set; }

        public ErrorModel error { get; set; }
    }
}
