/*
 * Adds order-time data to the stored item row. Every added property is marked Ignore, and there
 * are three constructors: one for an empty item, one for a stock snapshot, and a copy constructor.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    /// <summary>
    /// An item with its options, variants, attributes and package, as the menu and the order process use it.
    /// </summary>
    [Serializable]
    public class ItemModel : ItemEntity
    {
        /// <summary>
        /// With ServiceStack's Ignore, these values are left out of the table mapping. Anything set
        /// here is lost once the item is saved and read back, and must be filled again after a
        /// read.
        /// </summary>
        [Ignore]
        public List<ItemModifierModel> modifier { get; set; }
        [Ignore]
        public List<ModifierGroup> modifier_groups { get; set; }
        [Ignore]
        public bool is_modifier_group { get; set; }
        [Ignore]
        public bool plus_plus { get; set; }
        [Ignore]
        public List<VariantModel> variant { get; set; }
        [Ignore]
        public List<AttributeModel> attribute { get; set; }
        [Ignore]
        public PackageModel package { get; set; }
        [Ignore]
        public ComboModel combo { get; set; }
        [Ignore]
        public UserModel[] user { get; set; }
        [Ignore]
        public string image_path { get; set; }
        [Ignore]
        public int restock { get; set; }
        [Ignore]
        public decimal rank { get; set; }
        [Ignore]
        public Repricing repricing { get; set; }
        [Ignore]
        public List<InvoiceLine> invoice_line_close { get; set; }
        [Ignore]
        public List<InvoiceLine> invoice_line_void { get; set; }

        public ItemModel() { }

        /// <summary>
        /// Sets only the inherited id, sold and stock; every list and object added here stays null
        /// until assigned.
        /// </summary>
        public ItemModel(int id, decimal sold, int stock)
        {
            this.id = id;
            this.sold = sold;
            this.stock = stock;
        }

        // copy constructor
        public ItemModel(ItemModel m)
        {
            InitInhertedProperties(m);
        }
    }
}
