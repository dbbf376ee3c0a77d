/*
 * Turns an invoice into a delivery record. The constructor snapshots the invoice as compact JSON,
 * stamps the order time, copies the server delivery id and works out a delivery deadline.
 * InvoiceDeliveryModels wraps an array of such records.
 */
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Types;
using System;

namespace Selroro.Server.Service.Model.Invoice
{
    public class InvoiceDeliveryModel : InvoiceDeliveryEntity
    {
        private InvoiceModel _invoice;
        private DeliveryAction _action;

        public InvoiceModel invoice { get => _invoice; set => _invoice = value; }
        public DeliveryAction action { get => _action; set => _action = value; }

        public InvoiceDeliveryModel(InvoiceModel invoice)
        {
            // The invoice is serialized here, so later changes to it do not show up in json.
            json = JsonConvert.SerializeObject(invoice, Newtonsoft.Json.Formatting.None);
            datetime_order = DateTime.Now;
            server_delivery_id = invoice.server_delivery_id;
            // datetime_order must already be set, because it is the base for the deadline. For Now
            // and any other type, the deadline is order time plus delivery_time*2+23 minutes, with
            // the sum cast to int; delivery_time 10 gives 43 minutes. AdvancedOrder instead uses
            // the invoice's own delivery_datetime.
            switch (invoice.delivery_type)
            {
                case DeliveryType.Now: delivery_by = datetime_order.AddMinutes((int)((invoice.delivery_time * 2) + 23)); break;
                case DeliveryType.AdvancedOrder: delivery_by = invoice.delivery_datetime; break;
                default: delivery_by = datetime_order.AddMinutes((int)((invoice.delivery_time * 2) + 23)); break;
            }
            is_delete = false;
        }
    }

    public class InvoiceDeliveryModels
    {
        private InvoiceDeliveryModel[] _delivery;

        public InvoiceDeliveryModel[] delivery { get => _delivery; set => _delivery = value; }
    }
}
