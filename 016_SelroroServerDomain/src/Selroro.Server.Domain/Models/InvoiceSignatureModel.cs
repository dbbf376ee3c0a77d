/*
 * Invoice signature entity with an added uri, buildable from the signature attached to an invoice.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class InvoiceSignatureModel : InvoiceSignatureEntity
    {
        public string uri { get; set; }

        public InvoiceSignatureModel() { }

        /// <summary>
        /// Copies id, image and delete flag from invoice.invoice_signature, which must not be null;
        /// invoice_id comes from the invoice and uri is left unset.
        /// </summary>
        public InvoiceSignatureModel(Invoice invoice)
        {
            this.id = invoice.invoice_signature.id;
            this.invoice_id = invoice.id;
            this.img = invoice.invoice_signature.img;
            this.is_delete = invoice.invoice_signature.is_delete;
        }
    }
}
