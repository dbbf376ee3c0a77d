/*
 * User assigned to an invoice item line, with the user detail and an object state.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Enum.State;
using System;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
	[Serializable]
	public class InvoiceItemizedUserModel : InvoiceItemizedUserEntity
	{
		public UserModel user { get; set; }
		public ObjectState state { get; set; }

		/// <summary>
		/// Starts with an empty UserModel, so user is not null on a new link.
		/// </summary>
		public InvoiceItemizedUserModel()
		{
			this.user = new UserModel();
		}

		/// <summary>
		/// Copy constructor: is_delete is set to false whatever m holds, so a copy is never marked
		/// deleted. The user object is shared with m.
		/// </summary>
		public InvoiceItemizedUserModel(InvoiceItemizedUserModel m)
		{
			this.id = m.id;
			this.invoice_itemized_id = m.invoice_itemized_id;
			this.user_id = m.user_id;
			this.user = (m.user != null) ? m.user : null;
			this.created_at = m.created_at;
			this.updated_at = m.updated_at;
			this.is_delete = false;
			this.state = m.state;
		}
	}
}
