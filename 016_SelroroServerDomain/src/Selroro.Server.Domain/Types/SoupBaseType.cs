/*
 * Declares no named members, so its default value is plain 0.
 */
namespace Selroro.Server.Domain.Types
{
    public enum SoupBaseType
    {
    }
}
