/*
 * A single GET at api/pax that returns the pax capacity models read by the pax capacity service,
 * with no filtering or change in the controller.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Layout.Pax;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class PaxController : AuthBaseController
{
    private readonly PaxCapacityService _paxCapacityService;

    public PaxController(PaxCapacityService paxCapacityService)
    {
        _paxCapacityService = paxCapacityService;
    }

    [HttpGet]
    [Route("api/pax")]
    public PaxCapacityModels Read()
    {
        var result = _paxCapacityService.Read();
        return result;
    }
}
