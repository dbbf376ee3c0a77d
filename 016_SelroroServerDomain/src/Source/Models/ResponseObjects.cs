/*
 * Generic result holding a count, an untyped objects value and an error string.
 */
namespace Selroro.Server.Domain.Models
{
    public class ResponseObjects
    {
        public long count { get; set; }
        public object objects { get; set; }

        public string error { get; set; }
    }
}
