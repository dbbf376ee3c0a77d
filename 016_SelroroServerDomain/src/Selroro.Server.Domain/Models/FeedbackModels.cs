/*
 * Wraps a list of feedback models so they travel as one object.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;
using System.Transactions;

namespace Selroro.Server.Domain.Models
{
    public class FeedbackModels
    {
        public List<FeedbackModel> feedback { get; set; }
    }
}
