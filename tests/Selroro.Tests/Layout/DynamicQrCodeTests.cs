/*
 * Asks for table 7's dynamic QR code with a fresh ConfigModel and checks that the request still
 * reaches the generate-dynamic-qrcode endpoint of the `cloud` server, yet no QR code is made there
 * and the response's short URL and image URL stay null.
 */
using IdentityServer;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service;
using Xunit;

namespace Selroro.Tests.Layout
{
    /// <summary>A table's dynamic QR code from the identity/cloud server (its stand-in, set through the setting).</summary>
    [Collection("Database")]
    public class DynamicQrCodeTests
    {
        [Fact]
        public async Task The_unlicensed_servers_request_is_refused_and_answers_no_qr_code()
        {
            using var cloud = new IdentityServerStandIn();
            Environment.SetEnvironmentVariable("AppSpace__IdentityServerTestUrl", cloud.Url);
            // Only the authority of the cloud URL is used here, that is host and port with no
            // scheme or path.
            Environment.SetEnvironmentVariable("Internet__CheckHost", new Uri(cloud.Url).Authority);
            // The shared AppDb.config is kept so the finally block can put it back for later tests
            // in the Database collection.
            var config = AppDb.config;
            try
            {
                AppDb.IdentityServerUrl = AppSpace.IdentityServerTestUrl;
                AppDb.config = new ConfigModel();

                var response = await new DynamicQrCodeClient().GetDynamicQrCodeAsync(7);

                // The recorded request line shows the client put the table id 7 into the path.
                Assert.Contains("GET /api/v1/merchants/merchant/tables/7/generate-dynamic-qrcode", cloud.Requests);
                Assert.Empty(cloud.QrCodes);
                Assert.Null(response.ShortUrl);
                Assert.Null(response.QrCodeImageUrl);
            }
            finally
            {
                Environment.SetEnvironmentVariable("Internet__CheckHost", null);
                AppDb.IdentityServerUrl = null;
                AppDb.config = config;
            }
        }
    }
}
