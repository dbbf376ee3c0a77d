/*
 * Serves read-only note data. One GET returns what the note service reads and another returns what
 * the note group service reads. Both return object, so the response shape is whatever those
 * services produce.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Service.Implementation.Note;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class NoteController : AuthBaseController
{
    private readonly NoteService _noteService;
    private readonly NoteGroupService _noteGroupService;

    public NoteController(NoteService noteService, NoteGroupService noteGroupService)
    {
        _noteService = noteService;
        _noteGroupService = noteGroupService;
    }

    [HttpGet]
    [Route("api/note")]
    public object Read()
    {
        return _noteService.Read();
    }

    [HttpGet]
    [Route("api/note/group")]
    public object ReadGroup()
    {
        return _noteGroupService.Read();
    }
}
