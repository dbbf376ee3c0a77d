/*
 * Header of a spend against an earlier purchase on one invoice, holding its itemized spend lines.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class CustomerSpendHistoryModel : CustomerSpendHistoryEntity
    {
        public List<CustomerSpendHistoryItemizedModel> customer_spend_itemized { get; set; }

        public CustomerSpendHistoryModel()
        {
            this.customer_spend_itemized = new List<CustomerSpendHistoryItemizedModel>();
        }

        /// <summary>
        /// p is the customer purchase id being spent from, and id 0 marks a new record. The item
        /// list stays null here, unlike in the parameterless constructor.
        /// </summary>
        public CustomerSpendHistoryModel(Invoice invoice, int p)
        {
            this.id = 0;
            this.customer_purchase_id = p;
            this.customer_id = invoice.customer_id;
            this.invoice_id = invoice.id;
            this.datetime = DateTime.Now;
            this.is_delete = false;
        }
    }
}
