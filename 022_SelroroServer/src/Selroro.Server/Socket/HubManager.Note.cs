/*
 * Pushes what NoteService.Read returns as a "Note" message.
 */
using Selroro.Server.Service.Implementation.Note;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushNote(NoteService noteService)
    {
        Push("Note", noteService.Read());
    }
}
