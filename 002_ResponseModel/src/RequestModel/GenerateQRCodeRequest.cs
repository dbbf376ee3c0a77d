/*
 * Adds nothing to SaleRequest, so it serializes and checksums exactly like a sale.
 */
namespace PeldeVel.RequestModel
{
    public class GenerateQRCodeRequest : SaleRequest
    {
    }
}
