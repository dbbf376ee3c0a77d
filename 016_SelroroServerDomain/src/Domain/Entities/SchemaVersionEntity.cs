/*
 * Reads the schemaversions table, exposing scriptname as version and applied as datetime text. It
 * has no store_id or is_delete.
 */
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("schemaversions")]
    public class SchemaVersionEntity
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("schemaversionid")]
        public int id { get; set; }

        [Alias("scriptname")]
        public string version { get; set; }

        [Alias("applied")]
        public string datetime { get; set; }
    }
}
