/*
 * Plain model with a StoreId that JSON skips and updates never write, plus an IsDelete flag.
 */
using Selroro.Server.Domain.Enum.Response;
using ServiceStack.DataAnnotations;
using Newtonsoft.Json;

namespace Selroro.Server.Domain.Common
{
    public class BaseModel
    {
        [JsonIgnore]
        [IgnoreOnUpdate]
        public int StoreId { get; set; }
        public bool IsDelete { get; set; }
    }
}
