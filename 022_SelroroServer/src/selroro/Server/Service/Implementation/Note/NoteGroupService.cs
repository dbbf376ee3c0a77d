/*
 * Reads the note groups from NoteGroupRepo and wraps each entity in a NoteGroupModel inside a
 * single NoteGroupModels container.
 */
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Note;

public class NoteGroupService
{
    private readonly NoteGroupRepo _noteGroupRepo;

    public NoteGroupService(NoteGroupRepo noteGroupRepo)
    {
        _noteGroupRepo = noteGroupRepo;
    }

    public NoteGroupModels Read()
    {
        // The list is created before the loop, so when the repository returns no groups the caller
        // gets an empty list rather than null.
        var rtn = new NoteGroupModels { note_group = new List<NoteGroupModel>() };

        foreach (var e in _noteGroupRepo.Read(false))
        {
            var m = new NoteGroupModel();
            m.InitInhertedProperties(e);
            rtn.note_group.Add(m);
        }

        return rtn;
    }
}
