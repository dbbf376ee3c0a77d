/*
 * Reads and creates feedback on the feedback route. GET returns FeedbackService.Read's result, and
 * PUT hands the body model to FeedbackProcessService.Process. The controller derives from
 * ApiController directly rather than from the project's base controllers.
 */
using System.Web.Http;
using Selroro.Server.Service.Implementation.Feedback;
using FeedbackModel = Selroro.Server.Service.Model.Feedback.FeedbackModel;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/feedback")]
    public class FeedbackController : ApiController
    {
        private readonly FeedbackService _feedbackService = new FeedbackService();
        private readonly FeedbackProcessService _feedbackProcessService = new FeedbackProcessService();

        public FeedbackController()
        {
        }

        [Route("")]
        [HttpGet]
        public object Read()
        {
            var response = _feedbackService.Read();
            return response;
        }

        [Route("")]
        [HttpPut]
        public object Create(FeedbackModel feedback)
        {
            var response = _feedbackProcessService.Process(feedback);
            return response;
        }
    }
}
