/*
 * The members are numbered 0 to 4 in order, and Create is the default.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum TableAction
    {
        Create,
        Start,
        OnHold,
        RevertOnHold,
        Cancel
    }
}
