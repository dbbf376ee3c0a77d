/*
 * Format choices; Default is zero, the value of an unset field.
 */
namespace Selroro.Bot.Core.Utils
{
    public enum Format
    {
        Default = 0,
        MarkDown = 1,
        Alternative = 2,
        Minimal = 3
    }
}
