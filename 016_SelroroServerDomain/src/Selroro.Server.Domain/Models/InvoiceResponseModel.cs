/*
 * Response that carries an invoice together with a status code and, in the three-argument form, an
 * error code. Both forms write into the inherited status object.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Response;

namespace Selroro.Server.Domain.Models
{
	public class InvoiceResponseModel : ResponseBaseModel
	{
		public Invoice invoice { get; set; }

		public InvoiceResponseModel() { }

		/// <summary>
		/// Writes into status from ResponseBaseModel, so status, and status.error for the next
		/// form, must already exist or these assignments throw.
		/// </summary>
		public InvoiceResponseModel(Invoice invoice, StatusCode status_code)
		{
			this.invoice = invoice;
			this.status.code = status_code;
		}

		public InvoiceResponseModel(Invoice invoice, StatusCode status_code, ErrorCode error_code)
		{
			this.invoice = invoice;
			this.status.code = status_code;
			this.status.error.code = error_code;
		}
	}
}
