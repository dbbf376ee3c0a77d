/*
 * Maps the section table: a named group that tables reference by section_id and printers list in
 * section_ids.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("section")]
    public class SectionEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public string name { get; set; }
    }
}
