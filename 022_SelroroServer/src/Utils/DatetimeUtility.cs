/*
 * Converts between DateTime and milliseconds since 1970-01-01 midnight, truncating any fraction of
 * a millisecond.
 */
namespace Selroro.Server.Utils;

public static class DatetimeUtility
{
   public static DateTime ConvertFromUnixTimestamp(long timestamp)
       {
           // Origin has Unspecified kind, so results do too; 86400000 gives 1970-01-02.
           var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
           return origin.AddMilliseconds(timestamp);
       }

       public static long ConvertToUnixTimestamp(DateTime datetime_utc)
       {
           // DateTime subtraction ignores Kind, so local input is treated as UTC.
           TimeSpan diff = datetime_utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
           return (long)diff.TotalMilliseconds;
       }
}
