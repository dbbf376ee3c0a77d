/*
 * Chart definition with a model type, a time type, a labelled dataset and a time range. A wrapper
 * class holds an array of charts.
 */
using System;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
	public class ChartModel
	{
		public ModelType model { get; set; }
		public TimeType time { get; set; }

		public LabelDataModel[] dataset { get; set; }

		/// <summary>
		/// Non-nullable DateTime values that start at DateTime.MinValue when unset.
		/// </summary>
		public DateTime start_datetime { get; set; }

		public DateTime end_datetime{ get; set; }
	}

	public class ChartModels
	{
		public ChartModel[] chart { get; set; }
	}
}
