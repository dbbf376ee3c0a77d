/*
 * A set of invoices as an array, with a separate long count_all.
 */
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class InvoiceModels
    {
        public Invoice[] invoice { get; set; }
        public long count_all { get; set; }
    }
}
