/*
 * Passes a posted till model to the till service and returns its integer result, through the
 * AuthBaseController base.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Till;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class TillController : AuthBaseController
    {
        private readonly TillService _ser = new TillService();

        public int Post(TillModel model)
        {
            return _ser.Process(model);
        }
    }
}
