/*
 * Adds nothing to SaleRequest, so a pre-auth serializes and checksums exactly like a sale.
 */
namespace PeldeVel.RequestModel
{
    public class PreAuthRequest : SaleRequest
    {
    }
}
