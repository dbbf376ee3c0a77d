using Selroro.License.Core.Model;
using Selroro.Server.Service.Implementation.License;

namespace Selroro.Server;

/// <summary>The company the server is licensed to: its licence (id 0 when unlicensed).</summary>
public static class CompanyHelper
{
    public static SignedLicenseModel GetCompany(bool refresh)
    {
        return Licensing.Read(refresh);
    }
}
