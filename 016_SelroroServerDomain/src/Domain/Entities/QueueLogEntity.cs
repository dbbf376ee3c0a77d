/*
 * Maps queue_log, whose key column is queue_log_id. A row attaches a JSON text record and its
 * creation time to a queue through queue_id, and many rows can share one queue.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("queue_log")]
    public class QueueLogEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("queue_log_id")]
        public int id { get; set; }
        public int queue_id { get; set; }
        public string json{ get; set; }
        public DateTime datetime_create { get; set; }
    }
}
