/*
 * Saves an invoice's signature image as a file and its record through the repository, and loads
 * signature records back onto invoices. Process strips any data-URL header from the base64 image
 * and writes the decoded bytes to a file named by a new GUID. That GUID then replaces the image
 * text before the record is saved. Read, the read-by-ids method and the Reader overload with basic
 * set to false turn the stored name into a URI through URI.Signature and then clear img.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Persistence.Implementation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public partial class InvoiceSignatureService
    {
        private readonly InvoiceSignatureRepo _invoiceSignatureRepo;

        public InvoiceSignatureService(InvoiceSignatureRepo invoiceSignatureRepo)
        {
            _invoiceSignatureRepo = invoiceSignatureRepo;
        }
        public int Process(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            // Without a signature or with an empty image, nothing is written or saved and 0 is
            // returned.
            if (invoice.invoice_signature != null && !string.IsNullOrEmpty(invoice.invoice_signature.img))
            {
                // save img
                Guid uuid = Guid.NewGuid();
                // The same GUID string names the file and becomes the stored img value, which
                // links the record to the file.
                string file = Location.Signature(uuid.ToString());
                // Removes a leading header such as "data:image/png;base64," so only the payload
                // remains; text without a header passes through unchanged.
                string img = Regex.Replace(invoice.invoice_signature.img, @"^data:image\/[a-zA-Z]+;base64,", string.Empty);

                // Convert.FromBase64String throws FormatException on invalid input, before any
                // file is written.
                File.WriteAllBytes(file, Convert.FromBase64String(img));

                // img is replaced before the model is built, so the record holds the file name
                // rather than the image data.
                invoice.invoice_signature.img = uuid.ToString();

                InvoiceSignatureModel m = new InvoiceSignatureModel(invoice);

                return this.Save(m);
            }

            return 0;
        }

        public void Assign(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            // Read runs only when a record with this invoice_id exists; otherwise
            // invoice_signature is left as it was.
            bool exist = _invoiceSignatureRepo.Exist("invoice_id", invoice.id, false, false);
            if (exist)
            {
                invoice.invoice_signature = this.Read(invoice);
            }
        }

        public void Assign(List<Selroro.Server.Domain.Entities.Invoice> inv_lst)
        {
            if (inv_lst == null)
                return;

            List<InvoiceSignatureModel> lst = this.Read(inv_lst, false, false);

            foreach (Selroro.Server.Domain.Entities.Invoice inv in inv_lst)
            {
                if (lst.Any(x => x.invoice_id == inv.id))
                {
                    // If several records match one invoice, the first in the returned list is
                    // used.
                    inv.invoice_signature = lst.First(x => x.invoice_id == inv.id);
                }
            }
        }

        private InvoiceSignatureModel Read(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            InvoiceSignatureEntity e = _invoiceSignatureRepo.Read(invoice);

            InvoiceSignatureModel m = new InvoiceSignatureModel();
            m.InitInhertedProperties(e);
            // img holds the stored file name here; it becomes a URI and is then blanked so the
            // caller gets the link only.
            m.uri = URI.Signature(m.img);
            m.img = string.Empty; // clear

            return m;
        }

        /// <summary>
        /// With basic true the model keeps img as stored and gets no URI; only basic false converts
        /// it.
        /// </summary>
        private InvoiceSignatureModel Reader(InvoiceSignatureEntity e, bool basic = true)
        {
            InvoiceSignatureModel m = new InvoiceSignatureModel();
            m.InitInhertedProperties(e);

            if (basic)
                return m;

            m.uri = URI.Signature(m.img);
            m.img = string.Empty; // clear

            return m;
        }

        private List<InvoiceSignatureModel> Reader(List<InvoiceSignatureEntity> e_lst)
        {
            List<InvoiceSignatureModel> m_lst = new List<InvoiceSignatureModel>();

            if (e_lst == null || e_lst.Count < 1)
                return m_lst;

            foreach (InvoiceSignatureEntity e in e_lst)
            {
                // Uses the default basic = true, so these models keep their stored img and have no
                // uri.
                m_lst.Add(this.Reader(e));
            }

            return m_lst;
        }

        public List<InvoiceSignatureModel> Read(string ids, bool all = false, bool is_delete = false)
        {
            List<InvoiceSignatureModel> modellst = new List<InvoiceSignatureModel>();

            List<InvoiceSignatureEntity> entitylst = _invoiceSignatureRepo.Read("invoice_id", ids, all, is_delete);
            foreach(InvoiceSignatureEntity e in entitylst)
            {
                InvoiceSignatureModel m = new InvoiceSignatureModel();
                m.InitInhertedProperties(e);
                m.uri = URI.Signature(m.img);
                m.img = string.Empty; // clear

                modellst.Add(m);
            }

            return modellst;
        }

        public void StripId(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_signature != null)
                invoice.invoice_signature.id = 0;
        }

        private int Save(InvoiceSignatureModel model)
        {
            _invoiceSignatureRepo.Save(model);

            // The id is read after the repository save, so it is whatever value Save left on the
            // model.
            return model.id;
        }
    }
}
