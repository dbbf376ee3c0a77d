/*
 * Accepts relay requests and passes any request with a non-empty payload to a relay service. The
 * service's integer result becomes the response.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Service.Implementation.Connection;

namespace Selroro.Server.Controller
{
    public class RelayController : BaseController
    {
        private readonly RelayService _ser = new RelayService();
        public int Post(RelayRequest req)
        {
            // A null or empty payload returns 0 and the relay service is never called.
            if (string.IsNullOrEmpty(req.payload))
            {
                return 0;
            }
            return _ser.Process(req);
        }
    }
}
