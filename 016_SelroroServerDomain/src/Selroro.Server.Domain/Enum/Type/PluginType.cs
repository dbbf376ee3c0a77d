/*
 * No members are declared, so every value of this enum is unnamed.
 */
namespace Selroro.Server.Domain.Enum.Type
{
    public enum PluginType
    {
    }
}
