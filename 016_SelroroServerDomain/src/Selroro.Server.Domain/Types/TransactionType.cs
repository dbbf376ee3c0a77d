/*
 * Transaction kinds Earn, Spent, Redeem and Reverse, numbered 0 to 3 by default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum TransactionType
    {
        Earn,
        Spent,
        Redeem,
        Reverse
    }
}
