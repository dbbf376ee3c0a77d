/*
 * Sends an email on POST by giving the posted model to a fresh email service and returning the
 * integer that Send produces.
 */
using Selroro.Server.Controllers.Abstract;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Email;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class EmailController : AuthBaseController
    {
        [Route("api/email")]
        [HttpPost]
        public int Email(EmailModel email)
        {
            // A null or empty recipient array returns 0 before any service is created.
            if (email.recipients == null || email.recipients.Length < 1)
                return 0;

            var svc = new EmailService();
            svc.EmailModel = email;
            var result = svc.Send();

            return result;
        }
    }
}
