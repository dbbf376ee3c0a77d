/*
 * Adds properties marked [Ignore] to the stored invoice row. ServiceStack's OrmLite does not map
 * these to columns, so the device, user, lines, payments, customer totals, vouchers, discounts,
 * signature, reservation and print overrides travel with the invoice in memory and through
 * serialization without being columns. The default constructor creates empty invoice_line and
 * voucher lists and leaves every other list null. The copy constructor creates new list objects
 * holding new item objects for the copied collections, and WithAction sets the action on the same
 * instance.
 */
using System;
using System.Collections.Generic;
using Selroro.Identity.Models;
using Selroro.Interfaces;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    /// <summary>
    /// An invoice with its lines, payments and what the order process carries along; the row is InvoiceEntity's.
    /// </summary>
    [Serializable]
    public partial class Invoice : InvoiceEntity
    {
        [Ignore]
        public int device_id { get; set; }
        [Ignore]
        public string device_uuid { get; set; }
        [Ignore]
        public int user_id { get; set; }
        [Ignore]
        public InvoiceAction action { get; set; }
        [Ignore]
        public ObjectState state { get; set; }
        [Ignore]
        public List<InvoiceLine> invoice_line { get; set; }
        [Ignore]
        public InvoiceSignatureModel invoice_signature { get; set; }
        [Ignore]
        public List<PaymentModel> payment { get; set; }
        [Ignore]
        public List<PaymentModel> payment_history { get; set; }
        [Ignore]
        public int table_switch_id { get; set; }
        [Ignore]
        public List<CustomerSpendHistoryItemizedModel> customer_spend { get; set; }
        [Ignore]
        public TableReservationModel reservation { get; set; }
        /// <summary>
        /// Nullable, so an invoice with no timestamp can be told apart from one stamped 0.
        /// </summary>
        [Ignore]
        public int? timestamp { get; set; }
        [Ignore]
        public Customer customer { get; set; }
        [Ignore]
        public int customer_point_total { get; set; }
        [Ignore]
        public decimal customer_balance_total { get; set; }
        [Ignore]
        public List<VoucherItemizedModel> voucher { get; set; }
        [Ignore]
        public List<CouponPurchaseItemizedModel> coupon_redeem { get; set; }
        [Ignore]
        public List<InvoiceDiscount> discount_list { get; set; }
        [Ignore]
        public decimal alchohol_tax { get; set; }
        [Ignore]
        public ErrorModel error { get; set; }
        [Ignore]
        public bool is_duplicate { get; set; }
        /// <summary>
        /// The receipt override flag travels with receipt_override_printer_name, and the kitchen
        /// flag travels with order_list_override_printer_name; nothing in this class reads either
        /// pair.
        /// </summary>
        [Ignore]
        public bool receipt_print_override { get; set; }
        [Ignore]
        public string receipt_override_printer_name { get; set; }
        [Ignore]
        public bool kitchen_print_override { get; set; }
        [Ignore]
        public string order_list_override_printer_name { get; set; }
        [Ignore]
        public string otp { get; set; }

        public Invoice()
        {
            invoice_line = new List<InvoiceLine>();
            voucher = new List<VoucherItemizedModel>();
        }

        // copy constructor
        public Invoice(Invoice m)
        {
            // Inherited values are taken first, and the collections below are then rebuilt so the
            // new invoice shares no list object with m.
            InitInhertedProperties(m);
            invoice_line = new List<InvoiceLine>();
            // A null source list still yields an empty invoice_line, and the same holds for
            // payment and discount_list.
            if (m.invoice_line != null)
            {
                foreach (var line in m.invoice_line)
                {
                    invoice_line.Add(new InvoiceLine(line));
                }
            }
            payment = new List<PaymentModel>();
            if (m.payment != null)
            {
                foreach (var p in m.payment)
                {
                    payment.Add(new PaymentModel(p));
                }
            }
            voucher = new List<VoucherItemizedModel>();
            // Vouchers are carried over only while m.use_voucher is true; otherwise the copy gets
            // an empty voucher list even when m holds vouchers.
            if (m.use_voucher && m.voucher != null)
            {
                foreach (var v in m.voucher)
                {
                    voucher.Add(new VoucherItemizedModel(v));
                }
            }
            // Unlike the lists around it, customer_spend stays null when m has none.
            if (m.customer_spend != null)
            {
                customer_spend = new List<CustomerSpendHistoryItemizedModel>();
                foreach (var s in m.customer_spend)
                {
                    customer_spend.Add(new CustomerSpendHistoryItemizedModel(s));
                }
            }
            discount_list = new List<InvoiceDiscount>();
            if (m.discount_list != null)
            {
                foreach (var d in m.discount_list)
                {
                    discount_list.Add(new InvoiceDiscount(d));
                }
            }
            // The signature is built from the whole source invoice, not from m.invoice_signature,
            // and only when that signature has image text; one with null or empty img is dropped.
            if (m.invoice_signature != null && !string.IsNullOrEmpty(m.invoice_signature.img))
            {
                invoice_signature = new InvoiceSignatureModel(m);
            }
            // A reservation with id 0 counts as none, so reservation stays null.
            if (m.reservation != null && m.reservation.id != 0)
            {
                reservation = new TableReservationModel(m.reservation);
            }
            // A missing address becomes a new Address, so to_address is not null after copying.
            to_address = m.to_address ?? new Address();
        }

        /// <summary>
        /// Changes this instance rather than a copy and returns it for chaining; new
        /// Invoice(m).WithAction(a) copies first and then sets the action on the copy only.
        /// </summary>
        public Invoice WithAction(InvoiceAction action)
        {
            this.action = action;
            return this;
        }
    }
}
