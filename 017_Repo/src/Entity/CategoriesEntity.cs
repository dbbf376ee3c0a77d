/*
 * Maps one row of the categories table, with an auto-incremented integer key and an integer
 * soft-delete flag.
 */
using ServiceStack.DataAnnotations;

namespace Migrator.Entity
{
    [Alias("categories")]
    public class CategoriesEntity
    {
        public string name { get; set; }
        public string description { get; set; }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int is_delete { get; set; }
    }
}
