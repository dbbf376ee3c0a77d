/*
 * Handles tasks through convention routing on BaseController. GET without an id lists tasks, GET
 * with an id runs the task and then returns it, POST and PUT both save, and DELETE removes by id.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Automation;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class TaskController : BaseController
    {
        private readonly TaskService _ser = new TaskService();
        private readonly TaskProcessService _proc = new TaskProcessService();

        public object Get(string id)
        {
            var i = 0;
            if (int.TryParse(id, out i))
            {
                // The task is processed first and read afterwards, so the model returned is read
                // after the run.
                _proc.Process(i);
                return _ser.Read(i);
            }
            // An id that is not a number returns 0, and nothing is processed or read.
            return 0;
        }

        public object Get()
        {
            return _ser.Read();
        }

        public object Post(TaskModel m)
        {
            return _ser.Save(m);
        }

        public object Put(TaskModel m)
        {
            return _ser.Save(m);
        }

        public object Delete(string id)
        {
            var i = 0;
            if (int.TryParse(id, out i))
            {
                return _ser.Delete(i);
            }
            // An id that is not a number, such as "x", returns 0 without calling the delete.
            return 0;
        }
    }
}
