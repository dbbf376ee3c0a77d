/*
 * Exposes two kitchen endpoints that are hidden from the API explorer. The POST hands a list of
 * itemized invoice lines to the kitchen service and returns its result. The GET returns the
 * kitchen invoices that the invoice service reads.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Kitchen;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class KitchenController : AuthBaseController
{
    private readonly KitchenService _kitchenService;
    private readonly InvoiceService _invoiceService;

    public KitchenController(KitchenService kitchenService, InvoiceService invoiceService)
    {
        _kitchenService = kitchenService;
        _invoiceService = invoiceService;
    }

    [HttpPost]
    [Route("api/kitchen/itemizeds")]
    public List<InvoiceItemizedBase> Select(List<InvoiceItemizedBase> itemized_list)
    {
        // Initialize runs on every request, and Select is then called on whatever Initialize
        // returns.
        return _kitchenService.Initialize().Select(itemized_list);
    }

    [HttpGet]
    [Route("api/kitchen/invoices")]
    public List<Invoice> GetAllKitchenInvoices()
    {
        return _invoiceService.ReadAllKitchenInvoices();
    }
}
