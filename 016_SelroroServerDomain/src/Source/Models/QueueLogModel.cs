/*
 * Log entry that snapshots a whole queue model as JSON at construction, including its pax_capacity
 * and other extra fields, stamped with the current time.
 */
using System;
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class QueueLogModel : QueueLogEntity
    {
        public QueueLogModel() {}
        public QueueLogModel(QueueModel queue)
        {
            this.queue_id = queue.id;
            this.json = JsonConvert.SerializeObject(queue);
            this.datetime_create = DateTime.Now;
            this.is_delete = false;
        }
    }
}
