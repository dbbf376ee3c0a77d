/*
 * Failure is 0 and therefore the default. The others follow from 1 in declared order.
 */
namespace Selroro.Server.Domain.Enum.Response
{
    public enum CustomerResponseStatus
    {
        Failure,
        Suceess,
        Error,
        AccountNotExist,
        OTPInvalid,
        OTPExpired,
        RequestTooFrequent,
        RequestDailyLimiteExceeds
    }
}
