/*
 * Model over the feedback line entity that adds nothing to it.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class FeedbackItemizedModel : FeedbackItemizedEntity
    {
    }
}
