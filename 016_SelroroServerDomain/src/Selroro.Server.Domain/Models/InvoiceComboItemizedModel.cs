/*
 * Combo component of an invoice line, holding its modifiers, the combo item detail and an object
 * state. The copy constructor duplicates the modifier list so the copy's list can change without
 * touching the source's.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Enum.State;
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
	[Serializable]
	public class InvoiceComboItemizedModel : InvoiceComboItemizedEntity
	{
		public List<InvoiceItemizedModifierModel> invoice_itemized_modifier { get; set; }

		public ComboItemModel combo_item { get; set; }

		public ObjectState state { get; set; }

		[Obsolete("This property is obsolete.")]
		public bool pending { get; set; }

		/// <summary>
		/// A new component gets an empty modifier list and a fresh GUID string.
		/// </summary>
		public InvoiceComboItemizedModel()
		{
			this.invoice_itemized_modifier = new List<InvoiceItemizedModifierModel>();
			this.guid = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Copy constructor: plain fields, combo_item and state are taken from m. The combo_item
		/// object itself is shared, not cloned.
		/// </summary>
		public InvoiceComboItemizedModel(InvoiceComboItemizedModel m)
		{
			this.id = m.id;
			this.invoice_line_id = m.invoice_line_id;
			this.combo_item_id = m.combo_item_id;
			this.remark = m.remark;
			this.combo_actual_price = m.combo_actual_price;
			this.created_at = m.created_at;
			this.updated_at = m.updated_at;
			this.is_delete = m.is_delete;
			this.combo_item = (m.combo_item != null) ? m.combo_item : null;
			this.state = m.state;
			this.pending = m.pending;
			this.guid = m.guid;
			// Each modifier is rebuilt through its own copy constructor. When m has none,
			// invoice_itemized_modifier stays null rather than empty, because the parameterless
			// constructor does not run here.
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
		}
	}
}
