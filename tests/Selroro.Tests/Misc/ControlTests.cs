/*
 * Checks that ControlService accepts an UPDATE only for a version that parses and has the server's
 * major version. For a server at 3.x.y, 3.99.0 passes while 4.0.0 and an unparsable string fail.
 */
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Service.Implementation.Version;
using Xunit;

namespace Selroro.Tests.Misc
{
    [Collection("Database")]
    public class ControlTests
    {
        [Fact]
        public void A_version_check_accepts_a_client_of_the_same_major_version_only()
        {
            // An empty ConfigModel is set only if no earlier test has set one.
            AppDb.config ??= new ConfigModel();
            var service = new ControlService(new VersionService());
            // The server version comes from VersionService, so the cases follow whatever major it
            // reports.
            var server = System.Version.Parse(new VersionService().Read().selroro_server);

            Assert.Equal(true, service.Process(new ControlRequest { action = ControlAction.UPDATE, version = $"{server.Major}.99.0" }));
            Assert.Equal(false, service.Process(new ControlRequest { action = ControlAction.UPDATE, version = $"{server.Major + 1}.0.0" }));
            Assert.Equal(false, service.Process(new ControlRequest { action = ControlAction.UPDATE, version = "not a version" }));
        }
    }
}
