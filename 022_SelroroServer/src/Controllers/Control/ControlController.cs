/*
 * Forwards a ControlRequest posted to api/control/version to ControlService.Process and returns
 * its result typed as object, so the response shape depends entirely on the service.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Service.Implementation.License;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class ControlController(ControlService controlService) : AuthBaseController
{
    private readonly ControlService _controlService = controlService;

    [Route("api/control/version")]
    [HttpPost]
    public object Version(ControlRequest req)
    {
        return _controlService.Process(req);
    }
}
