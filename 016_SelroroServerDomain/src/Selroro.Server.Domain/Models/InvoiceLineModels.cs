/*
 * Wraps a single invoice line.
 */
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
	public class InvoiceLineModels
	{
		public InvoiceLine invoice_line { get; set; }
	}
}
