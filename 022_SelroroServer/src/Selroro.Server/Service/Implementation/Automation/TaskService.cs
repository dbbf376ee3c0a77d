/*
 * Stores, loads and deletes tasks together with their itemized entries, keeping TaskRepo rows and
 * TaskItemizedService entries in step. Reading attaches each task's entries. Saving writes the
 * task first so its id can be copied into every entry before the entries are saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Automation
{
    public class TaskService
    {
        private readonly TaskRepo _taskRepo;
        private readonly TaskItemizedService _taskItemizedService;
        public TaskService(TaskRepo taskRepo, TaskItemizedService taskItemizedService)
        {
            _taskRepo = taskRepo;
            _taskItemizedService = taskItemizedService; ;
        }

        public TaskModel Read(int id)
        {
            var m = new TaskModel();
            if (!_taskRepo.Exist(id))
            {
                // A missing task comes back as a blank model, and the list Read() below keeps only
                // models whose id is not 0.
                return m;
            }
            var entity = _taskRepo.Read(id);
            m.InitInhertedProperties(entity);
            m.task_itemized = _taskItemizedService.Read(m).ToArray();
            return m;
        }
        public TaskModels Read() {
            var vm = new TaskModels();
            var list = new List<TaskModel>();
            var result = _taskRepo.Read();
            foreach (var item in result) {
                // Each row is loaded again through Read(id) so it carries its entries. The task
                // string is parsed into task_json only when it is non-empty.
                var x = Read(item.id);
                if (!string.IsNullOrEmpty(x.task)) {
                    x.task_json = JObject.Parse(x.task);
                }
                if (x.id != 0) {
                    list.Add(x);
                }
            }
            vm.task = list.ToArray();
            return vm;
        }

        public int Save(TaskModel m)
        {
            // A task without entries is refused: nothing is written and 0 is returned.
            if (m.task_itemized == null || m.task_itemized.Length < 1)
            {
                return 0;
            }
            _taskRepo.Save(m);
            // This runs after _taskRepo.Save so every entry gets the task id as it stands after
            // saving.
            Repair(m);
            if (!_taskRepo.Exist(m.id))
            {
                m.task_itemized[0].genesis = true;
            }
            foreach (var item in m.task_itemized)
            {
                // New entries (id 0) get identical creation and update times, while existing ones
                // keep their creation time.
                if (item.id == 0)
                {
                    item.datetime_create = item.datetime_update = DateTime.Now;
                }
                else {
                    item.datetime_update = DateTime.Now;
                }
                
                _taskItemizedService.Save(item);
            }
            return m.id;
        }

        private void Repair(TaskModel m)
        {
            foreach (var x in m.task_itemized)
            {
                x.task_id = m.id;
            }
        }
        
        public int Delete(int id)
        {
            if (!_taskRepo.Exist(id))
            {
                return 0;
            }

            // Entries are read before the task row is deleted, because afterwards Read(id) would
            // return a blank model without them.
            var m = Read(id);
            _taskRepo.Delete(id);
            foreach (var x in m.task_itemized)
            {
                _taskItemizedService.Delete(x.id);
            }

            return id;
        }

        public bool Exist(int id)
        {
            return _taskRepo.Exist(id);
        }
    }

}
