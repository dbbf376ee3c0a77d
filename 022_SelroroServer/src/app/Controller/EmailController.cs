/*
 * On POST, a null or empty recipients array returns 0 without sending; otherwise the result of a
 * new EmailService's Send is returned.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Email;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class EmailController : AuthBaseController
    {
        public int Post(EmailModel email)
        {
            if (email.recipients == null || email.recipients.Length < 1) return 0;

            var emailProcessService = new EmailService();
            return emailProcessService.Send();
        }
    }
}
