/*
 * Names a plugin package and the PluginActionCode to run on it.
 */
using Selroro.Server.Domain.Enum.Action;

namespace Selroro.Server.Domain.Enum.Request
{
    public class PluginRequest
    {
        public string package { get; set; }
        public PluginActionCode action { get; set; }
    }
}
