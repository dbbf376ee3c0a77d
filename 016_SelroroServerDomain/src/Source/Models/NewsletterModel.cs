/*
 * Carries newsletter content as a single string with no other fields.
 */
namespace Selroro.Server.Domain.Models
{
    public class NewsletterModel
    {
        public string content { get; set; }
    }
}
