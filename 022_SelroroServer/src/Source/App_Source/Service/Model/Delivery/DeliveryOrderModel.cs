/*
 * A delivery order entity with its invoice attached, plus DeliveryOrderModels, which wraps an
 * array of such orders under order.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using System;

namespace Selroro.Server.Service.Model.Delivery
{
    public class DeliveryOrderModel : DeliveryOrderEntity
    {
        private InvoiceModel _invoice;

        public InvoiceModel invoice { get => _invoice; set => _invoice = value; }

        /// <summary>
        /// Stamps datetime_create with the local clock at construction, before the caller assigns
        /// any property.
        /// </summary>
        public DeliveryOrderModel()
        {
            datetime_create = DateTime.Now;
        }
    }

    public class DeliveryOrderModels
    {
        private DeliveryOrderModel[] _order;

        public DeliveryOrderModel[] order { get => _order; set => _order = value; }
    }
}
