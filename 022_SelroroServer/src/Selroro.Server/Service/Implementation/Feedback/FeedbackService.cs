/*
 * Loads and stores feedback records together with their itemized lines, which
 * FeedbackItemizedService attaches on read and creates on save. Saving writes the feedback first,
 * then stamps its id on every itemized line before creating each one.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Feedback;

public class FeedbackService
{
    private readonly FeedbackRepo _feedbackRepo;
    private readonly FeedbackItemizedService _feedbackItemizedService;

    public FeedbackService(FeedbackRepo feedbackRepo, FeedbackItemizedService feedbackItemizedService)
    {
        _feedbackRepo = feedbackRepo;
        _feedbackItemizedService = feedbackItemizedService;
    }

    public FeedbackModels Read()
    {
        var m = new FeedbackModels();
        var feedbacks = _feedbackRepo.Read();
        var list = Reader(feedbacks);
        m.feedback = list;
        return m;
    }

    public FeedbackModel Reader(FeedbackEntity e)
    {
        var m = new FeedbackModel();
        m.InitInhertedProperties(e);
        _feedbackItemizedService.Assign(m);
        return m;
    }

    public List<FeedbackModel> Reader(List<FeedbackEntity> list_e)
    {
        var list = new List<FeedbackModel>();
        foreach (var e in list_e)
        {
            list.Add(Reader(e));
        }
        return list;
    }

    public int Create(FeedbackModel m)
    {
        // Zeroing the id means Create always hands Save a model with no existing id, whatever the
        // caller sent.
        m.id = 0;
        return Save(m);
    }

    public int Save(FeedbackModel m)
    {
        _feedbackRepo.Save(m);
        // Repair must follow the repo save so that the id copied onto the lines is the one m holds
        // after saving. A null or empty line list skips both steps and just returns the id.
        Repair(m);
        if (m.feedback_itemized is null || m.feedback_itemized.Count < 1)
        {
            return m.id;
        }
        foreach (var mm in m.feedback_itemized)
        {
            _feedbackItemizedService.Create(mm);
        }

        return m.id;
    }

    public void Delete()
    {
    }

    public bool Exist(int id, bool all = false)
    {
        return _feedbackRepo.Exist(id, all);
    }

    public void Repair(FeedbackModel m)
    {
        if (m.feedback_itemized is null || m.feedback_itemized.Count < 1)
        {
            return;
        }

        foreach (var item in m.feedback_itemized)
        {
            item.feedback_id = m.id;
        }
    }
}
