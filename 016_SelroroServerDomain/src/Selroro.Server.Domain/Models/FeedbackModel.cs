/*
 * Feedback entity with its itemized lines attached; the list is null unless set.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class FeedbackModel : FeedbackEntity
    {
        public List<FeedbackItemizedModel> feedback_itemized { get; set; }

    }
}
