/*
 * Six till entries numbered 0 to 5; OpenBalance, PaidIn and PaidOut are aliases for values 1, 2
 * and 3.
 */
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
        OpenBalance = initial_deposit,
        PaidIn = DEPOSIT,
        PaidOut = PAY_OUT
    }
}
