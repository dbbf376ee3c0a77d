/*
 * Sends report actions under api/Report to one report service. POST prints the posted request. The
 * GET routes return the stored report, the report date-time settings and the template.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Service.Implementation.Report;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Report")]
    public class ReportController : AuthBaseController
    {
        private readonly ReportService _ser = new ReportService();

        [HttpPost]
        [Route("")]
        public object Report(ReportRequest req)
        {
            return _ser.Print(req);
        }

        [HttpGet]
        [Route("")]
        public object GetReport()
        {
            return _ser.ReadReport();
        }

        [HttpGet]
        [Route("DateTime")]
        public ReportRequest DateTime()
        {
            return _ser.ReadDateTime();
        }

        [HttpGet]
        [Route("Template")]
        public object Template()
        {
            return _ser.ReadTemplate();
        }
    }
}
