/*
 * A GET endpoint at api/network that always returns the constant 1 and touches no state.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class NetworkController : BaseController
{
    [HttpGet]
    [Route("api/network")]
    public int Get()
    {
        return 1;
    }
}
