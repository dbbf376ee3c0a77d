using Selroro.License.Client.Service;
using Selroro.License.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;

namespace Selroro.Server.Service;

/// <summary>
/// Keeps the credentials of the shop's tunnel, which the licence server hands out.
/// </summary>
public class TunnelService
{
    public TunnelCredentials Audit()
    {
        if (!MiscUtils.Internet() || AppDb.config.offline_mode)
        {
            return null;
        }

        return TunnelClient.GetTunnelCredentials();
    }
}
