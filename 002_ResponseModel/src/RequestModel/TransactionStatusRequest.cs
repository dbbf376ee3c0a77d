/*
 * Adds nothing to SaleRequest, so a status query serializes and checksums like a sale.
 */
namespace PeldeVel.RequestModel
{
    public class TransactionStatusRequest : SaleRequest
    {
    }
}
