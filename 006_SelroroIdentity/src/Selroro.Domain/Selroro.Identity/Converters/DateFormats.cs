/*
 * Json.NET date converter that writes and parses dates as yyyy-MM-dd, with no time part.
 */
using Newtonsoft.Json.Converters;

namespace Selroro.Identity.Converters
{
	public class CustomDateTimeConverter: IsoDateTimeConverter
	{
		public CustomDateTimeConverter()
		{
			DateTimeFormat = "yyyy-MM-dd";
		}
	}
}
