/*
 * Asks the identity server for a table's dynamic QR code, authenticating with the locally stored
 * signed license. An empty response stands for "no code" whether the machine is offline or the
 * call fails, so callers never get an exception from this client.
 */
using System;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using Microsoft.Extensions.Hosting;
using Selroro.License.Core.Model;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Utils;
using Selroro.Domain.Shared;
using Sentry;

namespace Selroro.Server.Service
{
    public class DynamicQrCodeClient
    {
        public class DynamicQrCodeResponse : Response
        {
            public string? ShortUrl { get; set; }
            public string? QrCodeImageUrl { get; set; }
        }

        public async Task<DynamicQrCodeResponse> GetDynamicQrCodeAsync(int tableId)
        {
            try
            {
                // With no connection or offline mode set, no request is made at all.
                if (!MiscUtils.Internet() || AppDb.config.offline_mode)
                    return new DynamicQrCodeResponse();
                
                
                SignedLicenseModel sl = Licensing.Read(false);

                string apiPath = $"/api/v1/merchants/merchant/tables/{tableId}/generate-dynamic-qrcode";
                
                // The license id and api key become the Basic auth user and password. Passing
                // false to AppendPathSegment leaves the slashes in apiPath as path separators.
                return await AppDb.IdentityServerUrl
                    .AppendPathSegment(apiPath, false)
                    .WithBasicAuth(sl.id.ToString(), sl.api_key)
                    .GetJsonAsync<DynamicQrCodeResponse>();
            }
            catch (Exception ex)
            {
                // The failure is reported to Sentry, and the caller receives empty fields instead
                // of an error.
                SentrySdk.CaptureException(ex);
                return new DynamicQrCodeResponse();
            }
        }
    }
}
