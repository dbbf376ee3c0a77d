/*
 * Reads notes under api/note: the root route returns NoteService.Read() and the group route
 * returns NoteGroupService.Read(), both typed as object so the service result is serialized as it
 * is.
 */
using System.Web.Http;
using Selroro.Error;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Note;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
     [RoutePrefix("api/note")]
    public class NoteController : AuthBaseController
    {
        private readonly NoteService _service = new NoteService();

        private readonly NoteGroupService _group = new NoteGroupService();

        public NoteController()
        {
        }

        [HttpGet]
        [Route("")]
        public object Read()
        {
            return _service.Read();
        }

        [HttpGet]
        [Route("group")]
        public object ReadGroup()
        {
            return _group.Read();       
        }
    }
}
