/*
 * Stamps a feedback's creation time with the current time and returns whatever
 * FeedbackService.Create gives for it.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Feedback;

public class FeedbackProcessService
{
    private readonly FeedbackService _feedbackService;

    public FeedbackProcessService(FeedbackService feedbackService)
    {
        _feedbackService = feedbackService;
    }

    public object Process(FeedbackModel m)
    {
        m.datetime_create = DateTime.Now;
        return _feedbackService.Create(m);
    }
}
