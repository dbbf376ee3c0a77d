/*
 * Reservation model adding action, refund flag and payment method to the entity; PaymentModel
 * reads its deposit, payment_method_id and payment_method.
 */
using ServiceStack.DataAnnotations;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;

namespace Selroro.Server.Domain.Models
{
    public class TableReservationModel : TableReservationEntity
    {
        public TableAction action { get; set; }
        public bool is_refund { get; set; }
        public PaymentMethodModel payment_method { get; set; }
        public TableReservationModel() { }
        /// <summary>
        /// The source must not be null; payment_method is rebuilt through the PaymentMethodModel
        /// copy constructor, so the copy never shares it and gets an empty object when the source
        /// has none.
        /// </summary>
        public TableReservationModel(TableReservationModel m)
        {
            this.id = m.id;
            this.payment_method_id = m.payment_method_id;
            this.table_id = m.table_id;
            this.deposit = m.deposit;
            this.note = m.note;
            this.status = m.status;
            this.datetime_create = m.datetime_create;
            this.datetime_appt = m.datetime_appt;
            this.is_delete = m.is_delete;
            action = m.action;
            is_refund = m.is_refund;
            this.payment_method = new PaymentMethodModel(m.payment_method);
        }
    }
}
