using Selroro.License.Core.Model;
using ServiceStack.Redis;

namespace Selroro.Server.Socket;

public static class RedisClientFactory
{
    /// <summary>
    /// The Redis server of this shop: the environment variable ConnectionStrings__redis (host:port), else the
    /// local one. The connection is named after the licence.
    /// </summary>
    public static IRedisClientsManager GetCallerClient(SignedLicenseModel license)
    {
        var host = Environment.GetEnvironmentVariable("ConnectionStrings__redis") ?? "127.0.0.1:6379";
        return new RedisManagerPool(host) { ClientName = $"selroro-{license.id}" };
    }
}
