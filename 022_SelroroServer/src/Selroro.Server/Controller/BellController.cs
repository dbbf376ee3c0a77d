/*
 * Accepts a posted bell request, hands it to BellService.Ring and answers 1 once Ring returns. Any
 * exception from Ring propagates to the caller instead.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Entities;
using System.Web.Http;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Enum.Entity.Purchase;
using Selroro.Server.Service.Enum.Entity.Receivable;
using Selroro.Server.Service.Enum.Model;
using Selroro.Server.Service.Implementation.Bell;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Util.Extension;
using S  = Selroro.Server.Service.Model.Receivable.Statement;

namespace Selroro.Server.Controller
{
    public class BellController : BaseController
    {
        /// <summary>
        /// Web API creates a controller per request, so each request gets a fresh BellService.
        /// </summary>
        private readonly BellService _bellService = new BellService();

        public BellController()
        {

        }

        public int Post(BellRequestModel m)
        { 
            _bellService.Ring(m);
            return 1;
        }
    }
}
