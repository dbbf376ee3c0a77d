/*
 * Points AppDb at a new temporary root that holds a config.json with company_name Old, and
 * installs a new PubSubManager on HubManager. The tests check that ConfigService.Write publishes
 * on the Redis channel "Config" and updates AppDb.config, and that the write is kept when Redis
 * cannot be reached. They also check that Location's file paths sit under the served routes.
 * Dispose releases the static Redis client and deletes the root.
 */
using Newtonsoft.Json.Linq;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Socket;
using StackExchange.Redis;
using Xunit;

namespace Selroro.Tests.Socket
{
    /// <summary>Pushes through HubManager and PubSubManager to Redis (ConnectionStrings__redis), and Location's paths.</summary>
    [Collection("AppDb")]
    public class HubManagerTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("selroro-root").FullName;

        public HubManagerTests()
        {
            AppDb.path_root = _root;
            // Clears the config so that nothing loaded by earlier tests carries over.
            AppDb.config = null;
            File.WriteAllText(Location.ConfigurationFile("config.json"), "{\"company_name\":\"Old\"}");
            HubManager.PubSubManager = new PubSubManager();
        }

        public void Dispose()
        {
            // RedisClientsManager is static, so it is disposed and set to null, which leaves the
            // next test without a client.
            PubSubManager.RedisClientsManager?.Dispose();
            PubSubManager.RedisClientsManager = null;
            Directory.Delete(_root, true);
        }

        [Fact]
        public async Task A_settings_change_is_published_on_redis()
        {
            // The client must be set before Write so that the change has a connection to publish
            // on.
            PubSubManager.RedisClientsManager = RedisClientFactory.GetCallerClient(LicenseStore.GetSignedLicense(false));
            using var redis = await ConnectionMultiplexer.ConnectAsync(
                Environment.GetEnvironmentVariable("ConnectionStrings__redis") ?? "127.0.0.1:6379");
            var messages = await redis.GetSubscriber().SubscribeAsync(RedisChannel.Literal("Config"));

            new ConfigService().Write(new ConfigModel { company_name = "New" });

            // Waits at most 10 s. The payload is a JSON array whose first element is the written
            // config.
            var message = await messages.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("New", (string)JArray.Parse(message.Message)[0]["company_name"]);
            Assert.Equal("New", AppDb.config.company_name);
        }

        [Fact]
        public void Without_redis_the_change_is_still_saved()
        {
            var setting = Environment.GetEnvironmentVariable("ConnectionStrings__redis");
            // Port 1 with 200 ms timeouts makes the connection fail fast; it is set before the
            // client is built and restored in finally for later tests.
            Environment.SetEnvironmentVariable("ConnectionStrings__redis", "127.0.0.1:1,connectTimeout=200,syncTimeout=200");
            try
            {
                PubSubManager.RedisClientsManager = RedisClientFactory.GetCallerClient(LicenseStore.GetSignedLicense(false));

                new ConfigService().Write(new ConfigModel { company_name = "New" });

                // A new service reading the config back gets the new name, so the write was kept
                // although the publish could not reach Redis.
                Assert.Equal("New", new ConfigService().Read(true).company_name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ConnectionStrings__redis", setting);
            }
        }

        [Fact]
        public void Files_are_written_under_the_folders_served_and_created_at_start()
        {
            // Removing the root from each file path leaves the route it is served at.
            Assert.Equal(Location.MediaReportRoute() + "/1.pdf", Location.TempReport("1.pdf").Replace(AppDb.path_root, string.Empty));
            Assert.Equal(Location.ShopLogoRoute() + "/logo.png", Location.Logo().Replace(AppDb.path_root, string.Empty));
            // Item images and GTO files go directly into the product media folder and the GTO log
            // folder under the root.
            Assert.Equal(Path.Join(_root, Location.MediaProduct()), Path.GetDirectoryName(Location.Item("1.png")));
            Assert.Equal(Path.Join(_root, Location.LogGto()), Path.GetDirectoryName(Location.GTO("D1.001")));
        }
    }
}
