namespace Selroro.Server.Domain.Enum.Status
{
    public enum TableStatus
    {
        Free,
        Open,
        OpenInvoice,
        ORDERING,
        Payment,
        OnHold,
        Reserved,
        InUsedAlt
    }
}
