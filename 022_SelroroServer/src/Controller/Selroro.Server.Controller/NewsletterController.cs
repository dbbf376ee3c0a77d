/*
 * Exposes POST api/newsletter/SMS, which starts the newsletter send in the background.
 */
using Selroro.Server.Service.Implementation.Marketing.Newsletter;
using Selroro.Server.Domain.Models;
using System.Web.Http;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/newsletter")]

    public class NewsletterController : Abstract.AuthBaseController
    {
        private readonly NewsletterService _newsletterService = new NewsletterService();

        public NewsletterController()
        {

        }

        [Route("SMS")]
        [HttpPost]
        public int SMS(NewsletterModel m)
        {
            _newsletterService.Work(m);
            // Returns 1 once the send thread has started, not once the messages have been
            // delivered.
            return 1;
        }
    }
}
