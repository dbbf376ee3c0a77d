/*
 * Keeps QR-code ordering records per table through QRcodeOrderRepo. Invoices are stored as JSON in
 * json_queue, json_cache and json_pending and turned back into Invoice objects by Reader. Reads
 * filter by status through Is, and when a table has several records, the newest by id is used.
 * Save writes the customer's invoice into json_cache and creates a Cache record when the table has
 * none. Merge refreshes json_cache and invoice_id, but only when a record already exists. Reads
 * that find nothing return an empty model rather than null.
 */
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Qrcode
{
    public class QRcodeOrderService
    {
        private readonly QRcodeOrderRepo _qRcodeOrderRepo;

        public QRcodeOrderService(QRcodeOrderRepo qRcodeOrderRepo)
        {
            _qRcodeOrderRepo = qRcodeOrderRepo;
        }

        // draft reads an order whatever its status; an order put in the queue waits for approval as a pending one
        private static bool Is(QRcodeOrderEntity e, QRcodeOrderStatus status)
        {
            // Asking for draft accepts any status. A record in Queue matches both Pending and
            // Queue, but a Pending record does not match Queue.
            if (status == QRcodeOrderStatus.draft)
                return true;
            if (status == QRcodeOrderStatus.Pending)
                return e.status == QRcodeOrderStatus.Pending || e.status == QRcodeOrderStatus.Queue;
            return e.status == status;
        }

        public QRcodeOrderModels Read(QRcodeOrderStatus status)
        {
            List<QRcodeOrderEntity> list_e = _qRcodeOrderRepo.Read(false);

            QRcodeOrderModels orders = new QRcodeOrderModels();
            // Records are filtered first, and only the matching ones are deserialized.
            orders.qrcode_order = list_e.Where(x => Is(x, status)).Select(Reader).ToList();
            return orders;
        }

        public QRcodeOrderModel Read(int id, QRcodeOrderStatus status)
        {
            QRcodeOrderEntity e = _qRcodeOrderRepo.Read(id);
            // A missing record, a deleted one or a status mismatch all give an empty model instead
            // of null.
            if (e == null || e.is_delete || !Is(e, status))
                return new QRcodeOrderModel();
            return Reader(e);
        }

        public QRcodeOrderModel ReadByTableId(int table_id, QRcodeOrderStatus status)
        {
            // When a table has several matching records, the one with the highest id wins.
            QRcodeOrderEntity e = _qRcodeOrderRepo.Read("table_id", table_id)
                .Where(x => Is(x, status))
                .OrderByDescending(x => x.id)
                .FirstOrDefault();
            if (e == null)
                return new QRcodeOrderModel();
            return Reader(e);
        }

        private QRcodeOrderModel Reader(QRcodeOrderEntity e)
        {
            QRcodeOrderModel m = new QRcodeOrderModel();
            m.InitInhertedProperties(e);
            m.invoice_queue = Deserialize(m.json_queue);
            m.invoice_cache = Deserialize(m.json_cache);
            // With no json_pending, a record in Queue shows its queued invoice as pending; both
            // properties then refer to the same Invoice object.
            m.invoice_pending = Deserialize(m.json_pending) ?? (m.status == QRcodeOrderStatus.Queue ? m.invoice_queue : null);
            return m;
        }

        private static Domain.Entities.Invoice Deserialize(string json)
        {
            // Null or empty text gives null, while malformed JSON makes Json.NET throw.
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Domain.Entities.Invoice>(json);
        }

        public int Create(QRcodeOrderModel m)
        {
            // The repository's long id is narrowed to int and also written back to the model.
            m.id = (int)_qRcodeOrderRepo.Create(m);
            return m.id;
        }

        // the invoice the customer is putting together on the table's QR page
        public bool Save(Domain.Entities.Invoice invoice)
        {
            // When the table has no record, one is created with Cache status, and success means
            // the new id is above 0.
            if (!ExistByTableId(invoice.table_id))
                return Create(new QRcodeOrderModel(invoice, QRcodeOrderStatus.Cache)) > 0;

            // draft reads the record whatever its status, so the cache is overwritten in every
            // state while the other stored fields stay as read.
            QRcodeOrderModel m = ReadByTableId(invoice.table_id, QRcodeOrderStatus.draft);
            m.json_cache = JsonConvert.SerializeObject(invoice);
            return Update(m) > 0;
        }

        // the table's invoice as the till keeps it, for the customer's QR page
        public void Merge(Domain.Entities.Invoice invoice)
        {
            // Unlike Save, Merge never creates a record; a table without one is skipped.
            if (!ExistByTableId(invoice.table_id))
                return;

            QRcodeOrderModel m = ReadByTableId(invoice.table_id, QRcodeOrderStatus.draft);
            m.invoice_id = invoice.id;
            m.json_cache = JsonConvert.SerializeObject(invoice);
            Update(m);
        }

        public long Update(QRcodeOrderModel m)
        {
            // Only this overload stamps datetime_update, using local time; the status and column
            // updates below pass straight to the repository.
            m.datetime_update = DateTime.Now;
            return _qRcodeOrderRepo.Update(m);
        }

        public int Update(int id, QRcodeOrderStatus status)
        {
            return _qRcodeOrderRepo.Update(id, status);
        }

        public long Update(string col, int id, int value)
        {
            return _qRcodeOrderRepo.Update(col, id, value);
        }

        public bool Exist(int id, bool all = false)
        {
            return _qRcodeOrderRepo.Exist(id, all);
        }

        public bool ExistByTableId(int table_id)
        {
            return _qRcodeOrderRepo.Exist("table_id", table_id, false);
        }

        public void Delete(int table_id)
        {
            // Removes the table's records by the table_id column and reports nothing back.
            _qRcodeOrderRepo.Delete("table_id", table_id);
        }

        public bool Delete(QRcodeOrderModel m)
        {
            return _qRcodeOrderRepo.Delete(m.id);
        }
    }
}
