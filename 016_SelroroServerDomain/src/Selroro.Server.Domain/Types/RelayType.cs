/*
 * Two relay kinds, Barcode (0) and Weight (1), numbered by default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum RelayType
    {
        Barcode,
        Weight
    }
}
