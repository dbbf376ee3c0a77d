/*
 * Maps a row of the item_options table with an auto-incremented id, a decimal price and an integer
 * is_delete flag that the repository's soft delete sets to 1.
 */
using ServiceStack.DataAnnotations;

namespace Migrator.Entity
{
    [Alias("item_options")]
    public class ItemOptionsEntity
    {
        public string codename { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int items_id { get; set; }
        public int is_delete { get; set; }
        public decimal price { get; set; }
    }
}
