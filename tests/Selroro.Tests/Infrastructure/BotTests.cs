/*
 * Checks the bot core's REST helper against a LocalHttp loopback server, and its log setup on a
 * temporary root folder. A GET first calls a fixed path on the server and only then calls the
 * configured uri with the query appended. Both calls carry the same Basic header, and an
 * unreachable server gives null.
 */
using System.Text;
using Selroro.Bot.Core.Helper;
using Selroro.Bot.Core.Infrastructure;
using Selroro.Server.Domain.Models;
using Xunit;
using Log = Selroro.Server.Utils.Log;

namespace Selroro.Tests.Infrastructure
{
    /// <summary>The bot core (020) as the server uses it: its REST helper and its log.</summary>
    public class BotTests
    {
        [Fact]
        public void Rest_get_checks_the_server_then_gets_the_uri_with_basic_auth()
        {
            using var server = new LocalHttp { Body = "[1,2]" };
            var conn = new RestConnModel { url = server.Url, uri = "/invoice/delivery", auth_account = "pos", auth_password = "secret", time_out = 50000 };

            Assert.Equal("[1,2]", RestHelper.Get(conn, "id=7"));

            // Basic auth is the Base64 of the account and password joined by a colon, here
            // "pos:secret".
            var auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("pos:secret"));
            Assert.Equal(new[] { ("GET", "/14658249361254", auth), ("GET", "/invoice/delivery?id=7", auth) },
                server.Requests.Select(r => (r.Method, r.PathAndQuery, r.Authorization)));
        }

        [Fact]
        public void Rest_get_answers_null_when_the_server_is_not_there()
        {
            string url;
            // Disposing the server closes its listener, so the url names a port where nothing
            // answers.
            using (var gone = new LocalHttp()) url = gone.Url;

            Assert.Null(RestHelper.Get(new RestConnModel { url = url, uri = "/invoice/delivery" }));
        }

        [Fact]
        public void Bot_configuration_starts_the_log_in_the_log_folder_of_the_root()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            BotConfiguration.Init(root);

            Log._logger.Error("delivery sync failed");
            // Flushing pushes pending log writes to the file before it is read.
            NLog.LogManager.Flush();

            var file = Path.Combine(root, "log", $"bot_{DateTime.Now:yyyy-MM-dd}.logs");
            // FileShare.ReadWrite lets the file be opened while the logger still holds it for
            // writing.
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            Assert.Contains("delivery sync failed", reader.ReadToEnd());
        }
    }
}
