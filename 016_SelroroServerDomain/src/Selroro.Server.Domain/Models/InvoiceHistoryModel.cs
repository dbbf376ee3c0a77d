/*
 * Invoice history entry that carries the invoice itself and the history action.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class InvoiceHistoryModel : InvoiceHistoryEntity
    {
        public Invoice invoice { get; set; }

        public InvoiceHistoryAction action { get; set; }
    }
}
