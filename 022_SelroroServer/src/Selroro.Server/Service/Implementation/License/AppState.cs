/*
 * Holds a process-wide, thread-safe bag of device audits, and hands out the signed licence,
 * rereading license.lic when refresh is true.
 */
using System.Collections.Concurrent;
using Selroro.License.Core.Model;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.License;

namespace Selroro.Server;

public static class AppState
{
    public static ConcurrentBag<DeviceAudit> audits { get; } = new ConcurrentBag<DeviceAudit>();

    public static SignedLicenseModel SelectLicense(bool refresh)
    {
        return Licensing.Read(refresh);
    }
}
