/*
 * Accepts a bell request, passes it to BellService.Ring and answers 1 once Ring returns; an
 * exception from Ring propagates instead.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Bell;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class BellController(BellService bellService) : BaseController
{
    private readonly BellService _bellService = bellService;

    [Route("api/Bell")]
    [HttpPost]
    public int Bell(BellRequestModel m)
    {
        _bellService.Ring(m);
        return 1;
    }

}
