/*
 * Sends the QR code orders still in PENDING status to the hub clients and to Redis, through the
 * shared Push.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Service.Implementation.Qrcode;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushQRcodeOrderPendings(QRcodeOrderService qRcodeOrderService)
    {
        Push("QRcodeOrderPendings", qRcodeOrderService.Read(QRcodeOrderStatus.PENDING));
    }
}
