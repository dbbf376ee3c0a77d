/*
 * Serves report requests in two ways. Slip reports are filled from SaleService data and printed on
 * each named receipt printer of the requesting device. PDF and Excel reports are rendered from an
 * HTML template into a temporary file that can then be emailed as an attachment. Print routes on
 * action and then on report type, and the generated file path passes from Generate to Email
 * through req.file. The saved report time range lives in AppDb.config, and the read methods list
 * template and report files on disk as DocumentModel entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Printing;
using System.IO;
using Selroro.Server.Service.Implementation.Automation;
using Selroro.Server.Service.Implementation.Email;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Sale;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Service.Implementation.User;
using Console = System.Console;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Report;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Report
{
    /// <summary>
    /// The itemized, summary and till slips are injected once and reused, so each print overwrites
    /// their data; only the invoice slip is created per call.
    /// </summary>
    public class ReportService
    {
        private readonly PrinterService _printerService;
        private readonly ConfigService _configService;
        private readonly TaskService _taskService;

        private readonly HtmlRenderEngine _htmlRenderEngine;
        private readonly HtmlToExcelConverter _htmlToExcelConverter;
        private readonly ItemizedReportSlip _itemizedReportSlip;
        private readonly PDFConverter _pdfConverter;
        private readonly SaleService _saleService;
        private readonly SummaryReportSlip _summaryReportSlip;
        private readonly TillReportSlip _tillReportSlip;


        private readonly OperationManager _operationManager;
        private readonly OperationHistoryRepo _operationHistoryRepo;


        public ReportService(PrinterService printerService, ConfigService configService, TaskService taskService, HtmlRenderEngine htmlRenderEngine, HtmlToExcelConverter htmlToExcelConverter, ItemizedReportSlip itemizedReportSlip, PDFConverter pdfConverter, SaleService saleService, SummaryReportSlip summaryReportSlip, TillReportSlip tillReportSlip, OperationManager operationManager, OperationHistoryRepo operationHistoryRepo)
        {
            this._printerService = printerService;
            this._configService = configService;
            this._taskService = taskService;

            this._htmlRenderEngine = htmlRenderEngine;
            this._htmlToExcelConverter = htmlToExcelConverter;
            this._itemizedReportSlip = itemizedReportSlip;
            this._pdfConverter = pdfConverter;
            this._saleService = saleService;
            this._summaryReportSlip = summaryReportSlip;
            this._tillReportSlip = tillReportSlip;


            this._operationManager = operationManager;
            this._operationHistoryRepo = operationHistoryRepo;
        }

        /// <summary>
        /// Returns 0 for an unknown action or type. For PRINT, the requested range is saved to
        /// config before the report type is checked, so it is stored even when the type is unknown.
        /// </summary>
        public int Print(ReportRequest req)
        {
            switch (req.action)
            {
                case ReportAction.PRINT:
                    SaveDateTime(req);

                    switch (req.type)
                    {
                        case ReportType.INVOICE: 
                            return InvoiceReport(req);
                        case ReportType.ITEMIZED: 
                            return ItemizedReport(req);
                        case ReportType.SUMMARY: 
                            return SummaryReport(req);
                        case ReportType.ONDUTY:
                            return TillReport(req);
                        default: return 0;
                    }

                case ReportAction.GENERATE:
                    return Generate(req);
                
                case ReportAction.EMAIL:
                    // generate and email report

                    Generate(req);
                    
                    // Generate's result is not checked here; Email only looks for a file at
                    // req.file, so a failed generation shows up as 0 only when no file is at that
                    // path.
                    int status = Email(req);

                    if (req.automate)
                    {
                        // With automate set, the outcome is saved as a report task whose success
                        // flag is status == 1, and the save result, not the email status, is
                        // returned.
                        TaskModel task = new TaskModel(req, status == 1, TaskType.Report);
                        int saved = _taskService.Save(task);
                        return saved;
                    }

                    return status;

                default: return 0;
            }
        }

        /// <summary>
        /// Stamps the request with its creation time and stores it as JSON in a new GUID-named file
        /// under the JSReport folder of the job location. It returns 1 whenever the write does not
        /// throw, and nothing here sends mail.
        /// </summary>
        public int RegisterEmailReport(ReportRequest req)
        {
            req.datetime_create = DateTime.Now;

            var GUID = Guid.NewGuid().ToString();

            var to = Convert.ToDateTime(req.datetime_end);
            to = to.AddHours(1);
            var format = to.ToString("HH:mm:ss");

            var content = Newtonsoft.Json.JsonConvert.SerializeObject(req);

            File.WriteAllText(Location.Job() + "JSReport/" + GUID + ".json", content);


            return 1;
        }

        /// <summary>
        /// Only templates with a filename and a PDF or EXCEL type are handled. The render engine
        /// returns a GUID naming the rendered output, and an empty GUID ends with 0.
        /// </summary>
        public int Generate(ReportRequest req)
        {
            if (String.IsNullOrEmpty(req.template.filename))
                return 0;

            if (!(req.template.type == DocumentType.PDF || req.template.type == DocumentType.EXCEL))
                return 0;


            // 1. Render Template
            string GUID = _htmlRenderEngine.Render(req);

            if (String.IsNullOrEmpty(GUID))
                return 0;

            // 2. Convert To Excel | PDF
            if (req.template.type == DocumentType.EXCEL)
            {
                // req.file is set to the expected output before conversion so Email can attach it
                // later. For GUID g the path is TempReport("g.xlsx") here or TempReport("g.pdf")
                // below, and the converter's result is returned unchanged.
                req.file = Location.TempReport(GUID + ".xlsx");

                return _htmlToExcelConverter.Convert(GUID);
            }

            if (req.template.type == DocumentType.PDF)
            {
                req.file = Location.TempReport(GUID + ".pdf");

                return _pdfConverter.Convert(GUID);
            }

            return 0;
        }

        /// <summary>
        /// Needs the file on disk and at least one recipient. Any attachments already on req.email
        /// are replaced by the single report file, and Send's result is returned.
        /// </summary>
        public int Email(ReportRequest req)
        {
            if (!File.Exists(req.file))
                return 0;

            // No Receiver
            if (req.email.recipients.Length < 1)
                return 0;


            var service = new EmailService();

            // File
            var files = new List<string>();

            // Add file
            files.Add(req.file);

            req.email.attachments = files.ToArray();

            service.EmailModel = req.email;

            return service.Send();
        }

        #region Print

        // Till Report
        private int TillReport(ReportRequest req)
        {
            // Only an existing operation is reported. Its open and close times replace the
            // request's range in yyyy-MM-dd HH:mm:ss form, after Print has already saved the
            // caller's own range to config.
            if (_operationHistoryRepo.Exist(req.operation.id, false))
            {
                OperationHistoryModel op = _operationManager.FindOperationById(req.operation.id);

                req.datetime_start = op.open_datetime.ToString("yyyy-MM-dd HH:mm:ss");
                req.datetime_end = op.close_datetime.ToString("yyyy-MM-dd HH:mm:ss");

                var masterdata = _saleService.Initialize(req, true, false, op.id).Read();

                _tillReportSlip.data = masterdata;

                PrinterModels printers = _printerService.FindReceiptPrinter(req.device_id);

                // Printers with an empty name are skipped, and 1 is returned even when nothing was
                // printed.
                foreach (PrinterModel printer in printers.printer)
                    if (!String.IsNullOrEmpty(printer.printer_name))
                        _tillReportSlip.print(printer.printer_name);

                return 1;
            }

            return 0;
        }

        // Invoice Report
        private int InvoiceReport(ReportRequest req)
        {
            // A new slip is created on each call, so invoice prints share no slip state with
            // earlier requests.
            InvoiceReportSlip invoiceReportSlip = new InvoiceReportSlip();
            
            var masterdata = _saleService.Initialize(req, false, false, 0).Read();

            invoiceReportSlip.data = masterdata;

            PrinterModels printers = _printerService.FindReceiptPrinter(req.device_id);

            foreach (PrinterModel printer in printers.printer)
                if (!String.IsNullOrEmpty(printer.printer_name))
                    invoiceReportSlip.print(printer.printer_name);
            
            return 1;
        }

        // Summary Report
        private int SummaryReport(ReportRequest req)
        {
            // Sale data is read with the request's own range and operation id 0. Printing and the
            // return value follow the till report's rule.
            var masterdata = _saleService.Initialize(req, false, false, 0).Read();

            _summaryReportSlip.data = masterdata;

            PrinterModels printers = _printerService.FindReceiptPrinter(req.device_id);

            foreach (PrinterModel printer in printers.printer)
                if (!String.IsNullOrEmpty(printer.printer_name))
                    _summaryReportSlip.print(printer.printer_name);

            return 1;
        }

        // Itemized Report
        private int ItemizedReport(ReportRequest req)
        {
            var masterdata = _saleService.Initialize(req, false, false, 0).Read();

            _itemizedReportSlip.data = masterdata;

            PrinterModels printers = _printerService.FindReceiptPrinter(req.device_id);

            foreach (PrinterModel printer in printers.printer)
                if (!String.IsNullOrEmpty(printer.printer_name))
                    _itemizedReportSlip.print(printer.printer_name);

            return 1;
        }

        #endregion Print

        #region Read

        // Save DateTime Start & End
        public void SaveDateTime(ReportRequest req)
        {
            // AppDb.config is changed in place, so ReadDateTime sees the new range even before
            // ConfigService writes it.
            var config = AppDb.config;

            config.report_datetime_start = req.datetime_start;
            config.report_datetime_end = req.datetime_end;

            _configService.Write(config);
        }

        /// <summary>
        /// Defaults to today from 00:00:01 to 23:59:59. With a saved range, its times of day are
        /// moved onto today, and when the saved days differ the end date is pushed forward by the
        /// saved span.
        /// </summary>
        public ReportRequest ReadDateTime()
        {
            ReportRequest req = new ReportRequest();

            req.datetime_start = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:01";
            req.datetime_end = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59";

            if (!(String.IsNullOrEmpty(AppDb.config.report_datetime_start) || String.IsNullOrEmpty(AppDb.config.report_datetime_end)))
            {
                var from = Convert.ToDateTime(AppDb.config.report_datetime_start);
                var to = Convert.ToDateTime(AppDb.config.report_datetime_end);

                // Only the day of month is compared, so a saved range from the 5th of one month to
                // the 5th of the next counts as one day, and both ends land on today.
                if (to.Day == from.Day)
                {
                    req.datetime_start = DateTime.Now.ToString("yyyy-MM-dd") + Convert.ToDateTime(AppDb.config.report_datetime_start).ToString(" HH:mm:ss");
                    req.datetime_end = DateTime.Now.ToString("yyyy-MM-dd") + Convert.ToDateTime(AppDb.config.report_datetime_end).ToString(" HH:mm:ss");
                }
                else
                {
                    // The span keeps its fraction. A saved range from 22:00 to 06:00 the next day
                    // is 8 hours, or 0.333 days, so the end date becomes tomorrow only when now
                    // plus 8 hours passes midnight, that is, after 16:00.
                    double days = Math.Abs((to - from).TotalDays);

                    req.datetime_start = DateTime.Now.ToString("yyyy-MM-dd") + Convert.ToDateTime(AppDb.config.report_datetime_start).ToString(" HH:mm:ss");
                    req.datetime_end = DateTime.Now.AddDays(days).ToString("yyyy-MM-dd") + Convert.ToDateTime(AppDb.config.report_datetime_end).ToString(" HH:mm:ss");
                }
            }

            return req;
        }

        // Templates
        public TemplateModels ReadTemplate()
        {
            string[] filenames = Directory.GetFiles(Location.Templates(), "*.*", SearchOption.AllDirectories);

            // response
            TemplateModels res = new TemplateModels();

            // models
            List<DocumentModel> models = new List<DocumentModel>();

            // counter
            int cnt = 1;

            // The type comes from a case-sensitive substring of the full path, so a folder name
            // can decide it, and "excel" is checked before "pdf". Other files are skipped without
            // using an id, so the kept files are numbered 1, 2, 3 in order.
            foreach (var filename in filenames)
            {
                DocumentModel doc = new DocumentModel();

                // id
                doc.id = cnt;

                // filename
                doc.filename = Path.GetFileName(filename);

                // type
                if (filename.Contains("excel"))
                    doc.type = DocumentType.EXCEL;
                else if (filename.Contains("pdf"))
                    doc.type = DocumentType.PDF;
                else
                    continue;

                // content
                string content = string.Empty;

                using (StreamReader sr = new StreamReader(filename))
                    content = sr.ReadToEnd();

                // content
                doc.content = content;

                // datetime_create
                doc.datetime_create = File.GetCreationTime(filename);

                // datetime_update
                doc.datetime_update = File.GetLastWriteTime(filename);

                models.Add(doc);

                cnt = cnt + 1;
            }


            // Response
            res.template = models.ToArray();


            return res;
        }

        // Reports
        public ReportModels ReadReport()
        {
            // Scans the report folder at any depth, matching "xlsx", then "pdf", then "html" in
            // the full path, and returns no file content.
            string[] filenames = Directory.GetFiles(Location.Report(), "*.*", SearchOption.AllDirectories);

            // Response
            ReportModels res = new ReportModels();

            // Models
            List<DocumentModel> models = new List<DocumentModel>();

            // Counter
            int cnt = 1;

            foreach (var filename in filenames)
            {
                DocumentModel doc = new DocumentModel();

                // id
                doc.id = cnt;

                // filename
                doc.filename = Path.GetFileName(filename);

                // type
                if (filename.Contains("xlsx"))
                    doc.type = DocumentType.EXCEL;
                else if (filename.Contains("pdf"))
                    doc.type = DocumentType.PDF;
                else if (filename.Contains("html"))
                    doc.type = DocumentType.HTML;
                else
                    continue;

                // datetime_create
                doc.datetime_create = File.GetCreationTime(filename);

                // datetime_update
                doc.datetime_update = File.GetLastWriteTime(filename);

                models.Add(doc);

                cnt = cnt + 1;
            }

            // Sorting by creation time happens after ids are given in directory order, so the ids
            // in the result need not ascend.
            models = models.OrderBy(x => x.datetime_create).ToList();

            // Response
            res.report = models.ToArray();
            return res;
        }



        #endregion Read
    }
}
