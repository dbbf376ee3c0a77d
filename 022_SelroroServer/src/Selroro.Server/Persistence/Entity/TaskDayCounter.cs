using System;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Persistence.Entity
{
    /// <summary>
    /// One row per day since the licence was activated; audit is set once that day's birthday wishes went out (Daemon).
    /// </summary>
    [Alias("task_day_counter")]
    public class TaskDayCounter : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public DateTime date { get; set; }
        public bool audit { get; set; }
        public DateTime datetime_update { get; set; }
        public long timestamp_update { get; set; }
    }
}
