/*
 * The members are numbered 0 to 2, and ITEM is the default value.
 */
namespace Selroro.Server.Domain.Types
{
    public enum ModelType
    {
        ITEM,
        PAYMENT,
        REVENUE
    }
}
