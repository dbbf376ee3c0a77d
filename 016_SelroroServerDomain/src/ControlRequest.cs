/*
 * Request body for a control action sent by a device, carrying its version, fingerprint and
 * identity plus the identifiers used for the special auth path.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Selroro.Server.Domain.Enum.Request
{
    public class ControlRequest
    {
        public ControlAction action { get; set; }
        public string version { get; set; }
        public string fingerprint { get; set; }
        public int device_id { get; set; }
        /// <summary>
        /// Written and read as the enum member's name; action has no converter, so Newtonsoft
        /// writes it as a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SystemCode device { get; set; }

        // Special auth params
        public string cpu_identifier { get; set; }
        public string mac_identifier { get; set; }
        public string api_key { get; set; } //compact/license key
        public string ip { get; set; }
    }
}
