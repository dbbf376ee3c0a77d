/*
 * Maps qrcode_order, tying a queue, table and invoice to a QRcodeOrderStatus. It keeps three JSON
 * text snapshots (cache, pending and queue) with create and update times.
 */
using System;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Models;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("qrcode_order")]
    public class QRcodeOrderEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int queue_id { get; set; }
        public int table_id { get; set; }
        public int invoice_id { get; set; }
        public string json_cache { get; set; }
        public string json_pending { get; set; }
        public string json_queue { get; set; }
        public QRcodeOrderStatus status { get; set; }
        public DateTime datetime_create { get; set; }
        public DateTime datetime_update { get; set; }
        /// <summary>
        /// A 32-bit int, unlike the long timestamp_update columns elsewhere, so values above
        /// 2147483647 do not fit.
        /// </summary>
        public int timestamp { get; set; }
    }
}
