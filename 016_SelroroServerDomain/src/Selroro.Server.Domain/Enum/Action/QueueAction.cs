/*
 * The members are numbered 0 to 7 in order, and Waiting is the default.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum QueueAction
    {
        Waiting,
        Assign,
        Call,
        SeatIn,
        Skip,
        Undo,
        Merge,
        Reprint
    }
}
