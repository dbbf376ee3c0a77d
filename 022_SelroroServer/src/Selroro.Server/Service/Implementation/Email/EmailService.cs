/*
 * Sends the message described by EmailModel as a plain-text mail from a fixed bot sender to every
 * recipient, with each attachment added. It goes over SMTP, taking host, port and SSL flag from
 * environment variables with built-in fallbacks. Send returns 1 on success and 0 on any
 * connection, login or send error, which is reported to Sentry.
 */
using Limilabs.Client.SMTP;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Selroro.Server.Domain.Models;
using Sentry;

namespace Selroro.Server.Service.Implementation.Email;

public class EmailService
{
    public EmailModel EmailModel { get; set; }
    public int Send()
    {
        // EmailModel must be set before Send. Its recipient and attachment lists are read outside
        // the try, so failures there are not turned into a 0 result.
        var email = new MailBuilder();

        email.From.Add(new MailBox("bot@mailer.example", "POS BOT"));

        foreach (var r in EmailModel.recipients)
        {
            email.To.Add(new MailBox(r.to_address, r.name));
        }

        foreach (var atc in EmailModel.attachments)
        {
            email.AddAttachment(atc);
        }

        email.Subject = EmailModel.subject;
        email.Text = EmailModel.content;

        var message = email.Create();

        using (var smtp = new Smtp())
        {
            try
            {
                //Workaround Connect/SSL_Error_SYSCALL
                smtp.Connect(Environment.GetEnvironmentVariable("Email__SmtpHost") ?? "sunfire.mxrouting.net",
                    int.Parse(Environment.GetEnvironmentVariable("Email__SmtpPort") ?? "465"),
                    bool.Parse(Environment.GetEnvironmentVariable("Email__SmtpSsl") ?? "true"));

                //Workaround Authentication - The SMTP server requires a secure connection or the client was not authenticated
                smtp.UseBestLogin("bot@mailer.example", Environment.GetEnvironmentVariable("Email__SmtpPassword") ?? "<SMTP_PASSWORD>");
                smtp.SendMessage(message);
                smtp.Close();
                return 1;
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                return 0;
            }
        }
    }
}
