/*
 * Summary of one date: payment totals by label, closed and voided invoices, and discount, gross
 * and nett amounts.
 */
using Selroro.Server.Domain.Entities;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
	public class DailyDataModel
	{
		public string date { get; set; }
		public List<LabelDataModel> payment { get; set; }
		public List<Invoice> invoice_close { get; set; }
		public List<Invoice> invoice_void { get; set; }
		public decimal discount { get; set; }
		public decimal gross { get; set; }
		public decimal nett { get; set; }
	}
}
