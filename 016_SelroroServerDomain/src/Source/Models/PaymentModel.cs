/*
 * Payment model built one of three ways: empty with a blank payment method, as a copy of another
 * payment, or as a deposit payment derived from an invoice and a table reservation.
 */
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class PaymentModel : PaymentEntity
    {
        public PaymentMethodModel payment_method { get; set; }

        public PaymentModel()
        {
            this.payment_method = new PaymentMethodModel();
        }
        /// <summary>
        /// The source must not be null; its payment_method reference is shared rather than rebuilt,
        /// so edits through either model show in both.
        /// </summary>
        public PaymentModel(PaymentModel m)
        {
            this.id = m.id;
            this.invoice_id = m.invoice_id;
            this.tender_amount = m.tender_amount;
            this.change_amount = m.change_amount;

            this.payment_method_id = m.payment_method_id;

            this.tender_amount_alt = m.tender_amount_alt;
            this.change_amount_alt = m.change_amount_alt;
            this.note = m.note;
            this.custom = m.custom;
            this.created_at = m.created_at;
            this.updated_at = m.updated_at;
            this.is_delete = m.is_delete;

            this.payment_method = m.payment_method;
            this.payment_method_code = m.payment_method_code;
        }

        /// <summary>
        /// Records the reservation deposit as a fully tendered payment with no change, e.g. a
        /// deposit of 20 gives tender 20 and change 0; payment_method is rebuilt through the copy
        /// constructor, so a null reservation method still yields an object.
        /// </summary>
        public PaymentModel(Invoice invoice, TableReservationModel reserve)
        {
            this.invoice_id = invoice.id;
            this.tender_amount = reserve.deposit;
            this.change_amount = 0;

            this.payment_method_id = reserve.payment_method_id;

            this.note = "deposit";
            this.is_delete = false;

            this.payment_method = new PaymentMethodModel(reserve.payment_method);
        }
    }
}
