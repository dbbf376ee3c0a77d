/*
 * Wraps an array of DocumentModel under report.
 */
namespace Selroro.Server.Domain.Models
{
    public class ReportModels
    {
        public DocumentModel[] report { get; set; }
    }
}
