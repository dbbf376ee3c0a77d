/*
 * Manages printers through the printer service. One GET lists the printers installed on the
 * system, and others read all selected printers or one by id. PUT, POST and DELETE create, update
 * and delete selected printers, each returning the service's integer result.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Printer;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class PrinterController : AuthBaseController
{
    private readonly PrinterService _printerService;

    public PrinterController(PrinterService printerService)
    {
        _printerService = printerService;
    }


    [HttpGet]
    [Route("api/printer/System")]
    public object ReadAllInstalledPrinters()
    {
        var result = _printerService.ReadSystemPrinter();
        return result;
    }

    [HttpGet]
    [Route("api/printer/")]
    public object ReadAllSelectedPrinters()
    {
        var result = _printerService.Read();
        return result;
    }

    [HttpGet]
    [Route("api/printer/{id}")]
    public object ReadSelectedPrinter(string id)
    {
        // The id is parsed with int.Parse, so a non-numeric id throws FormatException instead of
        // reaching the service; the delete action below parses the same way.
        var result = _printerService.Read(int.Parse(id));
        return result;
    }

    [HttpPut]
    [Route("api/printer")]
    public int CreateSelectedPrinter(PrinterModel printer)
    {
        // PUT creates and POST updates on the same api/printer route.
        return _printerService.Create(printer);
    }

    [HttpPost]
    [Route("api/printer")]
    public int UpdateSelectPrinter(PrinterModel printer)
    {
        return _printerService.Update(printer);
    }

    [HttpDelete]
    [Route("api/printer/{id}")]
    public int DeleteSelectPrinter(string id)
    {
        return _printerService.Delete(int.Parse(id));
    }
}
