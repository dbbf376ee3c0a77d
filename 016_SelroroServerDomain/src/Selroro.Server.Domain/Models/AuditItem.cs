/*
 * Records an IP address together with a date and time.
 */
using System;

namespace Selroro.Server.Domain.Models
{
    public class AuditItem
    {
        public string ip { get; set; }
        public DateTime datetime { get; set; }
    }
}
