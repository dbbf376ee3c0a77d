/*
 * Relay message: a RelayType tag plus its payload carried as a string.
 */
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Enum.Request
{
    public class RelayRequest
    {
        public RelayType type { get; set; }
        public string payload { get; set; }
    }
}
