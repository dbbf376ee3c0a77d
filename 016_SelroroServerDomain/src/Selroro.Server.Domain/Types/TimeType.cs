/*
 * Time ranges RECENT, DAY, WEEK and MONTH, numbered 0 to 3 by default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum TimeType
    {
        RECENT,
        DAY,
        WEEK,
        MONTH
    }
}
