/*
 * On GET api/Rule, returns the automation rule list read from the rule service, through the
 * AuthBaseController base.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Automation.Rule;
using Selroro.Server.Domain.Models;
using System.Web.Http;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Rule")]
    public class RuleController : AuthBaseController
    {
        private readonly RuleService _ser = new RuleService();

        [HttpGet]
        [Route("")]
        public RuleModels Read()
        {
            return _ser.Read();
        }
    }
}
