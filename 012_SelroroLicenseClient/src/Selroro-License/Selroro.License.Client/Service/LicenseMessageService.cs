/*
 * Sends an SMS through the license server and reports the outcome on the model passed in.
 */
using Selroro.Error;
using Selroro.Enum;
using Selroro.License.Client.Helper;
using Selroro.License.Client.Model;
using RestSharp;
using Selroro.License.Client.Infrastructure.Public;
using Selroro.License.Client.Request;
using Selroro.License.Client.Enum;
using Newtonsoft.Json;

namespace Selroro.License.Client.Service
{
    public class LicenseMessageService
    {
        private static readonly string uri = "sms";

        public LicenseMessageModel Send(LicenseMessageModel m)
        {
            // The model itself, error field included, is the request body.
            var result = RestHelper.Post(uri, m);

            if (string.IsNullOrEmpty(result))
            {
                m.error = ErrorHelper.Select(ErrorCode.ERROR);
                return m;
            }

            // The server answers with a bare JSON boolean, and any other body makes this throw
            // uncaught.
            var booleanResult = JsonConvert.DeserializeObject<bool>(result);
            if (booleanResult)
            {
                return m; //Sent Success
            }

            m.error = ErrorHelper.Select(ErrorCode.ERR_SEND_SMS);
            return m; //Sending Fail
        }
    }
}
