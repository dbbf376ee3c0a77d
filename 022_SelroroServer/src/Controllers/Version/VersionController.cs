/*
 * Unauthenticated GET endpoint that returns the server version from the version service. It
 * derives from BaseController rather than AuthBaseController, so it lacks the Authentication
 * attribute.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Service.Implementation.Version;
using Selroro.Server.Service.Model.Version;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class VersionController : BaseController
{
    private readonly VersionService _versionService;

    public VersionController(VersionService versionService) 
        => _versionService = versionService;
    
    [Route("api/version")]
    [HttpGet]
    public ServerVersion GetVersion() => _versionService.Read();
}
