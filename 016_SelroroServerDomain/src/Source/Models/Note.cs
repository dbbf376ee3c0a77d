/*
 * Model types that reuse the note and note group entities unchanged, plus wrappers holding a list
 * of note groups or an array of notes.
 */
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class NoteGroupModel : NoteGroupEntity
    {

    }
    public class NoteGroupModels
    {
        public List<NoteGroupModel> note_group { get; set; }
    }
    public class NoteModel : Note
    {

    }
    public class NoteModels
    {
        public NoteModel[] note { get; set; }
    }
}
