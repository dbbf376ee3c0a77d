/*
 * Two authenticated, undocumented POST endpoints for transactions. One sends invoice tag updates
 * to the invoice service. The other turns an identity-side transaction's invoice and config into
 * server domain types and prints a receipt on a receipt printer. Each endpoint returns a
 * transaction object to the caller.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Selroro.Identity.Models;
using Selroro.Interfaces;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Printing;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Printer;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class TransactionController : AuthBaseController
{
    private readonly InvoiceService _invoiceService;
    private readonly PrinterService _printerService;
    private readonly Receipt3 _receipt3;

    public TransactionController(InvoiceService invoiceService, PrinterService printerService, Receipt3 receipt3)
    {
        _invoiceService = invoiceService;
        _printerService = printerService;
        _receipt3 = receipt3;
    }

    [Route("api/Transaction")]
    [HttpPost]
    public TransactionModel Process(TransactionModel trans)
    {
        // Only the tag-update action is handled. Any other action code falls through and the model
        // comes back unchanged.
        switch (trans.action)
        {
            case ActionCode.TRANSACTION_INVOICE_TAG_UPDATE:
                return _invoiceService.UpdateTag(trans);
        }

        return trans;
    }

    [Route("api/v3/transactions/transaction/print-receipt")]
    [HttpPost]
    public Selroro.Identity.Models.Transaction PrintReceipt(Selroro.Identity.Models.Transaction txn)
    {
        // Without both the invoice and the config there is nothing to print, so the request is
        // echoed back with no printer lookup.
        if (txn.Invoice == null || txn.Config == null)
        {
            return txn;
        } 
        
        var printers = _printerService.FindReceiptPrinter();

        // These settings apply only when reading: the snake_case resolver decides which JSON keys
        // map onto the server types' properties, dictionary keys included.
        JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
            {
                NamingStrategy = new Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy
                {
                    ProcessDictionaryKeys = true
                }
            },
            Formatting = Formatting.None
        };
        // Converts between the two models through a JSON round trip. The object is written with
        // default settings and read back with the snake_case settings, so field names must still
        // match under that mapping.
        var _invoice = JsonConvert.DeserializeObject<Selroro.Server.Domain.Entities.Invoice>(JsonConvert.SerializeObject(txn.Invoice), _jsonSerializerSettings);
        var _config = JsonConvert.DeserializeObject<ConfigModel>(JsonConvert.SerializeObject(txn.Config), _jsonSerializerSettings);
        
        // Init must run before Print so the receipt holds this invoice, config and license.
        _receipt3.Init(_invoice, _config, txn.LicenseId);
        // Prints to the first entry in the receipt printer lookup.
        _receipt3.Print(printers.printer[0].printer_name);
        return txn;
    }
}
