/*
 * Prints the shift report of one operation on the receipt printers of a device. Sales data for the
 * operation's time window is gathered once, then the shared ShiftReport is pointed at each printer
 * in turn and printed.
 */
using System;
using Selroro.Domain.Shared;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Printing;
using Microsoft.Extensions.DependencyInjection;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Sale;
using Selroro.Server.Service.Implementation.Setting;

namespace Selroro.Server.Service
{
    public class PrintManager
    {
        private readonly ShiftReport _shiftReport;
        private IServiceProvider _services;
        private readonly PrinterService _printerService;
        
        public PrintManager(ShiftReport shiftReport, IServiceProvider services,PrinterService printerService)
        {
            _shiftReport = shiftReport;
            _services = services;
            _printerService = printerService;
        }

        public void PrintShiftReport(RequestBase req, OperationHistoryModel operation, int deviceId)
        {
            // SaleService is resolved from the service provider on every call instead of being
            // held in a field.
            SaleService _saleService = _services.GetRequiredService<SaleService>();
            // The report data is set once before the loop; each pass only swaps the printer, so
            // every printer prints the same data.
            _shiftReport.data = _saleService
                .Initialize(req, true, false, ((OperationHistoryEntity)operation).id)
                .Read();

            PrinterModels printerModels = _printerService.FindReceiptPrinter(deviceId);
            foreach (PrinterModel printerEntity in printerModels.printer)
            {
                _shiftReport.printer = printerEntity;
                _shiftReport.print();
            }
        }
    }
}
