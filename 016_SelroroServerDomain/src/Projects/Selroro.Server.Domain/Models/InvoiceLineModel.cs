/*
 * Carries an invoice line together with the data that is not a plain column: its object state, the
 * full item, and lists of itemized parts, combo parts and discounts. The copy constructor clones a
 * line so that its lists can be edited without touching the source's lists. It chooses between
 * combo parts and normal itemized parts by the item's type. The two item constructors start a new
 * line from an item, fixing item_id and the unit of measure.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Types;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class InvoiceLineModel : InvoiceLineEntity
    {
        public ObjectState state { get; set; }

        public ItemModel item { get; set; }
        public List<InvoiceItemizedModel> invoice_itemized { get; set; }
        public List<InvoiceComboItemizedModel> invoice_combo_itemized { get; set; }
        public List<InvoiceLineDiscountModel> discount_list { get; set; }

        [Obsolete("This property is obsolete.")]
        public bool pending { get; set; }

        [Obsolete("This property is obsolete.")]
        public int customer_id_invoice { get; set; }
        /// <summary>
        /// Only this constructor fills every list and the item; the others leave any list or item
        /// they do not set at null.
        /// </summary>
        public InvoiceLineModel()
        {
            invoice_itemized = new List<InvoiceItemizedModel>();
            invoice_combo_itemized = new List<InvoiceComboItemizedModel>();
            discount_list = new List<InvoiceLineDiscountModel>();
            item = new ItemModel();
        }

        /// <summary>
        /// Copies scalar fields one by one, but item is shared by reference, so changing the copy's
        /// item changes the source's. m.item must be non-null because its type is read below.
        /// </summary>
        public InvoiceLineModel(InvoiceLineModel m)
        {
            id = m.id;
            invoice_id = m.invoice_id;
            item_id = m.item_id;
            uom_type = m.uom_type;
            subtotal = m.subtotal;
            quantity = m.quantity;
            weight = m.weight;
            remark = m.remark;
            is_delete = m.is_delete;
            state = m.state;
            subtotal_before_discount = m.subtotal_before_discount;
            discount_amount = m.discount_amount;
            discount_calc_type = m.discount_calc_type;
            discount_percent = m.discount_percent;
            item = m.item;
            guid = m.guid;
            customer_id = m.customer_id;
            pending = m.pending;
            is_take_out = m.is_take_out;
            subtotal_without_takeout = m.subtotal_without_takeout;
            customer_id_invoice = m.customer_id_invoice;
            created_at = m.created_at;
            updated_at = m.updated_at;
            subtotal_point = m.subtotal_point;

            // Always non-null in the copy, even when the source list is null, and each discount is
            // copied through its own copy constructor.
            discount_list = new List<InvoiceLineDiscountModel>();
            if (m.discount_list != null)
            {
                foreach (var i in m.discount_list)
                {
                    var d = new InvoiceLineDiscountModel(i);
                    discount_list.Add(d);
                }
            }

            // Combo items copy only invoice_combo_itemized and all other items copy only
            // invoice_itemized; the list not chosen stays null in the copy. For example, a source
            // with an ItemByWeight item gets its invoice_itemized copied and its
            // invoice_combo_itemized left null.
            if (m.item.type == ItemType.Combo)
            {
                var invoice_combo_itemized_list = new List<InvoiceComboItemizedModel>();
                if (m.invoice_combo_itemized != null)
                {
                    foreach (var i in m.invoice_combo_itemized)
                    {
                        var ici = new InvoiceComboItemizedModel(i);
                        invoice_combo_itemized_list.Add(ici);
                    }
                }

                invoice_combo_itemized = invoice_combo_itemized_list;
            }
            else
            {
                var invoice_itemized_list = new List<InvoiceItemizedModel>();
                if (m.invoice_itemized != null)
                {
                    foreach (var i in m.invoice_itemized)
                    {
                        var ii = new InvoiceItemizedModel(i);
                        invoice_itemized_list.Add(ii);
                    }
                }

                invoice_itemized = invoice_itemized_list;
            }

            combo_actual_price = m.combo_actual_price;
        }

        public InvoiceLineModel(ItemModel item)
        {
            item_id = item.id;
            this.item = item;
            // Items of type ItemByWeight are measured by weight, and any other type by quantity.
            uom_type = (item.type == ItemType.ItemByWeight) ? UomType.Weight : UomType.Quantity;
        }

        public InvoiceLineModel(ItemEntity item_entity)
        {
            item_id = item_entity.id;
            ItemModel itemModel = new ItemModel();
            // Builds a new ItemModel from the entity's inherited properties, so the line holds a
            // model rather than the entity itself.
            itemModel.InitInhertedProperties(item_entity);
            this.item = itemModel;
            uom_type = (item_entity.type == ItemType.ItemByWeight) ? UomType.Weight : UomType.Quantity;
        }
    }
}
