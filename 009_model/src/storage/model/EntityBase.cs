/*
 * Hides the inherited store_id from Json.NET serialization and from ServiceStack column mapping.
 */
using Selroro.Core.Entity.Abstract;
using Newtonsoft.Json;
using ServiceStack.DataAnnotations;

namespace Selroro.Storage.Model {
    public class EntityBase : Selroro.Core.Entity.Abstract.EntityBase {
        [JsonIgnore]
        [Ignore]
        public override int store_id {
            get;
            set;
        }
    }
}
