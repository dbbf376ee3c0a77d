/*
 * The members take 0 and 1, and OPEN_REGISTER is the default.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum ActionCodeBase
    {
        OPEN_REGISTER,
        CLOSE_REGISTER
    }
}
