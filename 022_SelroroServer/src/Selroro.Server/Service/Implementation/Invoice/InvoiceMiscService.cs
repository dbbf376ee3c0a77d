/*
 * Loads a customer's invoices together with their lines, payments and signature. Each invoice
 * first gets its user log attached one by one. The child records are then fetched in three batched
 * calls keyed by a comma-joined list of all invoice ids, and matched back to each invoice in
 * memory. The all and is_delete flags are passed through to the child reads.
 */
using Selroro.Server.Helper;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Service.Model.Invoice;
using Selroro.Server.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public class InvoiceMiscService
    {
        private readonly InvoiceRepo invoiceRepo = new InvoiceRepo();
        private readonly PaymentService paymentService = new PaymentService();
        private readonly InvoiceLineService invoiceLineService = new InvoiceLineService();
        private readonly InvoiceUserLogService invoiceUserLogService = new InvoiceUserLogService();
        private readonly InvoiceDeviceLogService invoiceDeviceLogService = new InvoiceDeviceLogService();
        private readonly InvoiceSignatureService invoiceSignatureService = new InvoiceSignatureService();
        private readonly TableService tableService = new TableService();
        private readonly CustomerPurchaseHistoryService customerPurchaseHistoryService = new CustomerPurchaseHistoryService();
        private readonly CustomerMiscService customerMiscService = new CustomerMiscService();

        public List<InvoiceModel> Read(CustomerModel cust, bool all = false, bool is_delete = false)
        {
            // The invoice query always passes false in the last position; the is_delete argument
            // only reaches the line, payment and signature reads.
            List<InvoiceEntity> entities = invoiceRepo.Read("created_date", cust.id, all, false);            
            List<InvoiceModel> models = new List<InvoiceModel>();
            List<InvoiceLineModel> invlines = new List<InvoiceLineModel>();
            List<PaymentModel> pays = new List<PaymentModel>();
            List<InvoiceSignatureModel> sigs = new List<InvoiceSignatureModel>();

            foreach (InvoiceEntity invoice in entities)
            {
                InvoiceModel m = new InvoiceModel();
                m.InitInhertedProperties(invoice);
                invoiceUserLogService.Assign(m);
                models.Add(m);
            }
            // For invoices with ids 5, 8 and 12 this produces "5,8,12", the form the child
            // services take.
            string invoices = String.Join(",", models.Select(x => x.id).ToArray());
            // When the customer has no invoices the child reads are skipped and the three lists
            // stay empty.
            if (models.Count > 0)
            {
                invlines = invoiceLineService.Read(invoices, all, is_delete);
                pays = paymentService.Read(invoices, all, is_delete);
                sigs = invoiceSignatureService.Read(invoices, all, is_delete);

            }
            // Invoices with no matching rows get empty line and payment lists and a null
            // signature; if several signatures match, only the first is kept.
            foreach (var m in models)
            {
                m.invoice_line = invlines.Where(x => x.invoice_id == m.id).ToList();
                m.payment = pays.Where(x => x.invoice_id == m.id).ToList();
                m.invoice_signature = sigs.Where(x => x.invoice_id == m.id).FirstOrDefault();
            }
            return models;
        }

        public void Repair(InvoiceModel model)
        {
        }
    }
}
