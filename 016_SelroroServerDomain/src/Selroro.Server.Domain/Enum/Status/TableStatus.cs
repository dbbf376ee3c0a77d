/*
 * Open aliases Free (0) and InUsedAlt aliases OpenInvoice (1). The others follow up to Reserved.
 */
namespace Selroro.Server.Domain.Enum.Status
{
    public enum TableStatus
    {
        Free,
        Open = Free,
        OpenInvoice,
        ORDERING,
        Payment,
        OnHold,
        Reserved,
        InUsedAlt = OpenInvoice
    }
}
