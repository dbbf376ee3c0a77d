/*
 * The members are numbered 0 to 2 in declared order, and ReprintAll is the default.
 */
namespace Selroro.Server.Domain.Entities
{
    public enum InvoiceHistoryAction
    {
        ReprintAll,
        ReprintKitchenSlip,
        ReprintOrderSlip
    }
}
