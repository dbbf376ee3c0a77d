/*
 * PAID, VOID and Voided only alias Paid (2) and Void (3). Pending is 0.
 */
namespace Selroro.Server.Domain.Enum.Status
{
    public enum InvoiceStatus
    {
        Pending,
        Confirmed,
        Paid,
        Void,
        closed,
        PAID = Paid,
        VOID = Void,
        Voided = Void
    }
}
