/*
 * Wraps an array of invoice item lines.
 */
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class InvoiceItemizedModels
    {
        public InvoiceItemizedModel[] invoice_itemized { get; set; }
    }
}
