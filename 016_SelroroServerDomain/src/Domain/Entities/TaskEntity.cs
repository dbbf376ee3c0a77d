/*
 * Maps the task table: a TaskType and ScheduleType with the task text and a datetime.
 * TaskItemizedEntity rows attach to it through task_id.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("task")]
    public class TaskEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public TaskType type { get; set; }
        public ScheduleType schedule_type { get; set; }
        public string task { get; set; }
        public DateTime datetime { get; set; }
    }
}
