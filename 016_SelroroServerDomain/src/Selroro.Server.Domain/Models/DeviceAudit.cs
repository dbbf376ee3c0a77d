/*
 * Groups audit items under one device id in a ConcurrentBag, so several threads can add at once;
 * the bag keeps no order.
 */
using System.Collections.Concurrent;

namespace Selroro.Server.Domain.Models
{
    public class DeviceAudit
    {
        public string device_id { get; set; }
        public ConcurrentBag<AuditItem> items { get; set; }

        public DeviceAudit()
        {
            this.items = new ConcurrentBag<AuditItem>();
        }
    }
}
