/*
 * Modifier applied to an invoice item line or a combo component, with the modifier detail and an
 * object state.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Enum.State;
using ServiceStack;
using System;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
	[Serializable]
	public class InvoiceItemizedModifierModel : InvoiceItemizedModifierEntity
	{
		public ItemModifierModel item_modifier { get; set; }
		public ObjectState state { get; set; }

		public InvoiceItemizedModifierModel() { }

		/// <summary>
		/// Copy constructor: ids, links to both the item line and the combo line, state, delete
		/// flag and timestamps are copied. item_modifier is the same object as in m, not a copy.
		/// </summary>
		public InvoiceItemizedModifierModel(InvoiceItemizedModifierModel m)
		{
			this.id = m.id;
			this.invoice_itemized_id = m.invoice_itemized_id;
			this.invoice_combo_itemized_id = m.invoice_combo_itemized_id;
			this.item_modifier_id = m.item_modifier_id;
			this.item_modifier = (m.item_modifier != null) ? m.item_modifier : null;
			this.state = m.state;
			this.is_delete = m.is_delete;
			this.created_at = m.created_at;
			this.updated_at = m.updated_at;
		}
	}
}
