/*
 * Routes invoice requests to four services. Posting an invoice goes through validation and then
 * processing, and history posts and reads go to the history services. The remaining GET routes
 * read invoices by id, search text, date or paged ranges. Route values arrive as text and are
 * parsed here, and most reads that fail to parse answer with 0 instead of data. Only the invoice
 * POST is left visible to API explorer.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Invoice;
using System;

namespace Selroro.Server.Controllers
{
    public class InvoiceController : AuthBaseController
    {
        private readonly InvoiceService _invoiceService;
        private readonly InvoiceProcessService _invoiceProcessService;
        private readonly InvoiceHistoryService _invoiceHistoryService;
        private readonly InvoiceHistoryProcessService _invoiceHistoryProcessService;

        public InvoiceController(
            InvoiceService invoiceService, 
            InvoiceProcessService invoiceProcessService,
            InvoiceHistoryService invoiceHistoryService,
            InvoiceHistoryProcessService invoiceHistoryProcessService)
        {
            _invoiceService = invoiceService;
            _invoiceProcessService = invoiceProcessService;
            _invoiceHistoryService = invoiceHistoryService;
            _invoiceHistoryProcessService = invoiceHistoryProcessService;
        }

        [Route("api/invoice")]
        [HttpPost]
        public Invoice Process(Invoice invoice)
        {
            // Any error sent by the client is cleared, so an error on the returned invoice can
            // only come from validation or processing.
            invoice.error = null;
            // Validate takes the invoice by ref and may change or replace it. On failure that
            // invoice is returned without being processed.
            if (!_invoiceProcessService.Validate(ref invoice))
                return invoice;

            var rs = _invoiceProcessService.Process(invoice);
            return rs;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/History")]
        [HttpPost]
        public object ProcessInvoiceHistory(InvoiceHistoryModel invoice_history)
        {
            object rs = _invoiceHistoryProcessService.Process(invoice_history);
            return rs;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/{id}/History")]
        [HttpGet]
        public InvoiceHistoryModels ReadInvoiceHistory(string id)
        {
            // int.Parse throws on a non-numeric id, so a bad segment fails the request instead of
            // returning 0 like the paged reads.
            return _invoiceHistoryService.ReadByInvoiceId(int.Parse(id));
        }

        /// <summary>
        /// The literal History/Latest segments take precedence over parameters, so this route
        /// matches before the four-parameter paging route.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/{id}/History/Latest")]
        [HttpGet]
        public InvoiceHistoryModel ReadLatestInvoiceHistory(string id)
        {
            return _invoiceHistoryService.ReadByLatestDate(int.Parse(id));
        }

        /// <summary>
        /// The int constraint means a non-numeric single segment does not match this route.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/{id:int}")]
        [HttpGet]
        public Invoice Read(int id)
        {
            var rs = _invoiceService.Read(id, false);
            return rs;
        }

        /// <summary>
        /// The literal Search segment, like Date below, outranks the {page}/{limit} route, so a
        /// page value of Search or Date is never routed to paging.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/Search/{id}")]
        [HttpGet]
        public object Search(string id)
        {
            object rs = _invoiceService.Read(id);
            return rs;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/Date/{id}")]
        [HttpGet]
        public object ReadByDate(string id)
        {
            // DateTime.TryParse uses the server's current culture, so whether day-first or
            // month-first text parses depends on locale. Unparseable text returns 0.
            if (DateTime.TryParse(id, out var date))
                return _invoiceService.Read(date, true);
            return 0;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice")]
        [HttpGet]
        public object Read()
        {
            object rs = _invoiceService.Read();
            return rs;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/{start}/{limit}/{order_by}/{order}")]
        [HttpGet]
        public object Read(string start, string limit, string order_by, string order)
        {
            // Both numbers must parse or 0 is returned. Here start is passed straight through as
            // the offset, and order_by and order are passed through as text.
            if (int.TryParse(start, out var offset) && int.TryParse(limit, out var take))
            {
                object rs = _invoiceService.Read(offset, take, order_by, order, true, false);
                return rs;
            }

            return 0;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/{page}/{limit}")]
        [HttpGet]
        public object Read(string page, string limit)
        {
            if (int.TryParse(page, out var start) && int.TryParse(limit, out var take))
            {
                // Pages are 1-based in the URL: page 1 becomes 0 and page 3 becomes 2 before the
                // service sees them, and page 0 becomes -1.
                start--;
                object rs = _invoiceService.Read(start, take);
                return rs;
            }

            return 0;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/invoice/{page}/{limit}/{tag}")]
        [HttpGet]
        public object Read(string page, string limit, string tag)
        {
            // All three segments must parse as integers, so a non-numeric tag returns 0 just as a
            // bad page or limit does.
            if (int.TryParse(page, out var start) && int.TryParse(limit, out var take) && int.TryParse(tag, out var _tag))
            {
                start--;
                object rs = _invoiceService.Read(start, take, _tag);
                return rs;
            }

            return 0;
        }
    }
}
