/*
 * Serves chart data by returning whatever ChartService.Read produces.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Chart;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class ChartController : AuthBaseController
    {
        private readonly ChartService _chartService = new ChartService();
        public ChartModels Get()
        {
            return _chartService.Read();
        }
    }
}
