using Selroro.License.Core.Model;
using Selroro.Server.Service.Implementation.License;

namespace Selroro.Server.Configurations;

public static class Helper
{
    /// <summary>Asks the licence server for the licence of req.api_key and keeps it.</summary>
    public static LicenseRequest CreateLicense(LicenseRequest req)
    {
        return Licensing.Select(req);
    }

    /// <summary>The licence the server holds.</summary>
    public static SignedLicenseModel CreateLicense(bool refresh)
    {
        return Licensing.Read(refresh);
    }
}
