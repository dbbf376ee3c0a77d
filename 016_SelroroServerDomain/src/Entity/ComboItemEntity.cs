/*
 * Maps rows of combo_item, linking an item_id to a combo group through combo_group_id and storing
 * its own decimal price.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("combo_item")]
    public class ComboItemEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int item_id { get; set; }
        public int combo_group_id { get; set; }
        public decimal price { get; set; }
    }
}
