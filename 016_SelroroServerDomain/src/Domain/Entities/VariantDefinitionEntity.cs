/*
 * Maps rp_variant_definition, whose key column is variant_definition_id, linking a variant to one
 * attribute and attribute item. datetime_create is written only on insert, while datetime_update
 * can change on updates.
 */
using System;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Status;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("rp_variant_definition")]
    public class VariantDefinitionEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("variant_definition_id")]
        public int id { get; set; }
        public int variant_id { get; set; }
        public int attribute_id { get; set; }
        public int attribute_item_id { get; set; }
        public DateTime datetime_update { get; set; }
        [IgnoreOnUpdate]
        public DateTime datetime_create { get; set; }
    }
}
