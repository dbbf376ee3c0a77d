/*
 * Request carrying a license string and license_id, a TunnelRequestCode and a TunnelModel payload.
 */
using Selroro.Server.Domain.Entities;
using System;

namespace Selroro.Server.Domain.Enum.Request
{
    public class TunnelRequest
    {
        public string license { get; set; }
        public int license_id { get; set; }
        public TunnelRequestCode code { get; set; }
        public Models.TunnelModel tunnel { get; set; }
    }
}
