/*
 * Converts a DateTime to Unix seconds.
 */
namespace Selroro.Server.Utils;

public static class DateTimeExtensions
{
    public static long ToUnixTimestamp(this DateTime datetime)
    {
        // An Unspecified or Local value is read as local time; a Utc value is read as UTC.
        return new DateTimeOffset(datetime).ToUnixTimeSeconds();
    }
}
