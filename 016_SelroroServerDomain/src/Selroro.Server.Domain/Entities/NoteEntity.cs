/*
 * Maps one row of the "note" table for ServiceStack OrmLite, holding a note's text, group, type,
 * usage number and timestamp.
 */
using System;

using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;

using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities {
    [Alias("note")]
    public class NoteEntity : EntityBase {
        /// <summary>
        /// The database generates id on insert, so a new instance need not set it.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public Int32 id { get; set; }

        public Int32 group_id { get; set; }

        public String note { get; set; }

        public NoteType type { get; set; }

        public Int32 usage { get; set; }

        public DateTime datetime { get; set; }
    }
}
