/*
 * Maps the invoice_line table through OrmLite. Each row is one item on an invoice, with its unit
 * of measure, per-line discount, quantity or weight, subtotals and take-out flag. InvoiceLineModel
 * builds on it with the item and the itemized and discount lists.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("invoice_line")]
    public class InvoiceLineEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        [Index]
        public int invoice_id { get; set; }

        [Index]
        public int item_id { get; set; }

        /// <summary>
        /// The Obsolete marks only raise compiler warnings; both columns are still mapped and are
        /// still copied by InvoiceLineModel.
        /// </summary>
        [Obsolete("This property is obsolete.")]
        public string guid { get; set; }

        [Index, Obsolete("This property is obsolete.")]
        public int customer_id { get; set; }

        /// <summary>
        /// The InvoiceLineModel constructors set this to Weight for items of type ItemByWeight and
        /// to Quantity for any other type.
        /// </summary>
        public UomType uom_type { get; set; }

        public CalcType discount_calc_type { get; set; }
        public decimal discount_amount { get; set; }
        public decimal discount_percent { get; set; }

        public decimal combo_actual_price { get; set; }

        public decimal subtotal { get; set; }
        public decimal subtotal_point { get; set; }
        public decimal subtotal_before_discount { get; set; }
        
        public decimal quantity { get; set; }

        public decimal weight { get; set; }

        public string remark { get; set; }
        public bool is_upsize { get; set; }

        /// <summary>
        /// Written on insert only, while updated_at is written on update only, so an update never
        /// overwrites the creation time.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime created_at { get; set; }

        [IgnoreOnInsert]
        public DateTime updated_at { get; set; }

        public bool is_take_out { get; set; }

        public decimal subtotal_without_takeout { get; set; }

    }
}
