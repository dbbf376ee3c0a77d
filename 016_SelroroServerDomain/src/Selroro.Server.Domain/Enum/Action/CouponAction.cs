/*
 * The members are numbered 0 to 2, and Generate is the default value.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum CouponAction
    {
        Generate,
        Purchase,
        Validate
    }
}
