/*
 * Fills in and runs scheduled report tasks. Process loads a task. For Hourly, Weekly or Monthly
 * schedules, Repair first creates any missing itemized entries from the genesis entry's end date
 * up to today. The task is then reloaded so those entries are present, and each incomplete entry
 * goes to Worker with a growing pause between entries.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Service.Implementation.Automation
{
    public class TaskProcessService
    {
        private readonly TaskItemizedService _taskItemizedService;
        private readonly TaskService _taskService;
        public TaskProcessService(TaskItemizedService taskItemizedService, TaskService taskService) {
            _taskItemizedService = taskItemizedService;
            _taskService = taskService;
        }

        /// <summary>
        /// Entries with null or empty json are left untouched, and no type other than Report is
        /// saved here.
        /// </summary>
        public void Worker(TaskItemizedModel m, TaskType type) {
            if (string.IsNullOrEmpty(m.json)) {
                return;
            }
            if (type == TaskType.Report) {
                ReportRequest req = JsonConvert.DeserializeObject<ReportRequest>(m.json);
                m.datetime_update = DateTime.Now;
                _taskItemizedService.Save(m);
            }
        }

        private void Work(TaskModel m) {
            var items = m.task_itemized.Where(x=> !x.is_complete).ToList();
            int sleeptime = 1;
            foreach (var i in items) {
                Worker(i, m.type);
                // The pause grows with each entry: 2 s after the first, 4 s after the second, 6 s
                // after the third. Three entries therefore block this thread for 12 s in total.
                System.Threading.Thread.Sleep(2000 * sleeptime);
                sleeptime++;
            }
        }

        public void Process(int id) {
            if (!_taskService.Exist(id)) {
                return;
            }
            TaskModel m = _taskService.Read(id);
            switch (m.schedule_type)
            { 
                default:
                    break;
                case ScheduleType.Hourly:
                    Repair(m);
                    // The task is reloaded because Repair saves new entries through the service
                    // without adding them to m.task_itemized, so Work on the old model would miss
                    // them.
                    m = _taskService.Read(id);
                    Work(m);
                break;
                case ScheduleType.Monthly:
                    Repair(m);
                    m = _taskService.Read(id);
                    Work(m);
                break;
                case ScheduleType.Weekly:
                    Repair(m);
                    m = _taskService.Read(id);
                    Work(m);
                break;
            }

        }

        private void Repair(TaskModel m) {
            // Requires an entry flagged genesis, since its datetime_end is the anchor every
            // generated date is counted from. With no such entry, FirstOrDefault yields null and
            // reading .json throws.
            var datetime_genesis = Convert.ToDateTime(JsonConvert.DeserializeObject<ReportRequest>(m.task_itemized.FirstOrDefault(x => x.genesis).json).datetime_end);
            var request = JsonConvert.DeserializeObject<ReportRequest>(m.task_itemized.FirstOrDefault(x=>x.genesis ).json);
            var datetime_end = DateTime.Now;
            TaskItemizedModel model;
            if (m.schedule_type == ScheduleType.Hourly)
            {
                // This steps by whole days. With the genesis end on the 10th and today the 13th,
                // it checks the 11th, 12th and 13th, comparing dates only.
                for (var i = 1; datetime_genesis.AddDays(i).Date <= datetime_end.Date; i++)
                {
                    // Dates already covered by an existing entry's datetime_end are skipped, so
                    // rerunning Repair creates nothing twice.
                    if (!m.task_itemized.Any(x => Convert.ToDateTime(JsonConvert.DeserializeObject<ReportRequest>(x.json).datetime_end).Date == datetime_genesis.AddDays(i).Date))
                    {
                        var genesis_model = m.task_itemized.FirstOrDefault(x => x.datetime_create.Date == datetime_genesis.AddDays(i).Date);
                        model = new TaskItemizedModel(m, datetime_genesis.AddDays(i));
                        _taskItemizedService.Save(model);
                    }
                }
            }
            else if (m.schedule_type == ScheduleType.Weekly)
            {
                // Same check in seven-day steps counted from genesis: an anchor on the 1st yields
                // the 8th, the 15th, the 22nd and so on up to today.
                for (var i = 1; datetime_genesis.AddDays(i * 7).Date <= datetime_end.Date; i++)
                {
                    if (!m.task_itemized.Any(x => Convert.ToDateTime(JsonConvert.DeserializeObject<ReportRequest>(x.json).datetime_end).Date == datetime_genesis.AddDays(i * 7).Date))
                    {
                        model = new TaskItemizedModel(m, datetime_genesis.AddDays(i * 7));
                        _taskItemizedService.Save(model);
                    }
                }
            }
            else if (m.schedule_type == ScheduleType.Monthly)
            {
                // Months are added to the genesis date each time, not to the previous result. An
                // anchor on the 31st is clamped to the 30th in shorter months, yet returns to the
                // 31st in longer ones.
                for (var i = 1; datetime_genesis.AddMonths(i).Date <= datetime_end.Date; i++)
                {
                    if (!m.task_itemized.Any(x => Convert.ToDateTime(JsonConvert.DeserializeObject<ReportRequest>(x.json).datetime_end).Date == datetime_genesis.AddMonths(i).Date))
                    {
                        model = new TaskItemizedModel(m, datetime_genesis.AddMonths(i));
                        _taskItemizedService.Save(model);
                    }
                }
            }
        }

    }
}
