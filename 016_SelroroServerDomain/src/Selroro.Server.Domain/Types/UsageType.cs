/*
 * Usage kinds OneTimeUsage, Unique and Reload, numbered 0 to 2 by default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum UsageType
    {
        OneTimeUsage,
        Unique,
        Reload
    }
}
