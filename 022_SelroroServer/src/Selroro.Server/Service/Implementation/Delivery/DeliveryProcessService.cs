/*
 * Carries out a delivery action (confirm, out for delivery, delivered) on a stored invoice
 * delivery and returns its id, or 0 when nothing was done. Each handler reloads the delivery by
 * the incoming id and returns 0 if the loaded id is not positive or it has no invoice. Otherwise
 * it clears is_delete, sets the matching status, saves, signals the hub, and finally calls
 * DeliveryOrderService.Update, which refreshes the customer's order and may send a push
 * notification. Confirm also processes the invoice as a delivery payment before saving, storing
 * the resulting invoice id.
 */
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Model.Invoice;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Socket;

namespace Selroro.Server.Service.Implementation.Delivery
{
    public class DeliveryProcessService
    {
        private readonly InvoiceDeliveryService invoiceDeliveryService = new InvoiceDeliveryService();
        private readonly InvoiceProcessService invoiceProcessService = new InvoiceProcessService();
        private readonly DeliveryOrderService deliveryOrderService = new DeliveryOrderService();
        /// <summary>
        /// Any action other than the three handled returns 0 without loading or changing anything.
        /// </summary>
        public int Process(InvoiceDeliveryModel m)
        {
            if (m.action == DeliveryAction.Confirm)
            {
                return ProcessOrder(m);
            }
            else if (m.action == DeliveryAction.OnDelivery)
            {
                return ProcessOnDelivery(m);
            }
            else if (m.action == DeliveryAction.Delivered)
            {
                return ProcessDelivered(m);
            }
            return 0;
        }

        private int ProcessOrder(InvoiceDeliveryModel m)
        {
            // Only m.id is used from the incoming model; status and invoice come from the stored
            // record.
            InvoiceDeliveryModel delivery = invoiceDeliveryService.Read(m.id);
            if (delivery.id > 0)
            {
                // Clearing is_delete means a soft-deleted delivery is restored when it is saved
                // below.
                delivery.is_delete = false;
                if(delivery.invoice == null)
                {
                    return 0;
                }
                // Type and action are set before Process so the invoice is handled as a
                // Delivery-type payment; the id Process returns is linked to the delivery as
                // invoice_id.
                delivery.invoice.type = Model.Type.InvoiceType.Delivery;

                delivery.status = DeliveryStatus.Prepare;

                delivery.invoice.action = Enum.Action.InvoiceAction.Payment;                
                delivery.invoice_id = invoiceProcessService.Process(delivery.invoice).id;
                // Saved only after invoice_id is assigned so the link is persisted, and before the
                // hub push and order update so both observe the Prepare state.
                invoiceDeliveryService.Save(delivery);
                HubProcessor.PushDelivery();
                // Update finds the customer's order through delivery.server_delivery_id, and for
                // Prepare sends the on-prepare notification.
                deliveryOrderService.Update(delivery);
                return delivery.id;
            }
            return 0;
        }

        private int ProcessOnDelivery(InvoiceDeliveryModel m)
        {
            InvoiceDeliveryModel delivery = invoiceDeliveryService.Read(m.id);
            if (delivery.id > 0)
            {
                delivery.is_delete = false;
                if (delivery.invoice == null)
                {
                    return 0;
                }
                // Unlike Confirm, the invoice is not reprocessed here; only the status changes.
                delivery.status = DeliveryStatus.OnDelivery;                
                invoiceDeliveryService.Save(delivery);
                HubProcessor.PushDelivery();
                deliveryOrderService.Update(delivery);
                return delivery.id;
            }
            return 0;
        }

        private int ProcessDelivered(InvoiceDeliveryModel m)
        {
            InvoiceDeliveryModel delivery = invoiceDeliveryService.Read(m.id);
            if (delivery.id > 0)
            {
                delivery.is_delete = false;
                if (delivery.invoice == null)
                {
                    return 0;
                }
                // Delivered is the status for which Update sends the delivered notification.
                delivery.status = DeliveryStatus.Delivered;
                invoiceDeliveryService.Save(delivery);
                HubProcessor.PushDelivery();
                deliveryOrderService.Update(delivery);
                return delivery.id;
            }
            return 0;
        }
    }
}
