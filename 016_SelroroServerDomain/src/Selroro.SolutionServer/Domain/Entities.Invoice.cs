/*
 * Defines the persisted records for invoices and maps each one to a table through ServiceStack
 * data annotations. The records cover itemized rows, combo components, modifiers, assigned users,
 * delivery, device and user action logs, history and signatures. Most rows refer to their invoice
 * or itemized row through plain int fields, and the fields used for lookups are indexed.
 * InvoiceLine adds Ignore-marked in-memory data (item, itemized lists, state) on top of its stored
 * totals and discounts. Its constructors build a line empty, from an item, or as a copy of another
 * line that duplicates the discount and itemized lists.
 */
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Entities
{

    [Serializable]
    [Alias("invoice_combo_itemized")]
    public class InvoiceComboItemizedEntity : InvoiceItemizedBase
    {
        /// <summary>
        /// Indexed so that all component rows for one combo item can be looked up directly.
        /// </summary>
        [Index]
        public int combo_item_id { get; set; }
        public string remark { get; set; }
        public decimal combo_actual_price { get; set; }
    }

    [Alias("invoice_delivery")]
    public class InvoiceDeliveryEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        public int invoice_id { get; set; }
        public int server_delivery_id { get; set; }
        public string json { get; set; }
        public DeliveryStatus status { get; set; }
        public DateTime delivery_by { get; set; }
        public DateTime datetime_order { get; set; }
    }

    [Alias("invoice_device_log")]
    public class InvoiceDeviceLogEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        
        public int invoice_id { get; set; }

        public int device_id { get; set; }
        public InvoiceAction invoice_action { get; set; }
        public DateTime datetime { get; set; }
    }

    [Alias("invoice_history")]
    public class InvoiceHistoryEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        [Index]
        public int invoice_id { get; set; }
        public string json { get; set; }
        public DateTime datetime { get; set; }
    }

    [Serializable]
    [Alias("invoice_itemized")]
    public class InvoiceItemizedEntity : InvoiceItemizedBase
    {
        public int customer_id { get; set; }
        public decimal actual_price { get; set; }
        public decimal actual_price_point { get; set; }
        public decimal actual_price_before_discount { get; set; }
        public decimal unit_price { get; set; }
        public CalcType discount_calc_type { get; set; }
        public decimal discount_amount { get; set; }
        public decimal discount_percent { get; set; }
        public string remark { get; set; }
        public bool is_take_out { get; set; }
    }

    [Serializable]
    [Alias("invoice_itemized_modifier")]
    public class InvoiceItemizedModifierEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        
        [Index]
        public int invoice_itemized_id { get; set; }

        /// <summary>
        /// Unlike invoice_itemized_id this link is not indexed, so lookups by combo component scan
        /// the table.
        /// </summary>
        public int invoice_combo_itemized_id { get; set; }
        public int item_modifier_id { get; set; }
        /// <summary>
        /// Written on insert but left out of UPDATE statements, so later saves keep the original
        /// creation time.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime created_at { get; set; }
        /// <summary>
        /// Left out of INSERT and written only by updates, so a new row keeps the column default
        /// until its first update.
        /// </summary>
        [IgnoreOnInsert]
        public DateTime updated_at { get; set; }
    }

    [Serializable]
    [Alias("invoice_itemized_user")]
    public class InvoiceItemizedUserEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        
        [Index]
        public int invoice_itemized_id { get; set; }

        public int user_id { get; set; }
        [IgnoreOnUpdate]
        public DateTime created_at { get; set; }
        [IgnoreOnInsert]
        public DateTime updated_at { get; set; }
    }

    /// <summary>
    /// One product line on an invoice, with its stored totals and discounts, plus the item and
    /// itemized rows it is built from.
    /// </summary>
    [Serializable]
    [Alias("invoice_line")]
    public class InvoiceLine : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        [Index]
        public int invoice_id { get; set; }

        [Index]
        public int item_id { get; set; }

        /// <summary>
        /// Still a mapped column despite being obsolete, and the copy constructor still copies it.
        /// </summary>
        [Obsolete("This property is obsolete.")]
        public string guid { get; set; }

        [Index]
        [Obsolete("This property is obsolete.")]
        public int customer_id { get; set; }

        public UomType uom_type { get; set; }
        public CalcType discount_calc_type { get; set; }
        public decimal discount_amount { get; set; }
        public decimal discount_percent { get; set; }
        /// <summary>
        /// Has no Ignore attribute, so the whole list is stored with the line's row rather than in
        /// its own table.
        /// </summary>
        public List<InvoiceLineDiscount> discount_list { get; set; }
        public decimal combo_actual_price { get; set; }
        public decimal subtotal { get; set; }
        public decimal subtotal_point { get; set; }
        public decimal subtotal_before_discount { get; set; }
        public decimal quantity { get; set; }
        public decimal weight { get; set; }
        public string remark { get; set; }
        public bool is_upsize { get; set; }
        [IgnoreOnUpdate]
        public DateTime created_at { get; set; }
        [IgnoreOnInsert]
        public DateTime updated_at { get; set; }
        public bool is_take_out { get; set; }
        public decimal subtotal_without_takeout { get; set; }

        /// <summary>
        /// The Ignore-marked members below live only in memory and are never written to or read
        /// from the table.
        /// </summary>
        [Ignore]
        public ObjectState state { get; set; }
        [Ignore]
        public ItemModel item { get; set; }
        [Ignore]
        public List<InvoiceItemizedModel> invoice_itemized { get; set; }

        [Ignore]
        public List<InvoiceComboItemizedModel> invoice_combo_itemized { get; set; }

        [Ignore]
        [Obsolete("This property is obsolete.")]
        public bool pending { get; set; }

        [Ignore]
        [Obsolete("This property is obsolete.")]
        public int customer_id_invoice { get; set; }

        /// <summary>
        /// Every collection and the item start non-null, so code that uses a line built here can
        /// iterate the lists and read item.type without null checks.
        /// </summary>
        public InvoiceLine()
        {
            invoice_itemized = new List<InvoiceItemizedModel>();
            invoice_combo_itemized = new List<InvoiceComboItemizedModel>();
            discount_list = new List<InvoiceLineDiscount>();
            item = new ItemModel();
        }

        // copy constructor
        public InvoiceLine(InvoiceLine m)
        {
            // Scalars are copied by value and id is kept, so saving the copy targets the source's
            // row; item is shared by reference, so changes to the copy's item also show on the
            // source.
            this.id = m.id;
            this.invoice_id = m.invoice_id;
            this.item_id = m.item_id;
            this.uom_type = m.uom_type;
            this.subtotal = m.subtotal;
            this.quantity = m.quantity;
            this.weight = m.weight;
            this.remark = m.remark;
            this.is_delete = m.is_delete;
            this.state = m.state;
            this.subtotal_before_discount = m.subtotal_before_discount;
            this.discount_amount = m.discount_amount;
            this.discount_calc_type = m.discount_calc_type;
            this.discount_percent = m.discount_percent;
            this.item = m.item;
            this.guid = m.guid;
            this.customer_id = m.customer_id;
            this.pending = m.pending;
            this.is_take_out = m.is_take_out;
            this.subtotal_without_takeout = m.subtotal_without_takeout;
            this.customer_id_invoice = m.customer_id_invoice;
            this.created_at = m.created_at;
            this.updated_at = m.updated_at;
            this.subtotal_point = m.subtotal_point;
            // Always a new list; a null source list becomes an empty one, and each discount is
            // cloned through its own copy constructor.
            this.discount_list = new List<InvoiceLineDiscount>();
            if (m.discount_list != null)
            {
                foreach (var model in m.discount_list)
                {
                    var model_copy = new InvoiceLineDiscount(model);
                    this.discount_list.Add(model_copy);
                }
            }

            // Only one itemized list is copied, and item.type picks it: a Combo gets a deep copy
            // of invoice_combo_itemized and leaves invoice_itemized null, and any other type does
            // the reverse. m.item must be non-null for this check.
            if (m.item.type == ItemType.Combo)
            {
                var invoice_combo_itemized = new List<InvoiceComboItemizedModel>();
                if (m.invoice_combo_itemized != null)
                {
                    foreach (var model in m.invoice_combo_itemized)
                    {
                        var model_copy = new InvoiceComboItemizedModel(model);
                        invoice_combo_itemized.Add(model_copy);
                    }
                }
                this.invoice_combo_itemized = invoice_combo_itemized;
            }
            else
            {
                var invoice_itemizeds = new List<InvoiceItemizedModel>();
                if (m.invoice_itemized != null)
                {
                    foreach (var model in m.invoice_itemized)
                    {
                        var model_copy = new InvoiceItemizedModel(model);
                        invoice_itemizeds.Add(model_copy);
                    }
                }
                this.invoice_itemized = invoice_itemizeds;
            }
            
            // Copied for every item type, not only for combos.
            combo_actual_price = m.combo_actual_price;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so discount_list and both itemized
        /// lists stay null until the caller sets them. uom_type becomes Weight only for
        /// ItemByWeight, and every other type, Combo included, gets Single.
        /// </summary>
        public InvoiceLine(ItemModel item)
        {
            this.item_id = item.id;
            this.item = item;
            uom_type = item.type == ItemType.ItemByWeight ? UomType.Weight : UomType.Single;
        }
        /// <summary>
        /// Same unit rule as the ItemModel overload, but the ItemModel is first filled from the
        /// entity through InitInhertedProperties; the lists are again left null.
        /// </summary>
        public InvoiceLine(ItemEntity item_entity)
        {
            this.item_id = item_entity.id;
            var item_model = new ItemModel();
            item_model.InitInhertedProperties(item_entity);
            this.item = item_model;
            uom_type = item_entity.type == ItemType.ItemByWeight ? UomType.Weight : UomType.Single;
        }
    }

    [Alias("invoice_signature")]
    public class InvoiceSignatureEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        
        [Index]
        public int invoice_id { get; set; }
        public string img { get; set; }
    }

    [Alias("invoice_user_log")]
    public class InvoiceUserLogEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        
        /// <summary>
        /// Both invoice_id and user_id are indexed, so the log can be searched per invoice or per
        /// user.
        /// </summary>
        [Index]
        public int invoice_id { get; set; }

        [Index]
        public int user_id { get; set; }

        public InvoiceAction invoice_action { get; set; }
        public DateTime datetime { get; set; }
    }
}
