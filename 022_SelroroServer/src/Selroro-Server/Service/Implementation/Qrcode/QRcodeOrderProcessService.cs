/*
 * Applies an action from a QR-code order model to a stored order. Approving hands the order's
 * pending invoice to InvoiceProcessService as an APPROVE action and marks the order APPROVED.
 * Deleting removes an order whose model has no invoice. After either change succeeds, the
 * pending-order list is pushed through HubManager. The result is 1 on success and 0 otherwise.
 */
using Selroro.Server.Domain;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Socket;
using System;

namespace Selroro.Server.Service.Implementation.Qrcode
{
    public class QRcodeOrderProcessService
    {
        private readonly QRcodeOrderService _qRcodeOrderService;
        private readonly InvoiceProcessService _invoiceProcessService;

        public QRcodeOrderProcessService(
            QRcodeOrderService qRcodeOrderService,
            InvoiceProcessService invoiceProcessService
            ) 
        {
            this._qRcodeOrderService = qRcodeOrderService;
            this._invoiceProcessService = invoiceProcessService;
        }

        /// <summary>
        /// The int result comes back boxed as object, and an action other than APPROVE or DELETE
        /// returns 0 without touching anything.
        /// </summary>
        public object Process(QRcodeOrderModel m)
        {
            switch (m.action)
            {
                case QRcodeOrderAction.APPROVE: return Approve(m);
                case QRcodeOrderAction.DELETE: return Delete(m);
                default: return 0;
            }
        }

        // Approve Order
        private int Approve(QRcodeOrderModel m)
        {            
            // Exist
            if (!_qRcodeOrderService.Exist(m.id, false))
                return 0;


            // The stored order is read as PENDING, and if it has no invoice_pending the method
            // returns 0 before anything changes.
            QRcodeOrderModel qrcodeOrder = _qRcodeOrderService.Read(m.id, QRcodeOrderStatus.PENDING);

            if(qrcodeOrder.invoice_pending == null)
                return 0;


            // Approve Order
            qrcodeOrder.invoice_pending.action = Domain.Enum.Action.InvoiceAction.APPROVE;

            _invoiceProcessService.Process(qrcodeOrder.invoice_pending);

            // Success is judged by the pending invoice having a non-zero id once Process returns;
            // otherwise the order status stays as it was and 0 is returned.
            if (qrcodeOrder.invoice_pending.id != 0)
            {
                // Update order status
                _qRcodeOrderService.Update(m.id, QRcodeOrderStatus.APPROVED);

                // Update order pending
                HubManager.PushQRcodeOrderPendings(_qRcodeOrderService);

                return 1;
            }

            return 0;
        }

        // Delete Order
        private int Delete(QRcodeOrderModel m)
        {
            // Exist
            if (!_qRcodeOrderService.Exist(m.id, false))
                return 0;


            // Delete if Unapprove order only
            if (m.invoice_id != 0)
                return 0;


            // This line is reached only when the caller's model has invoice_id 0, and the
            // refreshed pending list is pushed right after the delete.
            _qRcodeOrderService.Delete(m);

            HubManager.PushQRcodeOrderPendings(_qRcodeOrderService);

            return 1;
        }

    }
}
