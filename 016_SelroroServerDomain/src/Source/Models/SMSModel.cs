/*
 * SMS request for one license: a list of destinations and the message text.
 */
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class SMSModel
    {
        public int license_id { get; set; }
        public List<string> destination_list { get; set; }
        public string message { get; set; }
    }
}
