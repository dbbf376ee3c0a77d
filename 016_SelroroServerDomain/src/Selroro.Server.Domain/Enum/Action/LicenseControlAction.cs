/*
 * No members are declared, so every value of this enum is unnamed.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum LicenseControlAction
    {
    }
}
