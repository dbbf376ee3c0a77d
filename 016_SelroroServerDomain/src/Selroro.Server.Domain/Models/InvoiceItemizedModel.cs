/*
 * Invoice item line with its modifiers, assigned users, item detail, a reference id and an object
 * state. It has three constructors. The parameterless one starts empty lists and a new GUID. One
 * lifts a combo component into an item line. The copy constructor rebuilds the modifier and user
 * lists entry by entry so the copy's lists are independent. Json.NET places state by its explicit
 * Order.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.State;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class InvoiceItemizedModel : InvoiceItemizedEntity
    {
        [JsonProperty(Order = 1)]
        public ObjectState state { get; set; }

        public List<InvoiceItemizedModifierModel> invoice_itemized_modifier { get; set; }
        public List<InvoiceItemizedUserModel> invoice_itemized_user { get; set; }

        public string invoice_ref_id { get; set; }
        public ItemModel item { get; set; }
        [Obsolete("This property is obsolete.")]
        public bool pending { get; set; }


        /// <summary>
        /// A fresh line gets empty modifier and user lists and a new GUID string.
        /// </summary>
        public InvoiceItemizedModel()
        {
            this.invoice_itemized_modifier = new List<InvoiceItemizedModifierModel>();
            this.invoice_itemized_user = new List<InvoiceItemizedUserModel>();
            this.guid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Turns a combo component into a plain item line. Its combo_actual_price becomes
        /// actual_price, and remark, state and GUID carry over. The modifier list is the same list
        /// object as the combo's, so changes through either show in both. The user list stays null.
        /// </summary>
        public InvoiceItemizedModel(InvoiceComboItemizedModel combo_itemized)
        {
            actual_price = combo_itemized.combo_actual_price;
            remark = combo_itemized.remark;
            state = combo_itemized.state;
            invoice_itemized_modifier = combo_itemized.invoice_itemized_modifier;
            guid = combo_itemized.guid;
        }

        /// <summary>
        /// Copy constructor: all scalar fields are copied. The item object is shared with m rather
        /// than cloned.
        /// </summary>
        public InvoiceItemizedModel(InvoiceItemizedModel m)
        {
            this.id = m.id;
            this.invoice_line_id = m.invoice_line_id;
            this.customer_id = m.customer_id;
            this.guid = m.guid;
            this.actual_price = m.actual_price;
            this.actual_price_before_discount = m.actual_price_before_discount;
            this.unit_price = m.unit_price;
            this.discount_calc_type = m.discount_calc_type;
            this.discount_amount = m.discount_amount;
            this.discount_percent = m.discount_percent;
            this.remark = m.remark;
            this.created_at = m.created_at;
            this.updated_at = m.updated_at;
            this.is_delete = m.is_delete;
            this.state = m.state;
            this.invoice_ref_id = m.invoice_ref_id;
            this.item = (m.item != null) ? m.item : null;
            this.pending = m.pending;
            this.is_take_out = m.is_take_out;
            this.actual_price_point = m.actual_price_point;

            // A null or empty source list leaves the copy's list null, not empty, because the
            // parameterless constructor does not run here.
            if (m.invoice_itemized_modifier != null && m.invoice_itemized_modifier.Count > 0)
            {
                List<InvoiceItemizedModifierModel> tmp = new List<InvoiceItemizedModifierModel>();
                foreach (var mod in m.invoice_itemized_modifier)
                {
                    var n = new InvoiceItemizedModifierModel(mod);
                    tmp.Add(n);
                }
                this.invoice_itemized_modifier = tmp;
            }
            // Same null-or-empty rule as for modifiers.
            if (m.invoice_itemized_user != null && m.invoice_itemized_user.Count > 0)
            {
                List<InvoiceItemizedUserModel> tmp = new List<InvoiceItemizedUserModel>();
                foreach (var user in m.invoice_itemized_user)
                {
                    // Each user is copied through InvoiceItemizedUserModel's constructor, which
                    // sets is_delete to false on every copy.
                    var n = new InvoiceItemizedUserModel(user);
                    tmp.Add(n);
                }
                this.invoice_itemized_user = tmp;
            }
        }
    }
}
