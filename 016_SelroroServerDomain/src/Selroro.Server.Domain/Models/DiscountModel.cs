/*
 * Discount entity extended with the days of week, item ids and category ids it applies to. These
 * lists stay null unless set.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Types;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class DiscountModel : DiscountEntity
	{
		public List<int> day_of_week_list { get; set; }

		public List<int> applying_item_list { get; set; }

		public List<int> applying_category_list { get; set; }
	}
}
