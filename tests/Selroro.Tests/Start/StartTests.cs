using Newtonsoft.Json.Linq;
using Selroro.License.Core.Model;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Addon;
using Xunit;

namespace Selroro.Tests.Start
{
    /// <summary>The start (job S0): the server behind the licence check answers, with its schema, unlicensed.</summary>
    [Collection("AppDb")]
    public class StartTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public StartTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task The_server_answers_unlicensed_on_its_schema_and_refuses_devices()
        {
            Assert.True(DB.DatabaseExist());
            new SchemaVersionRepo().Count();

            var license = JObject.Parse(await _server.Http.GetStringAsync("api/license"));
            Assert.Equal(0, (int)license["id"]);
            Assert.Equal(LicenseState.NotFound, license["state"].ToObject<LicenseState>());

            // the hub answers its negotiation; a device's request is refused with no licence (quota 0)
            var negotiate = await _server.Http.PostAsync("hubs/signalr/negotiate?negotiateVersion=1", null);
            Assert.NotNull(JObject.Parse(await negotiate.Content.ReadAsStringAsync())["connectionId"]);
            var request = new HttpRequestMessage(HttpMethod.Get, "api/tag");
            request.Headers.Add("selroro-device-id", "device-1");
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await _server.Http.SendAsync(request)).StatusCode);
        }
    }
}
