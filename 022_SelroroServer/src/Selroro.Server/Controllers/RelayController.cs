/*
 * Accepts relay requests over HTTP and hands any request with a non-empty payload to the relay
 * service, returning that service's integer result. A request whose payload is null or empty is
 * answered with 0 and never reaches the service.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Service.Implementation.Connection;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class RelayController : BaseController
    {

        private readonly RelayService _relayService;
        public RelayController(RelayService relayService)
        {
            _relayService = relayService;
        }

        [Route("api/relay")]
        [HttpPost]
        public int Post(RelayRequest req)
        {
            if (string.IsNullOrEmpty(req.payload)) {
                return 0;
            }

            return _relayService.Process(req);
        }
    }
}
