/*
 * Maps create, update, delete and read of layout sections onto the section service, using PUT to
 * create and POST to update. Each action returns the service result unchanged.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Layout;
using Sentry;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class SectionController : AuthBaseController
    {
        private readonly SectionService _sectionService;
        public SectionController(SectionService sectionService) {
            _sectionService = sectionService;
        }

        [Route("api/Section")]
        [HttpPut]
        public int Create(SectionModel section)
        {
            return _sectionService.Create(section);
        }

        [Route("api/Section")]
        [HttpPost]
        public int Update(SectionModel section)
        {
            return _sectionService.Update(section);
        }

        [Route("api/Section/{id}")]
        [HttpDelete]
        public int Delete(string id)
        {
            // The id arrives as a string and is parsed with int.Parse, so a non-numeric value such
            // as "abc" throws FormatException before the service is called.
            return _sectionService.Delete(int.Parse(id));
        }

        [Route("api/Section")]
        [HttpGet]
        public object Read()
        {
            return _sectionService.Read();
        }



    }
}
