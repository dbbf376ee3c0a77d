/*
 * Pairs a TunnelModel with the TunnelResponseCode describing the result.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Domain.Enum.Response
{
    public class TunnelResponse
    {
        public TunnelModel tunnel { get; set; }
        public TunnelResponseCode code { get; set; }
    }
}
