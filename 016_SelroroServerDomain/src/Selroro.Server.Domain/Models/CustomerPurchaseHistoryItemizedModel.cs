/*
 * Item-level purchase history line that adds remaining quantity, item detail and a date. Its
 * constructors expand one package component of an invoice line, or copy an existing line.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Models
{
    public class CustomerPurchaseHistoryItemizedModel : CustomerPurchaseHistoryItemizedEntity
    {
        public decimal available_quantity { get; set; }
        public ItemModel item { get; set; }
        public DateTime datetime { get; set; }

        public CustomerPurchaseHistoryItemizedModel() { }

        /// <summary>
        /// The stored quantity is per-package quantity times the number bought on the line; for
        /// example, 2 per package on a line of 3 gives 6.
        /// </summary>
        public CustomerPurchaseHistoryItemizedModel(int customer_purchase_id, InvoiceLine line, PackageItemModel model)
        {
            this.customer_purchase_id = customer_purchase_id;
            this.item_id = model.item_id;
            this.quantity = model.quantity * line.quantity;
            this.is_delete = false;
        }

        /// <summary>
        /// Copies field by field, including available_quantity and datetime; item is not copied, so
        /// the copy's item is null.
        /// </summary>
        public CustomerPurchaseHistoryItemizedModel(CustomerPurchaseHistoryItemizedModel m)
        {
            this.id = m.id;
            this.customer_purchase_id = m.customer_purchase_id;
            this.item_id = m.item_id;
            this.quantity = m.quantity;
            this.is_delete = m.is_delete;
            this.available_quantity = m.available_quantity;
            this.datetime = m.datetime;
        }
    }
}
