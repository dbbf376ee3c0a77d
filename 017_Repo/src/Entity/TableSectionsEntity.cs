/*
 * Maps a row of the table_sections table: a name, an auto-incremented key and an integer
 * soft-delete flag.
 */
using ServiceStack.DataAnnotations;

namespace Migrator.Entity
{
    [Alias("table_sections")]
    public class TableSectionsEntity
    {
        public string name { get; set; }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int is_delete { get; set; }
    }
}
