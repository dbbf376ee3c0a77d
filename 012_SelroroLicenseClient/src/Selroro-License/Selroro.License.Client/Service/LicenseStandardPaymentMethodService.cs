/*
 * Fetches the standard payment method list with Flurl, calling the configured server directly
 * without RestHelper's preflight.
 */
using Flurl;
using Flurl.Http;
using Selroro.License.Client.Infrastructure.Public;
using Selroro.License.Client.Model;

namespace Selroro.License.Client.Service
{
    public class LicenseStandardPaymentMethodService
    {
        private static readonly string uri = "payment/method";

        public StandardPaymentMethodModels Get()
        {
            // Built before the call so an HTTP failure returns an empty wrapper rather than null.
            var result = new StandardPaymentMethodModels();

            try
            {
                result = LicenseConfiguration.GetServer()
                .AppendPathSegment(uri)
                .WithBasicAuth(LicenseConfiguration.GetApiId(), LicenseConfiguration.GetApiKey())
                .GetJsonAsync<StandardPaymentMethodModels>()
                .GetAwaiter()
                .GetResult();
                return result;
            }
            catch (FlurlHttpException)
            {
                return result;
            }
        }
    }
}
