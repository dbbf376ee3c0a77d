/*
 * Task model wrapping a serialized ReportRequest with its type and schedule, plus a TaskModels
 * array wrapper.
 */
using System;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Report;
using Newtonsoft.Json;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
    public partial class TaskModel : TaskEntity
    {
        public TaskItemizedModel[] task_itemized { get; set; }
        public object task_json { get; set; }
    }
    public partial class TaskModel
    {
        public TaskModel() { }
        /// <summary>
        /// Sets automate to false on the caller's request before serializing, so the stored task
        /// and the passed object both carry false; then seeds task_itemized with one genesis
        /// TaskItemizedModel built from that JSON and the result flag.
        /// </summary>
        public TaskModel(ReportRequest request, bool result, TaskType type)
        {
            this.id = 0;
            this.datetime = DateTime.Now;
            this.type = type;
            this.schedule_type = request.schedule_type;
            this.is_delete = false;

            request.automate = false;
            this.task = JsonConvert.SerializeObject(request, Formatting.None);

            TaskItemizedModel task_itemized = new TaskItemizedModel(this.task, result);
            this.task_itemized = new System.Collections.Generic.List<TaskItemizedModel>()
            {
                task_itemized
            }.ToArray();
        }
    }
    public class TaskModels
    {
        public TaskModel[] task { get; set; }
    }
}
