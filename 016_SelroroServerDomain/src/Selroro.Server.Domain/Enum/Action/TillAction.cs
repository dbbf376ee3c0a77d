namespace Selroro.Server.Domain.Enum.Action
{
    public enum TillAction
    {
        invoice,
        initial_deposit,
        InitialPreFloat,
        PAY_IN,
        PAY_OUT,
        CashTransfer,
        DECLARATION,
        VARIANCE,
        DRAWER_OPEN
    }
}
