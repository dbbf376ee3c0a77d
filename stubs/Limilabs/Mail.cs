// Stand-in for the parts of Limilabs Mail.dll (not served) that the project calls: building a message
// (MailBuilder, MailBox, IMail) and sending it over SMTP (Smtp). The work is handed on to MailKit/MimeKit.
using MimeKit;

namespace Limilabs.Mail.Headers
{
    public class MailBox
    {
        public MailBox(string address, string name)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; }
        public string Name { get; }
    }
}

namespace Limilabs.Mail
{
    using Limilabs.Mail.Headers;

    public interface IMail
    {
        MimeMessage Message { get; }
    }

    internal class Mail : IMail
    {
        public Mail(MimeMessage message) => Message = message;
        public MimeMessage Message { get; }
    }

    public class MailBuilder
    {
        private readonly List<string> _attachments = new List<string>();

        public List<MailBox> From { get; } = new List<MailBox>();
        public List<MailBox> To { get; } = new List<MailBox>();
        public string Subject { get; set; }
        public string Text { get; set; }

        /// <summary>Attaches the file at this path.</summary>
        public void AddAttachment(string path) => _attachments.Add(path);

        public IMail Create()
        {
            var message = new MimeMessage { Subject = Subject ?? "" };
            message.From.AddRange(From.Select(x => new MailboxAddress(x.Name, x.Address)));
            message.To.AddRange(To.Select(x => new MailboxAddress(x.Name, x.Address)));

            var body = new BodyBuilder { TextBody = Text ?? "" };
            foreach (var path in _attachments)
            {
                body.Attachments.Add(path);
            }
            message.Body = body.ToMessageBody();

            return new Mail(message);
        }
    }
}

namespace Limilabs.Client.SMTP
{
    using Limilabs.Mail;
    using MailKit.Security;

    public class Smtp : IDisposable
    {
        private readonly MailKit.Net.Smtp.SmtpClient _client = new MailKit.Net.Smtp.SmtpClient();

        /// <summary>Connects to host:port, with TLS from the start when useSsl is set.</summary>
        public void Connect(string host, int port, bool useSsl)
        {
            _client.Connect(host, port, useSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
        }

        /// <summary>Logs in with the strongest mechanism the server offers; a server that offers none takes the mail as it is.</summary>
        public void UseBestLogin(string user, string password)
        {
            if (_client.Capabilities.HasFlag(MailKit.Net.Smtp.SmtpCapabilities.Authentication))
            {
                _client.Authenticate(user, password);
            }
        }

        public void SendMessage(IMail message) => _client.Send(message.Message);

        public void Close() => _client.Disconnect(true);

        public void Dispose() => _client.Dispose();
    }
}
