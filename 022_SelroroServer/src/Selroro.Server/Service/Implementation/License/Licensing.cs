/*
 * Sits over LicenseStore's cached licence. It reads the licence and looks up per-system device
 * quotas. It also fetches a licence from the licence server, writes it to license.lic and rereads
 * it to check its signature.
 */
using Selroro.Interfaces;
using Selroro.License.Client.Helper;
using Selroro.License.Core.Model;

namespace Selroro.Server.Service.Implementation.License;

public static class Licensing
{
    public static SignedLicenseModel Read(bool refresh = false)
    {
        return LicenseStore.GetSignedLicense(refresh);
    }

    public static int GetDeviceQuota(SystemCode type)
    {
        // A system type missing from device_quota gets a quota of 0.
        return Read().device_quota.TryGetValue(type, out var quota) ? quota : 0;
    }

    public static bool AuditDevice(string deviceId, string host)
    {
        // The device id and host are not used; any device passes while the licence is Valid.
        return Read().state == LicenseState.Valid;
    }

    // Asks the licence server for the licence of req.api_key and keeps the signed file it answers with.
    public static LicenseRequest Select(LicenseRequest req)
    {
        var result = RestHelper.Post("license", req);
        // An empty answer leaves the stored licence file as it was.
        if (string.IsNullOrEmpty(result))
        {
            req.error = ErrorHelper.Select(ErrorCode.LICENSE_NOT_FOUND);
            return req;
        }

        File.WriteAllText(LicenseStore.Path, result);
        // Read(true) replaces the cache with the file just written, so later reads see the new
        // licence or its Invalid state.
        if (Read(true).state != LicenseState.Valid)
        {
            req.error = ErrorHelper.Select(ErrorCode.LICENSE_SIGNATURE_ILLEGAL);
        }

        return req;
    }
}
