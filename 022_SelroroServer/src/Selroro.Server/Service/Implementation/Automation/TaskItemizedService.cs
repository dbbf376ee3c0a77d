/*
 * Reads, saves and deletes the itemized rows of an automation task through TaskItemizedRepo.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using System.Collections.Generic;

namespace Selroro.Server.Service.Implementation.Automation
{
    public class TaskItemizedService
    {
        private readonly TaskItemizedRepo _taskItemizedRepo;

        public TaskItemizedService(TaskItemizedRepo taskItemizedRepo)
        {
            _taskItemizedRepo = taskItemizedRepo;
        }

        /// <summary>
        /// Takes the task's rows that are not deleted, each copied into a new model by
        /// InitInhertedProperties.
        /// </summary>
        public List<TaskItemizedModel> Read(TaskModel task)
        {
            var list = new List<TaskItemizedModel>();
            foreach (var e in _taskItemizedRepo.Select(x => !x.is_delete && x.task_id == task.id))
            {
                var m = new TaskItemizedModel();
                m.InitInhertedProperties(e);
                list.Add(m);
            }

            return list;
        }

        public int Save(TaskItemizedModel m)
        {
            // Saving clears is_delete, so a deleted row that is saved again comes back as live.
            m.is_delete = false;
            _taskItemizedRepo.Save(m);
            // Returns the model's id as it stands after the repo save.
            return m.id;
        }

        public bool Delete(int id)
        {
            return _taskItemizedRepo.Delete(id);
        }
    }
}
