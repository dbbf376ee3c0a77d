/*
 * Reads and saves operation history under api/Operation through one OperationHistoryService: GET
 * on the root returns a single model, GET All returns a collection, and POST passes a model to
 * Save and returns its integer result.
 */
using System.Net.Http;
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Kitchen;
using Selroro.Server.Service.Implementation.Till;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Operation")]
     public class OperationAuthController : AuthBaseController
    {
        private readonly OperationHistoryService _service = new OperationHistoryService();

        public OperationAuthController()
        {
        }

        [Route("")]
        [HttpGet]
        public OperationHistoryModel Read()
        {
            return _service.Read();
        }

        [Route("All")]
        [HttpGet]
        public OperationHistoryModels ReadAll()
        {
            // The Read overload taking false is the one that returns the OperationHistoryModels
            // collection, unlike the parameterless call above.
            return _service.Read(false);
        }

        [Route("")]
        [HttpPost]
        public int Process(OperationHistoryModel model)
        {
            return _service.Save(model); 
        }
    }
}
