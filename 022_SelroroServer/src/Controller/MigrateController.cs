/*
 * Web API GET endpoint that runs the migration through its own MigrationService instance and
 * returns the integer that Migrate produces.
 */
using System.Web.Http;
using System.Web.Http.Description;
using Migrator;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Addon;

namespace Selroro.Server.Controller
{
    /// <summary>
    /// Keeps this endpoint out of generated API descriptions.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    public class MigrateController : BaseController
    {
        private readonly MigrationService _migrationService;

        public MigrateController()
        {
            _migrationService = new MigrationService();
        }

        public int Get()
        {
            return _migrationService.Migrate();
        }
    }
}
