/*
 * Maps the note table: a note text with its NoteType, a group_id, a usage counter and a datetime.
 * EntityBase adds store_id and is_delete.
 */
using ServiceStack.DataAnnotations;
using System;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Abstract;

namespace Selroro.Server.Domain.Entities
{
    [Alias("note")]
    public class Note : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int group_id { get; set; }
        public string note { get; set; }
        public NoteType type { get; set; }
        public int usage { get; set; }
        public DateTime datetime { get; set; }
    }
}
