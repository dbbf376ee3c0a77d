/*
 * Queue model adding pax capacity, action, the count waiting ahead and device id to the queue
 * entity; QueueLogModel serializes all of these into its log JSON.
 */
using System.Collections.Generic;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class QueueModel : QueueEntity
    {
        public PaxCapacityModel pax_capacity { get; set; }
        public QueueAction action { get; set; }
        public int waiting_ahead { get; set; }
        public int device_id { get; set; }
    }
    public class QueueModels
    {
        public List<QueueModel> queue_list { get; set; }
    }
}
