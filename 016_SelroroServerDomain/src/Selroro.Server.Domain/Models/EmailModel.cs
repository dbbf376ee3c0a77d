/*
 * Email to send: recipients, attachment strings, subject and content.
 */
namespace Selroro.Server.Domain.Models
{
    public class EmailModel
    {
        public RecipientModel[] recipients { get; set; }
        public string[] attachments { get; set; }
        
        public string subject { get; set; }
        public string content { get; set; }
    }
}
