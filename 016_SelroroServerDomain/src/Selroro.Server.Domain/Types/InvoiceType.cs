/*
 * Takeaway only aliases TakeAway (2), and Normal is 0, the default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum InvoiceType
    {
        Normal,
        DineIn,
        TakeAway,
        Delivery,
        retail,
        Preview,
        Takeaway = TakeAway
    }
}
