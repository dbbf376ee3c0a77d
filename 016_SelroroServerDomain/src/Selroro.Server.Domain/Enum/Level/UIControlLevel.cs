/*
 * Manager is the only member; it is 0 and so also the default.
 */
namespace Selroro.Server.Domain.Enum.Level
{
    public enum UIControlLevel
    {
        Manager
    }
}
