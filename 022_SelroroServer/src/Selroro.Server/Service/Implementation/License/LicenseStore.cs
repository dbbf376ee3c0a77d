/*
 * Reads the signed licence from license.lic in the application folder and caches it. The cache is
 * one static field shared by all callers. GetSignedLicense loads the licence on first use or when
 * refresh is true, and otherwise returns the cached instance. Load marks a missing file NotFound.
 * A file the RSA verifier rejects, or one that fails to parse, is marked Invalid. A verified,
 * deserialized payload is marked Valid.
 */
using Newtonsoft.Json;
using Selroro.License.Core.Licensing;
using Selroro.License.Core.Model;
using Selroro.License.Core.Signing;

namespace Selroro.Server.Service.Implementation.License;

public static class LicenseStore
{
    // The product's public key (Base64 CSP blob) is not part of this repository.
    private const string PublicKey = "LICENSE_PUBLIC_KEY_PLACEHOLDER";

    private static SignedLicenseModel _license;

    public static string Path => System.IO.Path.Combine(AppContext.BaseDirectory, "license.lic");

    public static SignedLicenseModel GetSignedLicense(bool refresh)
    {
        if (refresh || _license == null)
        {
            _license = Load();
        }

        return _license;
    }

    private static SignedLicenseModel Load()
    {
        if (!File.Exists(Path))
        {
            return new SignedLicenseModel { state = LicenseState.NotFound };
        }

        try
        {
            var content = new LicenseVerifier().WithRsaPublicKey(PublicKey).Load(Path);
            if (content == null)
            {
                return new SignedLicenseModel { state = LicenseState.Invalid };
            }

            // A payload of JSON null yields null here; the next line then throws and the catch
            // returns Invalid.
            var license = JsonConvert.DeserializeObject<SignedLicenseModel>(content);
            // The state is set after deserializing, so any state inside the payload is
            // overwritten.
            license.state = LicenseState.Valid;
            return license;
        }
        catch (Exception)
        {
            return new SignedLicenseModel { state = LicenseState.Invalid };
        }
    }
}
