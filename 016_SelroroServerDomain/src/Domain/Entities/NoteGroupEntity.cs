/*
 * Maps note_group. Its id has no AutoIncrement, so inserts write whatever id the caller sets.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("note_group")]
    public class NoteGroupEntity : EntityBase
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
