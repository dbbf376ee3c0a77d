/*
 * No members are declared, so every value of this enum is unnamed.
 */
namespace Selroro.Server.Domain.Enum.Response
{
    public enum StatusCode
    {
    }
}
