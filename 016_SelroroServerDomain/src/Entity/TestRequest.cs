/*
 * Request holding start, limit, order_by and order, all as plain integers.
 */
using System;

namespace Selroro.Server.Domain.Enum.Request
{
    public class TestRequest
    {
        public int start { get; set; }
        public int limit { get; set; }
        public int order_by { get; set; }
        public int order { get; set; }
    }
}
