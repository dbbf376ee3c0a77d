// Stand-in for ServiceStack.Redis (ServiceStack is not served): the client manager and the publish that the
// server's PubSubManager calls, handed on to StackExchange.Redis.
using StackExchange.Redis;

namespace ServiceStack.Redis
{
    public interface IRedisClientsManager : IDisposable
    {
        IRedisClient GetClient();
    }

    public interface IRedisClient : IDisposable
    {
        long PublishMessage(string toChannel, string message);
    }

    /// <summary>One connection to the server at host (host:port), shared by the clients it hands out.</summary>
    public class RedisManagerPool : IRedisClientsManager
    {
        private readonly Lazy<ConnectionMultiplexer> _connection;

        public RedisManagerPool(string host)
        {
            _connection = new Lazy<ConnectionMultiplexer>(() =>
            {
                var options = ConfigurationOptions.Parse(host);
                options.ClientName = ClientName;
                options.AbortOnConnectFail = false;
                return ConnectionMultiplexer.Connect(options);
            });
        }

        public string ClientName { get; set; }

        public IRedisClient GetClient() => new RedisClient(_connection.Value);

        public void Dispose()
        {
            if (_connection.IsValueCreated)
                _connection.Value.Dispose();
        }
    }

    public class RedisClient : IRedisClient
    {
        private readonly ConnectionMultiplexer _connection;

        internal RedisClient(ConnectionMultiplexer connection) => _connection = connection;

        /// <summary>Number of subscribers that got the message.</summary>
        public long PublishMessage(string toChannel, string message) =>
            _connection.GetSubscriber().Publish(RedisChannel.Literal(toChannel), message);

        public void Dispose()
        {
        }
    }
}
