/*
 * Routes report operations to the report service. A POST with a report request prints it, and the
 * GET endpoints read the current report, its date and time values, and the report template. Each
 * action returns the service result unchanged and catches no exceptions.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Report;
using Sentry;
using System;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ReportController : AuthBaseController
    {
        private readonly ReportService _reportService;
        public ReportController(ReportService reportService)
        {
            _reportService = reportService;
        }

        [Route("api/Report")]
        [HttpPost]
        public object Report(ReportRequest req)
        {
            return _reportService.Print(req);
        }

        [Route("api/Report")]
        [HttpGet]
        public object GetReport() {
           return _reportService.ReadReport();
        }

        [Route("api/Report/DateTime")]
        [HttpGet]
        public ReportRequest DateTime() {
            // Returns a ReportRequest, the same type that the POST Report action accepts.
            return _reportService.ReadDateTime();
        }

        [Route("api/Report/Template")]
        [HttpGet]
        public object Template() {
            return _reportService.ReadTemplate();
        }
    }
}
