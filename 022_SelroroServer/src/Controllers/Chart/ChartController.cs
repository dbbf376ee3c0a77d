/*
 * Offers a single GET route, api/chart, that returns ChartService.Read's result as is and takes no
 * parameters.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Chart;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class ChartController(ChartService chartService) : AuthBaseController
{
    private readonly ChartService _chartService = chartService;

    [Route("api/chart")]
    [HttpGet]
    public ChartModels Chart() => _chartService.Read();
}
