/*
 * On GET api/tag, returns the tag list from the tag service, through the AuthBaseController base,
 * and takes no parameters.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/tag")]
    public class TagController : AuthBaseController
    {
        private readonly TagService _ser = new TagService();

        [HttpGet]
        [Route("")]
        public TagModels Read()
        {
            return _ser.Read();
        }
    }
}
