namespace Selroro.Server.Domain.Entities
{
    public enum DeliveryStatus
    {
        NewOrder = 1,
        Prepare,
        OnDelivery,
        Delivered
    }
}
