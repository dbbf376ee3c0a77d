/*
 * Serves the queue under api/Queue through AuthBaseController. POST passes a queue model to the
 * processing service and returns the model it gives back. GET returns the whole queue from a
 * separate read service.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Queue;
using Selroro.Server.Domain.Models;


namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Queue")]
    public class QueueController : AuthBaseController
    {
        /// <summary>
        /// Reading and processing use two separate services, and each is created once per
        /// controller instance.
        /// </summary>
        private readonly QueueService _ser = new QueueService();
        private readonly QueueProcessService _proc = new QueueProcessService();

        [HttpPost]
        [Route("")]
        public QueueModel Process(QueueModel q)
        {
            return _proc.Process(q);
        }

        [HttpGet]
        [Route("")]
        public QueueModels Read(QueueModel q)
        {
            return _ser.Read();
        }
    }
}
