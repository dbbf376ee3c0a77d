/*
 * Maps task_itemized: a JSON entry belonging to a task by task_id, with genesis and is_complete
 * flags and both creation and update times.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("task_itemized")]
    public class TaskItemizedEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int task_id { get; set; }
        public bool genesis { get; set; }
        public string json { get; set; }
        public DateTime datetime_update { get; set; }
        public DateTime datetime_create { get; set; }
        public bool is_complete { get; set; }
    }
}
