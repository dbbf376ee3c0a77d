using System;
using Selroro.Enum;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Service.Model.Type;
using ServiceStack.DataAnnotations;
using Selroro.Interfaces;

namespace Selroro.Server.Persistence.Entity.Rule
{
    [Alias("rule")]
	public class RuleEntity: EntityBase
	{
		[AutoIncrement]
		[PrimaryKey]
		public int id { get; set; }
		public decimal above_invoice_amount { get; set; }
		public RuleType type { get; set; }
		public ModelType model { get; set; }
		public ApplyingType applying_type { get; set; }
		public CalcType discount_calc_type { get; set; }
		public decimal discount_amount { get; set; }
		public decimal discount_percent { get; set; }
		public DateTime datetime_create { get; set; }

	}
}
