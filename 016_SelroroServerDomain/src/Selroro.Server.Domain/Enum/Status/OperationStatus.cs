/*
 * CLOSED is 0, so a status that was never set reads as closed.
 */
namespace Selroro.Server.Domain.Enum.Status
{
    public enum OperationStatus
    {
        CLOSED,
        OPEN
    }
}
