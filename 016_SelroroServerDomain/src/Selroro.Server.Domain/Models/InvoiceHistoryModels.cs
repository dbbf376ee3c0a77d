/*
 * Wraps a list of invoice history entries.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
	public class InvoiceHistoryModels
	{
		public List<InvoiceHistoryModel> invoice_history { get; set; }
	}
}
