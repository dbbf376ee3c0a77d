/*
 * Represents an invoice as it moves through the server: the persisted header from InvoiceEntity
 * plus, under OrmLite's Ignore attribute, extra data that is not stored in the table. That extra
 * data covers the request context (device, user, action and state), the lines, payments,
 * signature, reservation, customer, vouchers, coupons and discounts. The copy constructor produces
 * an editable clone: scalar fields are assigned directly, and each nested list is rebuilt from its
 * elements' copy constructors, so the lists themselves are not shared. Several parts are copied
 * only under a condition. A new field must be added to that constructor to appear in copies.
 */
using Selroro.Identity.Models;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Types;
using Selroro.Interfaces;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Selroro.Server.Domain.Models
{
    public class InvoiceModel : InvoiceEntity
    {
        /// <summary>
        /// Ignore keeps this property and the other marked ones out of the invoice table; they
        /// travel only with the model.
        /// </summary>
        [Ignore]
        public int device_id { get; set; }

        [Ignore]
        public int user_id { get; set; }

        [Ignore]
        public InvoiceAction action { get; set; }

        [Ignore]
        public ObjectState state { get; set; }

        [Ignore]
        public List<InvoiceLineModel> invoice_line { get; set; }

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
        /// A nullable int, separate from the persisted long invoice_timestamp; the copy constructor
        /// copies both.
        /// </summary>
        [Ignore]
        public int? timestamp { get; set; }

        [Ignore]
        public bool receipt_print_override { get; set; }

        [Ignore]
        public Customer customer { get; set; }

        [Ignore]
        public List<VoucherItemizedModel> voucher { get; set; }

        [Ignore]
        public List<CouponPurchaseItemizedModel> coupon_redeem { get; set; }

        [Ignore]
        public List<InvoiceDiscountModel> discount_list { get; set; }

        [Ignore]
        public string device_uuid { get; set; }

        /// <summary>
        /// Passing false makes any use a compiler warning rather than an error, and these
        /// properties are still copied.
        /// </summary>
        [System.Obsolete("This property is obsolete.", false)]
        public string push_notification_id { get; set; }

        [System.Obsolete("This property is obsolete.", false)]
        public int point_rewarded { get; set; }

        [System.Obsolete("This property is obsolete.", false)]
        public int customer_point_total { get; set; }

        [System.Obsolete("This property is obsolete.", false)]
        public decimal customer_balance_total { get; set; }

        public ErrorModel error { get; set; }

        public bool is_duplicate { get; set; }

        public bool kitchen_print_override { get; set; }
        public string otp { get; set; }

        /// <summary>
        /// Json.NET skips the two rate fields, so their values survive the copy constructor but not
        /// a JSON round trip.
        /// </summary>
        [JsonIgnore]
        public decimal additional_rebate_rate { get; set; }
        [JsonIgnore]
        public decimal additional_point_rate { get; set; }

        /// <summary>
        /// Only voucher and invoice_line start as empty lists; payment, discount_list and the other
        /// references stay null until set.
        /// </summary>
        public InvoiceModel()
        {
            voucher = new List<VoucherItemizedModel>();
            invoice_line = new List<InvoiceLineModel>();
        }

        /// <summary>
        /// Does not chain to the default constructor, so any property not assigned here keeps its
        /// type's default in the copy.
        /// </summary>
        public InvoiceModel(InvoiceModel m)
        {
            id = m.id;
            ref_id = m.ref_id;
            table_id = m.table_id;
            type = m.type;
            pax = m.pax;
            adult_pax = m.adult_pax;
            child_pax = m.child_pax;
            baby_pax = m.baby_pax;
            subtotal = m.subtotal;
            service_charge = m.service_charge;
            use_customer_package = m.use_customer_package;
            deduction_package = m.deduction_package;
            use_customer_balance = m.use_customer_balance;
            deduction_balance = m.deduction_balance;
            discount = m.discount;
            discount_type = m.discount_type;
            discount_amount = m.discount_amount;
            tax = m.tax;
            rounding = m.rounding;
            grand_total = m.grand_total;
            customer_id = m.customer_id;
            voucher_id = m.voucher_id;
            is_delete = m.is_delete;
            datetime_open = m.datetime_open;
            datetime_close = m.datetime_close;
            action = m.action;
            device_id = m.device_id;
            user_id = m.user_id;
            deposit = m.deposit;
            timestamp = m.timestamp;
            remark = m.remark;
            state = m.state;
            status = m.status;
            tip = m.tip;
            push_notification_id = m.push_notification_id;
            receipt_print_override = m.receipt_print_override;
            table_switch_id = m.table_switch_id;

            waiting_no = m.waiting_no;
            call_num = m.call_num;

            subtotal_without_takeout = m.subtotal_without_takeout;
            subtotal_point = m.subtotal_point;
            deduction_point = m.deduction_point;
            use_coupon = m.use_coupon;
            deduction_coupon = m.deduction_coupon;
            use_voucher = m.use_voucher;
            deduction_voucher = m.deduction_voucher;

            var voucher_itemized_list = new List<VoucherItemizedModel>();

            // Vouchers are copied only when use_voucher is true; when it is false, the copy gets
            // an empty list even if the source holds vouchers.
            if (m.use_voucher == true && m.voucher != null)
            {
                foreach (var i in m.voucher)
                {
                    var v = new VoucherItemizedModel(i);
                    voucher_itemized_list.Add(v);
                }
            }

            voucher = voucher_itemized_list;


            // The local list shadows the property, hence this.invoice_line on assignment; a null
            // or empty source gives an empty list.
            var invoice_line = new List<InvoiceLineModel>();
            if (m.invoice_line != null && m.invoice_line.Count > 0)
            {
                foreach (var l in m.invoice_line)
                {
                    var line = new InvoiceLineModel(l);
                    invoice_line.Add(line);
                }
            }
            this.invoice_line = invoice_line;

            // payment is likewise always non-null in the copy.
            var invoice_payment = new List<PaymentModel>();
            if (m.payment != null && m.payment.Count > 0)
            {
                foreach (var p in m.payment)
                {
                    var payment = new PaymentModel(p);
                    invoice_payment.Add(payment);
                }
            }
            payment = invoice_payment;

            // A signature is copied only when it has a non-empty img, and its invoice_id is taken
            // from m.id rather than from the signature's own value.
            if (m.invoice_signature != null && !string.IsNullOrEmpty(m.invoice_signature.img))
            {
                invoice_signature = new InvoiceSignatureModel { id = m.invoice_signature.id, invoice_id = m.id, img = m.invoice_signature.img, is_delete = m.invoice_signature.is_delete };
            }

            // Unlike the other lists, customer_spend stays null in the copy when the source's list
            // is null or empty.
            if (m.customer_spend != null && m.customer_spend.Count > 0)
            {
                var customer_spend_list = new List<CustomerSpendHistoryItemizedModel>();
                foreach (var customer_spend in m.customer_spend)
                {
                    var itemizedModel = new CustomerSpendHistoryItemizedModel(customer_spend);
                    customer_spend_list.Add(itemizedModel);
                }
                this.customer_spend = customer_spend_list;
            }

            delivery_id = m.delivery_id;
            delivery_charge = m.delivery_charge;
            delivery_type = m.delivery_type;
            delivery_by = m.delivery_by;
            // A null address becomes an empty Address, so code using the copy can read to_address
            // without a null check.
            to_address = m.to_address ?? new Address();
            payment_source_method = m.payment_source_method;
            payment_source_last4 = m.payment_source_last4;
            payment_source_charge_ref = m.payment_source_charge_ref;

            // A reservation with id 0 counts as none and is left null in the copy.
            if (m.reservation != null && m.reservation.id != 0)
            {
                reservation = new TableReservationModel(m.reservation);
            }

            // Always non-null, with each discount copied through InvoiceDiscountModel's copy
            // constructor.
            discount_list = new List<InvoiceDiscountModel>();
            if (m.discount_list != null && m.discount_list.Count > 0)
            {
                foreach (var v in m.discount_list)
                {
                    discount_list.Add(new InvoiceDiscountModel(v));
                }
            }

            // customer and error are shared references, not copies.
            customer = m.customer;
            device_uuid = m.device_uuid;
            point_rewarded = m.point_rewarded;
            error = m.error;
            invoice_timestamp = m.invoice_timestamp;
            tag_id = m.tag_id;
            rewarded_credit = m.rewarded_credit;
            rewarded_point = m.rewarded_point;
            customer_point_total = m.customer_point_total;
            customer_balance_total = m.customer_balance_total;
            is_duplicate = m.is_duplicate;
            kitchen_print_override = m.kitchen_print_override;
            is_sales_exclusive = m.is_sales_exclusive;
            addition_balance = m.addition_balance;
            otp = m.otp;
            additional_point_rate = m.additional_point_rate;
            additional_rebate_rate = m.additional_rebate_rate;

            rule_id = m.rule_id;
            order_id = m.order_id;
        }
    }
}
