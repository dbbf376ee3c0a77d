/*
 * Maps the item_modifier table: a modifier priced on its own and attached to an item by item_id.
 * Its group number, group name and group quota are repeated on every modifier row.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("item_modifier")]
    public class ItemModifierEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public string plu { get; set; }
        public string sku { get; set; }
        public string codename { get; set; }
        public int stock { get; set; }
        public string name { get; set; }
		public string alias { get; set; }
		public string description { get; set; }
        public int group { get; set; }
        public string group_name { get; set; }
        public int group_quota { get; set; }
        public int item_id { get; set; }
        public bool is_print { get; set; }
        public bool is_internal { get; set; }
        public decimal price { get; set; }
    }

    /// <summary>
    /// Carries no OrmLite attributes and no EntityBase. It holds the same name and quota pair that
    /// each modifier row stores as group_name and group_quota.
    /// </summary>
    public class ModifierGroup
    {
        public string name { get; set; }
        public int quota { get; set; }
    }
}
