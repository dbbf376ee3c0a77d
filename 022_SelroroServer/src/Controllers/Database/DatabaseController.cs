/*
 * Takes an Install command, fills a missing or empty channel from the current server version, and
 * hands the command plus that version to DB.Process, returning its result.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Bot.Core.Model;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Server.Service.Implementation.Version;
using Selroro.Server.Service.Model.Version;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class DatabaseController(VersionService versionService) : BaseController
{
	private readonly VersionService _versionService = versionService;

	[Route("api/database")]
	[HttpPost]
	public Install Database(Install cmd)
	{
		ServerVersion serverVersion = _versionService.Read();
		// A posted channel is kept when given, and only null or "" falls back to the server's
		// channel.
		if (string.IsNullOrEmpty(cmd.channel))
			cmd.channel = serverVersion.channel;
		
		var res = DB.Process(cmd,serverVersion);
		return res;
	}
}
