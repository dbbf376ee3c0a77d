/*
 * Pending is 0 and the default, and Completed is 1.
 */
namespace Selroro.Server.Domain.Enum.Status
{
    public enum TableReservationStatus
    {
        Pending,
        Completed
    }
}
