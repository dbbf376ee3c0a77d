using Newtonsoft.Json;
using Sentry;
using ServiceStack.Redis;

namespace Selroro.Server.Socket;

/// <summary>
/// Publishes the hub pushes on Redis, for the instances and services that follow this shop.
/// </summary>
public class PubSubManager
{
    public static IRedisClientsManager RedisClientsManager { get; set; }

    public long Publish(string channel, object message)
    {
        if (RedisClientsManager == null)
        {
            return 0;
        }

        try
        {
            using (var client = RedisClientsManager.GetClient())
            {
                return client.PublishMessage(channel, JsonConvert.SerializeObject(message));
            }
        }
        catch (Exception ex)
        {
            SentrySdk.CaptureException(ex);
            return 0;
        }
    }
}
