namespace Selroro.Server.Domain.Types
{
    public enum TillType
    {
        invoice,
        initial_deposit,
        DEPOSIT,
        PAY_OUT,
        DECLARATION,
        VARIANCE,
        OpenBalance,
        PaidIn,
        PaidOut
    }
}
