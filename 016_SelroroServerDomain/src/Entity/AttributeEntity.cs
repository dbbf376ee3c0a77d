/*
 * Maps rows of the rp_attribute table; the C# id property is stored in the attribute_id column.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("rp_attribute")]
    public class AttributeEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement, Alias("attribute_id")]
        public int id { get; set; }
        public string name { get; set; }
        public string alias { get; set; }
        public DateTime datetime_update { get; set; }
        /// <summary>
        /// IgnoreOnUpdate leaves this out of UPDATE statements, so the creation time keeps its
        /// inserted value while datetime_update changes.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime datetime_create { get; set; }
    }
}
