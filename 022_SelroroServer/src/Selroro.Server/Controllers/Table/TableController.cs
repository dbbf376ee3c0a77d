/*
 * Manages tables under api/Table: PUT creates, POST updates, DELETE removes by id and GET lists,
 * all through one table service. POST Function passes a reservation model to a separate
 * reservation process service. Each write action returns a long from the service, or 0 when the
 * input is turned away before it reaches the service.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Models;
using System.Web.Http;
using Selroro.Server.Service.Implementation.Layout;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Table")]
    public class TableController : AuthBaseController
    {
        private readonly TableService _ser = new TableService();
        private readonly TableReservationProcessService _proc = new TableReservationProcessService();

        [HttpPut]
        [Route("")]
        public long Create(TableModel table)
        {
            return _ser.Create(table);
        }

        [HttpPost]
        [Route("")]
        public long Update(TableModel table)
        {
            // A null model or an id of 0 returns 0, so the update service only receives models
            // that carry a non-zero id.
            if (table == null || table.id == 0)
            {
                return 0;
            }
            return _ser.Update(table);
        }

        [HttpDelete]
        [Route("{id}")]
        public long Remove(string id)
        {
            var i = 0;
            // An id that is not a number, such as "abc", returns 0 with no delete call, while "12"
            // deletes table 12.
            if (!int.TryParse(id, out i))
            {
                return 0;
            }
            return _ser.Delete(i);
        }

        [HttpGet]
        [Route("")]
        public object Read()
        {
            var r = _ser.Read();
            return r;
        }

        [HttpPost]
        [Route("Function")]
        public object Function(TableReservationModel reserve)
        {
            return _proc.Process(reserve);
        }
    }
}
