/*
 * Marketing message request. It names target customers by applying type and an id list, and
 * carries a title, content, an action code and an ErrorModel.
 */
using System.Collections.Generic;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Models
{
	public class MarketingModel
	{
		public ApplyingType customer_applying_type { get; set; }

		public List<int> customer_id_list { get; set; }

		public string title { get; set; }
		public string content { get; set; }
		public ActionCode action { get; set; }
		public ErrorModel error { get; set; }
	}
}
