/*
 * Request shape carrying a date range as two strings, plus a device_id.
 */
using System;

namespace Selroro.Server.Domain.Enum.Request.Abstract
{
    public class RequestBase
    {
        public string datetime_start { get; set; }
        public string datetime_end { get; set; }
        public int device_id { get; set; }
    }
}
