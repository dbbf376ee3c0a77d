/*
 * Maps the queue table, whose key column is queue_id. A row is a waiting party with pax count,
 * baby chairs, an instruction, a QueueStatus and a reminder count.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Models;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("queue")]
    public class QueueEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("queue_id")]
        public int id { get; set; }
        /// <summary>
        /// Refers to a PaxCapacityEntity row.
        /// </summary>
        public int pax_capacity_id { get; set; }
        public int customer_id { get; set; }
        public int pax { get; set; }
        public string instruction { get; set; }
        public int baby_chair { get; set; }
        /// <summary>
        /// Written only on insert; later updates keep the stored number even if this property
        /// changes.
        /// </summary>
        [IgnoreOnUpdate]
        public int queue_no { get; set; }
        public QueueStatus status { get; set; }
        public long timestamp_update { get; set; }
        public DateTime datetime_create { get; set; }
        public int sms_reminder { get; set; }
    }
}
