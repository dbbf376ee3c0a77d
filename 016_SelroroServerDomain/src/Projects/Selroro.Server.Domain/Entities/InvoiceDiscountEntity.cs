/*
 * Maps one row of the invoice_discount table through ServiceStack OrmLite attributes: a discount
 * on a whole invoice, linked by invoice_id to the invoice and by coupon_purchase_itemized_id to
 * the itemized coupon purchase it came from.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Entities
{
    [Alias("invoice_discount")]
    public class InvoiceDiscountEntity : EntityBase
    {
        /// <summary>
        /// The database assigns this key on insert, so new rows are built with id 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Alias("invoice_discount_id")]
        public int id { get; set; }

        [Index]
        public int invoice_id { get; set; }

        [Index]
        public int coupon_purchase_itemized_id { get; set; }
        public string name { get; set; }
        public CalcType discount_calc_type { get; set; }
        public decimal discount_percent { get; set; }
        public decimal discount_amount { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
