/*
 * A label paired with a decimal value, as used for payment totals in DailyDataModel.
 */
namespace Selroro.Server.Domain.Models
{
	public class LabelDataModel
	{
		public string label { get; set; }
		public decimal data { get; set; }
	}
}
