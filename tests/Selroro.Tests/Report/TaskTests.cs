/*
 * Builds TaskService and TaskItemizedService on real repositories. It checks that a weekly
 * summary-report task gains runs when TaskProcessService processes it and none when processed
 * again. It also checks that a task without runs is refused and that deleting a task removes its
 * runs.
 */
using Newtonsoft.Json;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Report;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Automation;
using Xunit;

namespace Selroro.Tests.Report
{
    /// <summary>Automated report tasks (TaskController: TaskService, TaskProcessService) on MariaDB.</summary>
    [Collection("Database")]
    public class TaskTests
    {
        /// <summary>
        /// The same _itemized instance goes to TaskService here and to TaskProcessService in the
        /// test, so both work on the same runs.
        /// </summary>
        private readonly TaskItemizedService _itemized = new TaskItemizedService(new TaskItemizedRepo());
        private readonly TaskService _tasks;

        public TaskTests()
        {
            _tasks = new TaskService(new TaskRepo(), _itemized);
        }

        /// <summary>
        /// Saves a weekly report task whose range is the single day daysAgo days back, and returns
        /// the id that Save gives.
        /// </summary>
        private int SaveWeeklyReport(int daysAgo)
        {
            var day = DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd");
            var req = new ReportRequest { type = ReportType.SUMMARY, action = ReportAction.EMAIL, schedule_type = ScheduleType.Weekly,
                datetime_start = day + " 00:00:01", datetime_end = day + " 23:59:59" };
            return _tasks.Save(new TaskModel(req, true, TaskType.Report));
        }

        [Fact]
        public void A_weekly_report_task_gets_one_run_for_each_week_since_its_first_and_no_more_when_processed_again()
        {
            // Starting 8 days back, one week on ends 1 day back. Processing adds that one run next
            // to the genesis run, and the second Process adds nothing, so there are 2 runs.
            int id = SaveWeeklyReport(8);
            var process = new TaskProcessService(_itemized, _tasks);

            process.Process(id);
            process.Process(id);

            var runs = _tasks.Read(id).task_itemized.OrderBy(x => x.id).ToList();
            Assert.Equal(2, runs.Count);
            Assert.True(runs[0].genesis);
            var next = JsonConvert.DeserializeObject<ReportRequest>(runs[1].json);
            Assert.Equal(DateTime.Today.AddDays(-1), Convert.ToDateTime(next.datetime_end).Date);
            Assert.Equal(id, runs[1].task_id);
        }

        [Fact]
        public void A_task_without_runs_is_not_saved_and_a_deleted_task_is_gone_with_its_runs()
        {
            // Save returns 0 for a task with an empty run list.
            Assert.Equal(0, _tasks.Save(new TaskModel { type = TaskType.Report, task_itemized = new TaskItemizedModel[0] }));

            // Starting one day back, the task is saved with exactly one run, so Single succeeds.
            int id = SaveWeeklyReport(1);
            var run = _tasks.Read(id).task_itemized.Single();

            Assert.Equal(id, _tasks.Delete(id));
            // Reading a deleted id gives a model with id 0 instead of null, and a second Delete
            // returns 0.
            Assert.Equal(0, _tasks.Read(id).id);
            Assert.DoesNotContain(_tasks.Read().task, x => x.id == id);
            Assert.Empty(_itemized.Read(new TaskModel { id = id }));
            Assert.Equal(0, _tasks.Delete(id));
        }
    }
}
