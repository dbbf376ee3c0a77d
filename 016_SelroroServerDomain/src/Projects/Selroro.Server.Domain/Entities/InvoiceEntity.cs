/*
 * Maps the invoice table header through OrmLite, one row per invoice. Each row holds the invoice's
 * identifiers, table, type and pax counts. It also holds the money breakdown, from the subtotals
 * through the package, balance, voucher, coupon and point deductions, discount, tax, rounding and
 * tip to grand_total. It links the invoice to its customer, voucher, sales user, order, delivery
 * and payment source. InvoiceModel extends it with the lines, payments and request-only data, and
 * the columns marked Index get database indexes for lookups.
 */
using Selroro.Identity.Models;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Entities
{
    /// <summary>
    /// Only the table name is aliased here; the id column keeps its property name, unlike the
    /// discount tables, which alias theirs.
    /// </summary>
    [Alias("invoice")]
    public class InvoiceEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        [Index]
        public string ref_id { get; set; }

        public string waiting_no { get; set; }

        [Index]
        public int call_num { get; set; }

        public int table_id { get; set; }
        public InvoiceType type { get; set; }

        public int pax { get; set; }
        public int adult_pax { get; set; }
        public int child_pax { get; set; }
        public int baby_pax { get; set; }

        public decimal subtotal { get; set; }
        public decimal subtotal_point { get; set; }
        public decimal subtotal_without_takeout { get; set; }
        public decimal subtotal_applicable_service_charge { get; set; }
        public decimal service_charge { get; set; }

        public int delivery_id { get; set; }
        public decimal delivery_charge { get; set; }
        public string delivery_type { get; set; }
        public string delivery_by { get; set; }

        public bool use_customer_package { get; set; }
        public decimal deduction_package { get; set; }

        public bool use_customer_balance { get; set; }
        public decimal deduction_balance { get; set; }

        public bool use_voucher { get; set; }
        public decimal deduction_voucher { get; set; }

        /// <summary>
        /// A complex property, so OrmLite stores the whole list serialized in a single column
        /// rather than as child rows.
        /// </summary>
        public List<CouponItemized> coupons { get; set; }
        public bool use_coupon { get; set; }
        public decimal deduction_coupon { get; set; }

        public decimal deduction_point { get; set; }

        public decimal addition_balance { get; set; }

        public decimal deposit { get; set; }

        public decimal discount { get; set; }
        /// <summary>
        /// Uses the same CalcType enum as the invoice and line discount rows.
        /// </summary>
        public CalcType discount_type { get; set; }
        public decimal discount_amount { get; set; }

        public decimal tax { get; set; }
        public decimal rounding { get; set; }
        public decimal tip { get; set; }
        public decimal grand_total { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Index]
        public int customer_id { get; set; }

        [Index]
        public int voucher_id { get; set; }

        public string remark { get; set; }

        public int sales_user_id { get; set; }

        [Index]
        public InvoiceStatus status { get; set; }

        [Index]
        public DateTime datetime_open { get; set; }

        [Index]
        public DateTime datetime_close { get; set; }

        public int order_id { get; set; }

        /// <summary>
        /// Also a complex type stored serialized in one column; InvoiceModel's copy constructor
        /// replaces a null address with an empty Address.
        /// </summary>
        public Address to_address { get; set; }

        public string payment_source_method { get; set; }
        public string payment_source_last4 { get; set; }
        public string payment_source_charge_ref { get; set; }

        /// <summary>
        /// A persisted long timestamp, separate from the nullable int timestamp that InvoiceModel
        /// carries outside the table.
        /// </summary>
        public long invoice_timestamp { get; set; }
        public int tag_id { get; set; }

        public int rule_id { get; set; }

        public decimal rewarded_credit { get; set; }

        public int rewarded_point { get; set; }

        [Index]
        public bool is_sales_exclusive { get; set; }

        /// <summary>
        /// Complex type, stored serialized like coupons and to_address.
        /// </summary>
        public Etc etc { get; set; }
    }
}
