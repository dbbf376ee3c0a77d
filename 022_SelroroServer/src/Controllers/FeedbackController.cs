/*
 * Serves feedback on one route. GET returns what the feedback service reads, and PUT hands the
 * submitted model to a separate processing service and returns its result unchanged. The two
 * actions differ only by HTTP verb, and the controller is hidden from API explorer listings.
 */
using Selroro.Server.Controllers.Abstract;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Feedback;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class FeedbackController : BaseController
    {
        private readonly FeedbackService _feedbackService;
        private readonly FeedbackProcessService _feedbackProcessService;

        public FeedbackController(FeedbackService feedbackService, FeedbackProcessService feedbackProcessService)
        {
            _feedbackService = feedbackService;
            _feedbackProcessService = feedbackProcessService;
        }

        [Route("api/feedback")]
        [HttpGet]
        public object Read()
        {
            return _feedbackService.Read();
        }

        [Route("api/feedback")]
        [HttpPut]
        public object Create(FeedbackModel feedback)
        {
            return _feedbackProcessService.Process(feedback);
        }
    }
}
