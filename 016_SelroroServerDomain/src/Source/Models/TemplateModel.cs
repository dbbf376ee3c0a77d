namespace Selroro.Server.Domain.Models
{
    public class TemplateModels
    {
        public DocumentModel[] template { get; set; }
    }
}
