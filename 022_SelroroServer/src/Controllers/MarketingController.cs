/*
 * Handles POST api/marketing by passing the model to MarketingService.Process and returning its
 * result; the controller derives from BaseController rather than AuthBaseController.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Marketing;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/marketing")]
    public class MarketingController : BaseController
    {
        private readonly MarketingService _service = new MarketingService();
        public MarketingController()
        {
        }

        [HttpPost]
        [Route("")]
        public MarketingModel Process(MarketingModel m)
        {
            return _service.Process(m);
        }
    }
}
