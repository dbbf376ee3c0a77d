/*
 * Runs the database install twice with a fresh target version and checks that the second run adds
 * no schema version rows. It then asks DatabaseController for the version and the deploy channel.
 */
using Selroro.Bot.Core.Model;
using Selroro.Server.Controllers;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Server.Service.Implementation.Version;
using Selroro.Server.Service.Model.Version;
using Xunit;

namespace Selroro.Tests.Infrastructure
{
    /// <summary>The bot's database install (POST api/database: DatabaseController, DB.Process).</summary>
    [Collection("Database")]
    public class DatabaseInstallTests
    {
        [Fact]
        public void An_install_brings_the_database_to_the_target_version_once()
        {
            // ??= keeps a config that another test set and only fills it when none exists.
            AppDb.config ??= new ConfigModel();
            // A random target is a version the database has never had, so the first install really
            // runs.
            var target = Guid.NewGuid().ToString("N");
            var version = new ServerVersion { selroro_database_target = target };

            Assert.Equal(target, DB.Process(new Install { channel = "prod" }, version).db_version);
            var rows = new Selroro.Server.Persistence.Implementation.SchemaVersionRepo().Count();
            Assert.Equal(target, DB.Process(new Install(), version).db_version);
            // Equal row counts show that the repeat install with the same target did nothing.
            Assert.Equal(rows, new Selroro.Server.Persistence.Implementation.SchemaVersionRepo().Count());

            // Offline, the server's target is the version the database has.
            var answer = new DatabaseController(new VersionService()).Database(new Install());
            Assert.Equal((target, null), (answer.db_version, answer.error));
            Assert.Equal(AppDb.config.deploy_channel, answer.channel);
        }
    }
}
