/*
 * Serves the tag list through a single GET endpoint that returns the tag service's Read result
 * unchanged. Like most controllers here, it derives from AuthBaseController.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class TagController : AuthBaseController
    {
        private readonly TagService _tagService;
        public TagController(TagService tagService)
        {
            _tagService = tagService;
        }

        [Route("api/tag")]
        [HttpGet]
        public TagModels Read()
        {
            return _tagService.Read();
        }
    }
}
