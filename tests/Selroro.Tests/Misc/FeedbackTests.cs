/*
 * Stores a feedback with two itemized entries through FeedbackProcessService and reads it back
 * through FeedbackService. It checks that the returned id matches the stored row and that each
 * item is linked to it by feedback_id.
 */
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Feedback;
using Xunit;

namespace Selroro.Tests.Misc
{
    [Collection("Database")]
    public class FeedbackTests
    {
        [Fact]
        public void Feedback_is_stored_with_its_items()
        {
            var feedbackService = new FeedbackService(new FeedbackRepo(), new FeedbackItemizedService(new FeedbackItemizedRepo()));
            // A random comment picks out this test's row among others in the shared database.
            var comment = Guid.NewGuid().ToString("N");
            var feedback = new FeedbackModel
            {
                food = 5,
                comment = comment,
                feedback_itemized = new List<FeedbackItemizedModel>
                {
                    new FeedbackItemizedModel { item_id = 7, like = true },
                    new FeedbackItemizedModel { item_id = 8, dislike = true }
                }
            };

            var id = (int)new FeedbackProcessService(feedbackService).Process(feedback);

            var stored = Assert.Single(feedbackService.Read().feedback, x => x.comment == comment);
            Assert.Equal(id, stored.id);
            // The item ids are sorted because the read order isn't fixed by this test.
            Assert.Equal(new[] { 7, 8 }, stored.feedback_itemized.Select(x => x.item_id).OrderBy(x => x));
            Assert.All(stored.feedback_itemized, x => Assert.Equal(id, x.feedback_id));
            // The like flag set on item 7 survives the round trip.
            Assert.True(stored.feedback_itemized.Single(x => x.item_id == 7).like);
        }
    }
}
