/*
 * PENDING and queue are aliases that share their numbers with Pending and Queue. The default
 * value, 0, is draft.
 */
namespace Selroro.Server.Domain.Entities
{
    public enum QRcodeOrderStatus
    {
        draft,
        Pending,
        Queue,
        APPROVED,
        Cache,
        OrderPending,
        OrderReceived,
        OrderCahced,
        PENDING = Pending,
        queue = Queue
    }
}
