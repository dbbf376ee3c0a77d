/*
 * Loads a feedback's itemized rows onto its model and creates new ones through
 * FeedbackItemizedRepo.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Feedback;

public class FeedbackItemizedService
{
    private readonly FeedbackItemizedRepo _feedbackItemizedRepo;

    public FeedbackItemizedService(FeedbackItemizedRepo feedbackItemizedRepo)
    {
        _feedbackItemizedRepo = feedbackItemizedRepo;
    }

    /// <summary>
    /// Assign the feedback's items to it.
    /// </summary>
    public void Assign(FeedbackModel m)
    {
        // Deleted rows are left out, and the resulting list replaces whatever feedback_itemized
        // held.
        var list_e = _feedbackItemizedRepo.Select(x => !x.is_delete && x.feedback_id == m.id);
        m.feedback_itemized = Reader(list_e);
    }

    public List<FeedbackItemizedModel> Reader(List<FeedbackItemizedEntity> list_e)
    {
        var list = new List<FeedbackItemizedModel>();
        foreach (var e in list_e)
        {
            var m = new FeedbackItemizedModel();
            m.InitInhertedProperties(e);
            list.Add(m);
        }
        return list;
    }

    public int Create(FeedbackItemizedModel m)
    {
        // The id is zeroed before the save and the creation time set to now. The id returned is
        // the model's after the save.
        m.id = 0;
        m.datetime_create = DateTime.Now;
        _feedbackItemizedRepo.Save(m);
        return m.id;
    }
}
