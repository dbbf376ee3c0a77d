/*
 * Maps a row of the tables table. Apart from table_name every column is an integer, including
 * table_sections_id, the sizex and sizey pair, the row and col pair, and the soft-delete flag.
 */
using ServiceStack.DataAnnotations;

namespace Migrator.Entity
{
    [Alias("tables")]
    public class TablesEntity
    {
        public string table_name { get; set; }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int table_sections_id { get; set; }
        public int table_no { get; set; }
        public int table_status { get; set; }
        public int sizex { get; set; }
        public int sizey { get; set; }
        public int row { get; set; }
        public int col { get; set; }
        public int is_delete { get; set; }
    }
}
