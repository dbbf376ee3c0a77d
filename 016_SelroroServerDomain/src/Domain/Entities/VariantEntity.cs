/*
 * Maps rp_variant, whose key column is variant_id, pairing an item_id with a variant_item_id.
 * VariantDefinitionEntity rows attach through variant_id, and datetime_create stays out of
 * updates.
 */
using System;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Status;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("rp_variant")]
    public class VariantEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("variant_id")]
        public int id { get; set; }
        public int item_id { get; set; }
        public int variant_item_id { get; set; }
        public DateTime datetime_update { get; set; }
        [IgnoreOnUpdate]
        public DateTime datetime_create { get; set; }
    }
}
