/*
 * Extends the device entity with an API key and an error slot, and can be filled from a control
 * request.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request;

namespace Selroro.Server.Domain.Models
{
    public class DeviceModel : Device
    {
        public string api_key { get; set; }
        public ErrorModel error { get; set; }

        public DeviceModel()
        {

        }

        /// <summary>
        /// Copies only version, device and API key from the request, so error stays null.
        /// </summary>
        public DeviceModel(ControlRequest req)
        {
            version = req.version;
            type = req.device;
            api_key = req.api_key;
        }
    }
}
