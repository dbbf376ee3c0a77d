/*
 * Tests the server licence check and the licence client. With no licence file, or with one whose
 * signature doesn't match the key being checked, Licensing.Read reports id 0 with state NotFound
 * or Invalid and grants no POS devices. The auth client maps a refusal from the
 * LicenseServerStandIn into UNKNOWN_ERROR.
 */
using System.Security.Cryptography;
using System.Text;
using LicenseServer;
using Selroro.Interfaces;
using Selroro.License.Client.Infrastructure.Public;
using Selroro.License.Client.Request;
using Selroro.License.Client.Service;
using Selroro.License.Core.Licensing;
using Selroro.License.Core.Model;
using Selroro.License.Core.Signing;
using Selroro.Server.Service.Implementation.License;
using Xunit;

namespace Selroro.Tests.License
{
    /// <summary>The licence check (server Licensing, 013 verifier) and the licence-server client (job L3).</summary>
    public class LicensingTests
    {
        [Fact]
        public void Without_a_licence_file_the_server_runs_unlicensed()
        {
            // The file is removed so Read finds nothing at LicenseStore.Path.
            File.Delete(LicenseStore.Path);

            var license = Licensing.Read(true);

            Assert.Equal(0, license.id);
            Assert.Equal(LicenseState.NotFound, license.state);
            Assert.Equal(0, Licensing.GetDeviceQuota(SystemCode.POS));
            // With no licence, device audits are refused.
            Assert.False(Licensing.AuditDevice("device-1", "127.0.0.1"));
        }

        [Fact]
        public void A_licence_signed_with_another_key_is_refused()
        {
            using var product = new RSACryptoServiceProvider(2048);
            using var other = new RSACryptoServiceProvider(2048);
            // If this content were accepted, the POS quota would be 5. The later quota of 0 shows
            // it was rejected.
            var content = Encoding.UTF8.GetBytes("{\"id\":7,\"api_key\":\"k\",\"device_quota\":{\"POS\":5}}");
            // The licence file has two lines: the base64 content, then its base64 RSA SHA-256
            // PKCS#1 signature, here made with the wrong key.
            File.WriteAllLines(LicenseStore.Path, new[]
            {
                Convert.ToBase64String(content),
                Convert.ToBase64String(other.SignData(content, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
            });
            try
            {
                // ExportCspBlob(false) exports only the public half of the product key.
                var productKey = Convert.ToBase64String(product.ExportCspBlob(false));
                Assert.Null(new LicenseVerifier().WithRsaPublicKey(productKey).Load(LicenseStore.Path));

                var license = Licensing.Read(true);
                Assert.Equal(0, license.id);
                Assert.Equal(LicenseState.Invalid, license.state);
                Assert.Equal(0, Licensing.GetDeviceQuota(SystemCode.POS));
            }
            finally
            {
                File.Delete(LicenseStore.Path);
                // Reading again after the delete returns Licensing's state to the no-file case for
                // later tests.
                Licensing.Read(true);
            }
        }

        [Fact]
        public void The_licence_client_gets_the_servers_refusal()
        {
            using var server = new LicenseServerStandIn();
            LicenseConfiguration.SetServer(server.Url);
            LicenseConfiguration.SetApiId("0");

            var req = new LicenseAuthService().Process(new AuthRequest { request = RequestCode.REQUEST_FOR_OTP, phone_no = "0123456789" });

            Assert.Equal(ErrorCode.UNKNOWN_ERROR, req.error.code);
            // The client first calls /network on the configured server, and the refusal there ends
            // as UNKNOWN_ERROR.
            Assert.Contains("GET /network", server.Requests);
        }
    }
}
