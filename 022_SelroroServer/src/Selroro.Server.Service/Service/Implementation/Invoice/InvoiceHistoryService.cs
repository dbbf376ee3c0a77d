/*
 * Keeps JSON snapshots of invoices and reads them back as models with the invoice deserialized.
 * Create returns at once and writes the row on a new thread, using a repository created on that
 * thread, and reports failures to Sentry instead of throwing. The read methods return all records,
 * those of one invoice, the newest of one invoice, or one record by id, all passing through
 * Reader.
 */
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Persistence.Implementation;
using Sentry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public class InvoiceHistoryService
    {
        #region Attributes

        private readonly InvoiceHistoryRepo _invoiceHistoryRepo;

        #endregion

        #region Constructors

        public InvoiceHistoryService(InvoiceHistoryRepo invoiceHistoryRepo)
        {
            _invoiceHistoryRepo = invoiceHistoryRepo;
        }

        #endregion

        #region Operational Funtions

        /// <summary>
        /// The caller is not told whether the write succeeded, and a read made right after may not
        /// yet see the new row.
        /// </summary>
        public void Create(Domain.Entities.Invoice invoice)
        {
            Thread thread2 = new Thread(() => this.CreateWorker(invoice));
            thread2.Start();
        }

        private void CreateWorker(Domain.Entities.Invoice invoice)
        {
            try
            {
                var i = new Domain.Entities.Invoice(invoice);
                var repo = new InvoiceHistoryRepo(); // important to avoid threading error
                // The snapshot stores the whole copied invoice as compact JSON, keyed by its id
                // and stamped with the current time.
                var his = new InvoiceHistoryEntity
                {
                    invoice_id = i.id,
                    json = JsonConvert.SerializeObject(i, Formatting.None),
                    datetime = DateTime.Now,
                };

                repo.Create(his);
            }
            catch (Exception ex)
            {
                // Exceptions are only captured to Sentry, so they never reach the thread or the
                // caller.
                SentrySdk.CaptureException(ex);
            }
        }

        public List<InvoiceHistoryModel> Read()
        {
            var list_e = _invoiceHistoryRepo.Read();
            List<InvoiceHistoryModel> list = new List<InvoiceHistoryModel>();

            foreach (var e in list_e)
            {
                list.Add(Reader(e));
            }

            return list;
        }

        public InvoiceHistoryModel Reader(InvoiceHistoryEntity e)
        {
            var m = new InvoiceHistoryModel();
            m.InitInhertedProperties(e);
            // After deserializing, json is emptied so the model does not carry the payload twice.
            m.invoice = JsonConvert.DeserializeObject<Domain.Entities.Invoice>(m.json);
            m.json = string.Empty;
            return m;
        }

        public InvoiceHistoryModels ReadByInvoiceId(int invoice_id)
        {
            var list_e = _invoiceHistoryRepo.Select(x => x.invoice_id == invoice_id);
            List<InvoiceHistoryModel> list = new List<InvoiceHistoryModel>();
            InvoiceHistoryModels mainModel = new InvoiceHistoryModels();

            foreach (var e in list_e)
            {
                list.Add(Reader(e));
            }

            mainModel.invoice_history = list;

            return mainModel;
        }

        public InvoiceHistoryModel ReadByLatestDate(int invoice_id)
        {
            InvoiceHistoryModel returnModel = new InvoiceHistoryModel();
            List<InvoiceHistoryModel> list_his = ReadByInvoiceId(invoice_id).invoice_history;

            // The newest record is chosen by datetime. When the invoice has no history, an empty
            // new model is returned rather than null.
            InvoiceHistoryModel model = list_his.OrderByDescending((InvoiceHistoryModel x) => x.datetime).FirstOrDefault();
            if (model != null)
            {
                returnModel = model;
            }

            return returnModel;
        }

        public InvoiceHistoryModel Read(int id)
        {
            var e = _invoiceHistoryRepo.Read(id);
            var m = this.Reader(e);
            return m;
        }

        public bool Exist(int id, bool all= true)
        {
            return _invoiceHistoryRepo.Exist(id, all);
        }

        #endregion
    }
}
