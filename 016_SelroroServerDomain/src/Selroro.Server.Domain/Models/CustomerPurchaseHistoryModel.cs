/*
 * Header of a customer's purchase history for one invoice, holding its itemized lines.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class CustomerPurchaseHistoryModel : CustomerPurchaseHistoryEntity
    {
        public List<CustomerPurchaseHistoryItemizedModel> customer_purchase_itemized { get; set; }

        /// <summary>
        /// Starts with an empty line list so lines can be added without a null check.
        /// </summary>
        public CustomerPurchaseHistoryModel()
        {
            this.customer_purchase_itemized = new List<CustomerPurchaseHistoryItemizedModel>();
        }

        /// <summary>
        /// Takes customer and invoice from the invoice and stamps local now. Unlike the
        /// parameterless constructor, it leaves customer_purchase_itemized null.
        /// </summary>
        public CustomerPurchaseHistoryModel(Invoice invoice)
        {
            this.customer_id = invoice.customer_id;
            this.invoice_id = invoice.id;
            this.datetime = DateTime.Now;
            this.is_delete = false;
        }
    }
}
