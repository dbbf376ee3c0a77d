/*
 * Adds nothing to SaleRequest, so a refund serializes and checksums exactly like a sale.
 */
namespace PeldeVel.RequestModel
{
    public class RefundRequest : SaleRequest
    {
    }
}
