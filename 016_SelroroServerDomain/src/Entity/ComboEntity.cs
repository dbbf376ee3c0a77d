/*
 * Maps rows of the combo table: each row points at an item_id and holds an upsize_price together
 * with flags for upsizing, one-click and grouping.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("combo")]
    public class ComboEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int item_id { get; set; }
        public decimal upsize_price { get; set; }
        public bool is_upsizeable { get; set; }
        public bool is_one_click { get; set; }
        public bool is_group { get; set; }
    }
}
