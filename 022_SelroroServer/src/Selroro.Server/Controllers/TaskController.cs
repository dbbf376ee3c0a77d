/*
 * Provides endpoints for automation tasks: listing them, reading one, saving and deleting. Reading
 * a single task first runs it through the task process service and only then reads the task, so
 * the response reflects any changes made by processing. POST and PUT both call the same Save.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Automation;
using Sentry;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class TaskController : AuthBaseController
    {
        private readonly TaskService _taskService;
        private readonly TaskProcessService _taskProcessService;
        public TaskController(TaskService taskService, TaskProcessService taskProcessService) {
            _taskService = taskService;
            _taskProcessService = taskProcessService;
        }

        [Route("api/task/{id}")]
        [HttpGet]
        public object Get(string id)
        {
            var taskId = 0;
            // A non-numeric id such as "abc" skips both processing and reading, and the action
            // returns 0.
            if (int.TryParse(id, out taskId)) {
                _taskProcessService.Process(taskId);
                return _taskService.Read(taskId);
            }
            return 0;
        }

        [Route("api/task")]
        [HttpGet]
        public object Get()
        {
            return _taskService.Read();
        }

        [Route("api/task")]
        [HttpPost]
        public object Post(TaskModel m)
        {
            return _taskService.Save(m);
        }

        [Route("api/task")]
        [HttpPut]
        public object Put(TaskModel m)
        {
            // PUT and POST share Save, so whether a task is created or updated depends on Save and
            // not on the HTTP verb.
            return _taskService.Save(m);
        }

        [Route("api/task")]
        [HttpDelete]
        public object Delete(string id)
        {
            var taskId = 0;
            if (int.TryParse(id, out taskId)) {
                return _taskService.Delete(taskId);
            }
            return 0;
        }


    }
}
