/*
 * Five units of measure, Unit through Amount, numbered 0 to 4 by default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum UomType
    {
        Unit,
        Single,
        Quantity,
        Weight,
        Amount
    }
}
