/*
 * Maps one row of the item table through OrmLite attributes. A row holds a product's identifiers,
 * pricing tiers, tax settings, stock counters and display flags, plus three parallel discount
 * settings. EntityBase adds store_id and is_delete. The tags list and the etc object are created
 * with each new instance, so a freshly built item never has them null. OrmLite stores such
 * complex-typed properties serialized inside one column rather than in separate tables.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;
using System;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("item")]
    public class ItemEntity : EntityBase
    {
        /// <summary>
        /// The database assigns this key on insert, so callers leave it unset when creating an
        /// item.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        public string codename { get; set; }
        public string name { get; set; }
        public string alias { get; set; }
        public string plu { get; set; }
        public string sku { get; set; }
        public string description { get; set; }
        public string recipe { get; set; }
        public string barcode { get; set; }
        public ItemType type { get; set; }
        public string printer_id { get; set; }
        public string kds_printer_id { get; set; }
        public decimal credit { get; set; }
        public int category_id { get; set; }
		public string image_cdn { get; set; }
		public string image_thumbnail_cdn { get; set; }
        public int unit { get; set; }

        public int stock { get; set; }
        /// <summary>
        /// sold is decimal while stock is int, so sold can record fractional quantities and stock
        /// only whole counts.
        /// </summary>
        public decimal sold { get; set; }
        public int tax_rate { get; set; }
        public TaxType tax_method { get; set; }

        public bool is_redeem { get; set; }
        public bool is_soup_base { get; set; }
        public bool is_print { get; set; }
        public bool is_modifier_required { get; set; }
        public bool is_price_unadjustable { get; set; }

        public decimal price { get; set; }
        public decimal price_point { get; set; }
        public decimal price_member { get; set; }
        public decimal price_promotion { get; set; }

        public bool delivery_min_amount_exclusive { get; set; }

        /// <summary>
        /// Default discount setting: a CalcType with both an amount and a percent field. The
        /// delivery and qrorder groups below repeat this three-field shape for their channels.
        /// </summary>
        public CalcType discount_calc_type { get; set; }
        public decimal discount_amount { get; set; }
        public decimal discount_percent { get; set; }

        public CalcType discount_calc_type_delivery { get; set; }               // online order
        public decimal discount_amount_delivery { get; set; }
        public decimal discount_percent_delivery { get; set; }

        public CalcType discount_calc_type_qrorder { get; set; }               // qr order
        public decimal discount_amount_qrorder { get; set; }
        public decimal discount_percent_qrorder { get; set; }

        public decimal cost { get; set; }
        public bool discountable { get; set; }
        public bool discountable_member { get; set; }
        public int sequence { get; set; }
        public int sequence_printing { get; set; }
        public bool internality { get; set; }
        public bool visible { get; set; }
        public bool upsell { get; set; }
        public int min_order_quantity { get; set; }
        public int like_it { get; set; }
        public int dislike_it { get; set; }
        public int rule_id { get; set; }
        public int spicy { get; set; }
        public bool is_tax_exempt { get; set; }
        public bool is_service_charge_exempt { get; set; }
        public bool is_point_reward_exempt { get; set; }
        public bool is_credit_reward_exempt { get; set; }
        public SoupBaseType soup_base_type { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new item can take tags without a null check. The entries
        /// are plain strings, not TagEntity ids.
        /// </summary>
        public List<string> tags { get; set; } = new List<string>();

        /// <summary>
        /// Starts as an empty ItemEtc, so etc.package_item_id and etc.manual_order are readable at
        /// once as 0 and false.
        /// </summary>
        public ItemEtc etc { get; set; } = new ItemEtc();
    }

    /// <summary>
    /// Extra item settings grouped under the single etc property instead of as separate item
    /// columns.
    /// </summary>
    public class ItemEtc
    {
        public int package_item_id { get; set; }
        public bool manual_order { get; set; }
    }
}
