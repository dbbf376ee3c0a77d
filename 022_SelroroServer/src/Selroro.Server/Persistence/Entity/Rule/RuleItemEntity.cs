/*
 * Maps one row of the "rule_item" table, holding integer rule_id, item_id and category_id columns,
 * a decimal quota_order and a creation time.
 */
using System;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Persistence.Entity.Rule
{
	[Alias("rule_item")]
	public class RuleItemEntity: EntityBase
	{
		[AutoIncrement]
		[PrimaryKey]
		public int id { get; set; }
		public int rule_id { get; set; }
		public int item_id { get; set; }
		public int category_id { get; set; }
		public decimal quota_order { get; set; }
		public DateTime datetime_create { get; set; }
	}

}
