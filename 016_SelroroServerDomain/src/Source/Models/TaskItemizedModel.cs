/*
 * Itemized task entries: a genesis entry built from a task's raw JSON, and later entries that
 * re-time a report request to a given day.
 */
using System;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Report;
using Newtonsoft.Json;
using Selroro.Server.Domain.Enum.Request;

namespace Selroro.Server.Domain.Models
{
    public partial class TaskItemizedModel : TaskItemizedEntity
    {
    }
    public partial class TaskItemizedModel
    {
        public TaskItemizedModel() { }
        /// <summary>
        /// Genesis entry: ids are zero, json is the task text as given and is_complete records the
        /// result.
        /// </summary>
        public TaskItemizedModel(string task, bool result)
        {
            id = 0;
            task_id = 0;
            genesis = true;
            json = task;
            this.datetime_update = this.datetime_create = DateTime.Now;
            this.is_complete = result;
            this.is_delete = false;
        }
        /// <summary>
        /// Only report tasks get a rebuilt json; the range keeps its span and times of day but ends
        /// on datetime's date. E.g. start day 1 08:00, end day 8 18:00: span 7 days 10 hours, so
        /// end becomes datetime's date at 18:00 and start is datetime moved back 7 days 10 hours,
        /// whose date shifts with datetime's time of day, at 08:00.
        /// </summary>
        public TaskItemizedModel(TaskModel task, DateTime datetime)
        {
            id = 0;
            task_id = task.id;
            genesis = false;
            if (task.type == Domain.Types.TaskType.report)
            {
                var requested = JsonConvert.DeserializeObject<ReportRequest>(task.task);
                var dtStart = Convert.ToDateTime(requested.datetime_start);
                var dtEnd = Convert.ToDateTime(requested.datetime_end);
                var diff = dtEnd - dtStart;
                var days = diff.TotalDays * -1;

                string dt_start;
                string dt_end;
                {
                    var start = datetime.ToString("yyyy-MM-dd") + Convert.ToDateTime(requested.datetime_end).ToString(" HH:mm:ss");
                    var end = datetime.AddDays(days).ToString("yyyy-MM-dd") + Convert.ToDateTime(requested.datetime_start).ToString(" HH:mm:ss");
                    dt_start = start;
                    dt_end = end;
                }
                requested.datetime_end = dt_start;
                requested.datetime_start = dt_end;
                json = JsonConvert.SerializeObject(requested);
            }
            this.datetime_create = this.datetime_update = DateTime.Now;
            this.is_complete = false;
            this.is_delete = false;
        }

    }
}
