/*
 * Returns the signed licence from LicenseStore's cache, rereading license.lic when refresh is
 * true.
 */
using Selroro.License.Core.Model;
using Selroro.Server.Service.Implementation.License;

namespace Selroro.Server;

public static class LicenseHelper
{
    public static SignedLicenseModel LoadSignedLicense(bool refresh)
    {
        return LicenseStore.GetSignedLicense(refresh);
    }
}
