/*
 * QR code order model holding queued, cached and pending invoice copies plus an action, with a
 * constructor that stores an invoice as JSON in the slot matching its status.
 */
using System;
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;

namespace Selroro.Server.Domain.Models
{
    public partial class QRcodeOrderModel : QRcodeOrderEntity
    {
        public Invoice invoice_queue { get; set; }
        public Invoice invoice_cache { get; set; }
        public Invoice invoice_pending { get; set; }
        public QRcodeOrderAction action { get; set; }
    }
    public partial class QRcodeOrderModel
    {
        public QRcodeOrderModel() { }
        /// <summary>
        /// Sets timestamp to 1 and writes it into the caller's invoice before serializing, so both
        /// the stored JSON and the passed invoice carry it. Queue fills json_queue, Cache fills
        /// json_cache, Pending fills json_pending and copies the same text into json_cache; any
        /// other status stores no JSON.
        /// </summary>
        public QRcodeOrderModel(Invoice invoice, QRcodeOrderStatus status)
        {
            this.id = 0;
            this.table_id = invoice.table_id;
            this.timestamp = 1;
            invoice.timestamp = timestamp;
            this.invoice_id = invoice.id;
            if(status == QRcodeOrderStatus.Queue)
                this.json_queue = JsonConvert.SerializeObject(invoice);
            else if(status == QRcodeOrderStatus.Cache)
                this.json_cache = JsonConvert.SerializeObject(invoice);
            else if(status == QRcodeOrderStatus.Pending)
            {
                this.json_pending = JsonConvert.SerializeObject(invoice);
                this.json_cache = this.json_pending;
            }
            this.status = status;
            this.datetime_create = this.datetime_update = DateTime.Now;
            this.is_delete = false;
        }
    }
    public class QRcodeOrderModels
    {
        public System.Collections.Generic.List<QRcodeOrderModel> qrcode_order { get; set; }
    }
}
