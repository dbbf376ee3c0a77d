/*
 * Exposes one hidden GET endpoint on the delivery rule route that returns whatever
 * RuleService.Read produces. ApiExplorerSettings keeps it out of generated API documentation, and
 * each controller instance creates its own RuleService.
 */
using System.Web.Http;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Automation.Rule;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [RoutePrefix("api/v3/delivery/Rule")]
    public class DeliveryRuleController : BaseController
    {
        private readonly RuleService _ruleService = new RuleService();

        public DeliveryRuleController()
        {
        }

        [Route("")]
        [HttpGet]
        public RuleModels Read()
        {
            var response = _ruleService.Read();
            return response;
        }
    }
}
