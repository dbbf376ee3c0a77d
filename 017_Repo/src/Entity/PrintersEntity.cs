/*
 * Maps a row of the printers table; priority is stored as text and type as an integer, beside an
 * integer soft-delete flag.
 */
using ServiceStack.DataAnnotations;

namespace Migrator.Entity
{
    [Alias("printers")]
    public class PrintersEntity
    {
        public string name { get; set; }
        public string printer_name { get; set; }
        public string priority { get; set; }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int type { get; set; }
        public int is_delete { get; set; }
    }
}
