/*
 * Keeps an in-memory list of notes as models and serves them grouped by note type, most used
 * first. The list is loaded from the repository once, when the service is built. Save and Process
 * write only to the repository, either raising the usage of a note with the same text or creating
 * a new one, and then push through HubManager. Read therefore returns the notes as loaded at
 * construction.
 */
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Socket;
using Note = Selroro.Server.Domain.Entities.Note;

namespace Selroro.Server.Service.Implementation.Note;

public class NoteService
{
    private readonly NoteRepo _noteRepo;

    private readonly List<Domain.Entities.Note> _noteEntities;
    private readonly List<NoteModel> _noteModels;

    public NoteService(Persistence.Implementation.NoteRepo noteRepo)
    {
        _noteRepo = noteRepo;

        // Read is called with false; the converted models below are the only data Read ever
        // returns.
        _noteEntities = _noteRepo.Read(false);

        var toConvert = new List<NoteModel>();
        foreach (var e in _noteEntities)
        {
            var m = new NoteModel();
            m.InitInhertedProperties(e);
            toConvert.Add(m);
        }

        _noteModels = toConvert;
    }

    public NoteModels Read()
    {
        var rtn = new NoteModels();
        var note_lst = new List<NoteModel>();

        // Groups follow the enum's declaration order, and each group is sorted by usage, highest
        // first.
        foreach (int type in System.Enum.GetValues(typeof(NoteType)))
        {
            if (type == (int)NoteType.QUANTITY)
            {
                // QUANTITY notes are capped at the five with the highest usage; every other type
                // returns all of its notes.
                var type6 = _noteModels.Where(x => (int)x.type == type).OrderByDescending(x => x.usage).Take(5);
                note_lst.AddRange(type6);
            }
            else
            {
                var notes = _noteModels.Where(x => (int)x.type == type).OrderByDescending(x => x.usage);
                note_lst.AddRange(notes);
            }
        }

        rtn.note = note_lst.ToArray();

        return rtn;
    }

    private int UsageIncrement(int id, int quantity)
    {
        // The quantity is passed as the value for the usage column, and the repository's result is
        // cast to int.
        return (int)_noteRepo.Update(colName: "usage", id: id, value: quantity);
    }

    public int Save(NoteModel model)
    {
        // A result of 0 is taken to mean no stored note has this text; any other value is the id
        // of the matching row.
        int note_id = _noteRepo.FindRowByNote(note: model.note);
        if (note_id != 0)
        {
            this.UsageIncrement(id: note_id, quantity: 1);
            HubManager.PushNote(this);
            // For an existing note the existing id is returned, so two saves of the same text give
            // the same id.
            return note_id;
        }

        var rtn = (int)_noteRepo.Create(model);
        HubManager.PushNote(this);
        return rtn;
    }

    /// <summary>
    /// Builds a fresh note with usage 1, the current time and is_delete false; Save then decides
    /// between raising usage and creating a row.
    /// </summary>
    public int Process(string note, NoteType type)
    {
        var m = new NoteModel();
        m.usage = 1;
        m.datetime = DateTime.Now;
        m.is_delete = false;
        m.note = note;
        m.type = type;

        return this.Save(m);
    }
}
