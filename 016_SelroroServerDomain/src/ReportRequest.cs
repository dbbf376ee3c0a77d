/*
 * Report request extending RequestBase with report type, action, schedule, automation flag and
 * attached template, email and operation data. TaskModel serializes it into a task, and
 * TaskItemizedModel deserializes it back to shift its datetime range.
 */
using System;
using Selroro.Interfaces;
using Selroro.Server.Domain.Enum.Report;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Domain.Enum.Action;

namespace Selroro.Server.Domain.Enum.Request
{
    public class ReportRequest : RequestBase
    {
        public ReportType type { get; set; }
        public ReportAction action { get; set; }
        public ScheduleType schedule_type { get; set; }
        /// <summary>
        /// TaskModel's constructor forces this to false on the request it stores.
        /// </summary>
        public bool automate { get; set; }

        public DocumentModel template { get; set; }
        public EmailModel email { get; set; }
        public OperationHistoryModel operation { get; set; }
        public DateTime datetime_create { get; set; }
        public string file { get; set; }
    }
}
