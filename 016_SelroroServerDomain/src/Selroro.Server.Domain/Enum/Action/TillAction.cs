/*
 * InitialPreFloat and CashTransfer are aliases that share numbers with initial_deposit and
 * invoice. DRAWER_OPEN is 0.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum TillAction
    {
        DRAWER_OPEN,
        invoice,
        initial_deposit,
        PAY_IN,
        PAY_OUT,
        DECLARATION,
        VARIANCE,
        InitialPreFloat = initial_deposit,
        CashTransfer = invoice
    }
}
