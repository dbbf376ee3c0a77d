/*
 * Typed response wrapper with data, error and a total count.
 */
using Newtonsoft.Json;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Models
{
    /// <summary>
    /// Null data or error are left out of the JSON; count_all is a long and is always written.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ResponseResult<T>
    {
        public T data { get; set; }
        public ErrorModel error { get; set; }
        public long count_all { get; set; }
    }
}
