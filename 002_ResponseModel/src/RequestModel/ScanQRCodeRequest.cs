/*
 * Reuses the sale request's fields, JSON form and checksum unchanged under its own type.
 */
namespace PeldeVel.RequestModel
{
    public class ScanQRCodeRequest : SaleRequest
    {
    }
}
