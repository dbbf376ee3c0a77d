/*
 * Sends a one-recipient email with an attachment through EmailService to a netDumbster SMTP server
 * on a free loopback port, and parses what arrives with MimeKit to check the recipient, subject
 * and attachment name. SMTP host, port and SSL come from Email__ environment variables. Once that
 * server is disposed, the same send returns 0.
 */
using System.Net;
using System.Net.Sockets;
using MimeKit;
using netDumbster.smtp;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Email;
using Xunit;

namespace Selroro.Tests.Misc
{
    /// <summary>EmailService through the Limilabs Mail stand-in to an SMTP peer on this machine.</summary>
    public class EmailTests
    {
        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped at once so the SMTP
            // server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A new service per send, each with the same recipient, subject, content and the one
        /// attachment.
        /// </summary>
        private static EmailService Service(string file) => new EmailService
        {
            EmailModel = new EmailModel
            {
                recipients = new[] { new RecipientModel { name = "Owner", to_address = "owner@shop.test" } },
                attachments = new[] { file },
                subject = "Till report",
                content = "Report attached"
            }
        };

        [Fact]
        public void A_report_sent_by_email_reaches_the_smtp_peer_with_its_attachment()
        {
            var port = FreePort();
            Environment.SetEnvironmentVariable("Email__SmtpHost", "127.0.0.1");
            Environment.SetEnvironmentVariable("Email__SmtpPort", port.ToString());
            Environment.SetEnvironmentVariable("Email__SmtpSsl", "false");
            // The file gets a unique name in the temp directory. Only its name is checked, so the
            // text content is enough.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(file, "till report");

            using (var server = SimpleSmtpServer.Start(port))
            {
                // Send returns 1 when the message was delivered.
                Assert.Equal(1, Service(file).Send());

                // The server keeps the raw message text, which is parsed back into a MimeMessage.
                var mail = MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Assert.Single(server.ReceivedEmail).Data)));
                Assert.Equal("owner@shop.test", Assert.Single(mail.To.Mailboxes).Address);
                Assert.Equal("Till report", mail.Subject);
                var attachment = Assert.Single(mail.Attachments.OfType<MimePart>());
                Assert.Equal(Path.GetFileName(file), attachment.FileName);
            }

            // No peer listening: the send is refused, not thrown.
            Assert.Equal(0, Service(file).Send());
        }
    }
}
