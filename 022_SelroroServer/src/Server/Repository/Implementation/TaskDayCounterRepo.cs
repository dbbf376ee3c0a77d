/*
 * Repository of TaskDayCounter rows, built on RepoBase with its constructor flag set to true.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Persistence.Entity;

namespace Selroro.Server.Persistence.Implementation
{
    public class TaskDayCounterRepo : RepoBase<TaskDayCounter>
    {
        public TaskDayCounterRepo() : base(true) { }
    }
}
