/*
 * Receives online orders over PUT and hands each invoice to the invoice process service. The order
 * route runs Process and the calibrate-order route runs CalibrateOnly, and each returns the
 * invoice the service gives back. It derives from BaseController rather than AuthBaseController.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Service.Implementation.Invoice;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class OrderController : BaseController
{
    private readonly InvoiceProcessService _invoiceProcessService;

    public OrderController(InvoiceProcessService invoiceProcessService)
    {
        _invoiceProcessService = invoiceProcessService;
    }

    [HttpPut]
    [Route("api/v1/online/orders/order")]
    public Invoice CreateOrder(Invoice invoice)
    {
        return _invoiceProcessService.Process(invoice);
    }

    [HttpPut]
    [Route("api/v1/online/orders/order/calibrate-order")]
    public Invoice CalibrateOrder(Invoice invoice)
    {
        return _invoiceProcessService.CalibrateOnly(invoice);
    }
}
