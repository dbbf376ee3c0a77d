/*
 * Payment request for an invoice carrying the payment method name, discount type, cash, card and
 * register details, and optional partial payment fields.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Response;

namespace Selroro.Server.Domain.Models
{
    public class PaymentRequestModel
    {
        public Invoice invoice { get; set; }

        public int id { get; set; }
        public string payment_method { get; set; }
        public int discount_type { get; set; }
        public decimal cash { get; set; }
        public string card_no { get; set; }
        public string register_id { get; set; }

        //For partial payment
        public bool partial_payment { get; set; }
        /// <summary>
        /// Read together with partial_payment; nothing in this model checks it against the invoice
        /// total.
        /// </summary>
        public decimal partial_amount { get; set; }
        public string payment_note { get; set; }
    }
}
