/*
 * Schedule periods Hourly, Weekly and Monthly, numbered 0 to 2 by default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum ScheduleType
    {
        Hourly,
        Weekly,
        Monthly
    }
}
