/*
 * The numbering starts at 1, so the default value 0 matches no delivery status.
 */
namespace Selroro.Server.Domain.Models
{
    public enum DeliveryStatus
    {
        NewOrder = 1,
        Prepare,
        OnDelivery,
        Delivered
    }
}
