/*
 * Serves GET api/v3/delivery/config, hidden from the API explorer, by returning what
 * ConfigService.Read(false) yields.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [RoutePrefix("api/v3/delivery/config")]
    [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
    public class DeliveryConfigController : BaseController
    {
        private readonly ConfigService configService = new ConfigService();

        [Route("")]
        [HttpGet]
        public ConfigModel Read()
        {

            // No try/catch wraps this call, so an exception here goes to Web API's own error
            // handling instead of being logged and turned into null.
            return configService.Read(false);
        }
    }
}
