/*
 * A GET endpoint that always returns the constant 1 and reads or changes no state.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class MigrateController : BaseController
{
    [HttpGet]
    [Route("api/migrate")]
    public int Migrate()
    {
        return 1;
    }
}
