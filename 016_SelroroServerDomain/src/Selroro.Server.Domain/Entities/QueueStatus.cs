/*
 * The numbering starts at 1, so the default value 0 matches none of the statuses.
 */
namespace Selroro.Server.Domain.Entities
{
    public enum QueueStatus
    {
        Waiting = 1,
        Call,
        Skip,
        SeatIn,
        Completed,
        Cancelled
    }
}
