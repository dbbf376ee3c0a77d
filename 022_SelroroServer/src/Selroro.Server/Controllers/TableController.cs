/*
 * Handles table management: create, read, update and delete of tables, reservation functions, and
 * printing a dynamic QR code slip for a table. The QR action gathers its data from several
 * collaborators in order. It reads the table and its assigned cashier, gets a short URL and QR
 * image from the dynamic QR code client, and finds the calling device's receipt printers. Last,
 * when configured, it changes the table status. The plain CRUD actions mostly pass straight
 * through to the table service.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QRCoder;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Printing;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Device;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Utils;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class TableController : AuthBaseController
    {
        private readonly TableService _tableService;
        private readonly TableReservationProcessService _tableReservationProcessService;
        private readonly InvoiceRepo _invoiceRepo;
        private readonly UserRepo _userRepo;
        private readonly DynamicQrCodeClient _dynamicQrCodeClient;
        private readonly PrinterService _printerService;
        private readonly DeviceService _deviceService;

        public TableController(TableService tableService,
            TableReservationProcessService tableReservationProcessService, InvoiceRepo invoiceRepo, UserRepo userRepo, DynamicQrCodeClient dynamicQrCodeClient, PrinterService printerService, DeviceService deviceService)
        {
            _tableService = tableService;
            _tableReservationProcessService = tableReservationProcessService;
            _invoiceRepo = invoiceRepo;
            _userRepo = userRepo;
            _dynamicQrCodeClient = dynamicQrCodeClient;
            _printerService = printerService;
            _deviceService = deviceService;
        }


        [Route("api/Table")]
        [HttpPut]
        public long Create(TableModel table)
        {
            return _tableService.Create(table);
        }

        [Route("api/table/{id:int}")]
        [HttpGet]
        public TableModel GetById(int id)
        {
            return _tableService.Read(id);
        }


        [Route("api/Table")]
        [HttpPost]
        public long Update(TableModel table)
        {
            // Update needs an existing id, so a null body or an id of 0 returns 0 without calling
            // the service.
            if (table == null || table.id == 0)
                return 0;

            return _tableService.Update(table);
        }


        [Route("api/Table/{id}")]
        [HttpDelete]
        public long Remove(string id)
        {
            int _id = 0;

            // TryParse stops a non-numeric id such as "abc" from throwing, and the action returns
            // 0 instead.
            if (!int.TryParse(id, out _id))
                return 0;

            return _tableService.Delete(_id);
        }


        [Route("api/table/{tableId:int}/generate-dynamic-qrcode")]
        [HttpGet]
        public async Task<int> GenerateDynamicQrCode([FromHeader(Name = "Selroro-Device-Id")] string selroroDeviceId, int tableId)
        {
            // The name starts empty, so the slip still prints without a cashier name when no user
            // is assigned or the user's name is null.
            string cashierName = "";
            var table = _tableService.Read(tableId);
            // When user_id is 0 the user lookup is skipped and the cashier name stays empty.
            if (table.user_id != 0) {
                var user = await _userRepo.SingleAsync(x => x.id == table.user_id);
                cashierName = user.name ?? "";
            }
            var response = await _dynamicQrCodeClient.GetDynamicQrCodeAsync(tableId);
            // Without a short URL there is nothing to print, so the action returns 0 before it
            // downloads any image.
            if (string.IsNullOrEmpty(response.ShortUrl)) {
                return 0;
            }

            // The QR image is fetched from the URL that the client returned; a null image also
            // ends the action with 0, and nothing is printed.
            var qrCodeImage = ImageUtils.GetImageFromUrl(response.QrCodeImageUrl);
            if (qrCodeImage == null) {
                return 0;
            }

            // The slip combines the table name, cashier, QR image, short URL, invoice creation
            // time, invoice reference and party size as text.
            QrCodeSlip slip = new QrCodeSlip(table.name, cashierName, qrCodeImage, response.ShortUrl, table.invoice_created_at, table.invoice_ref_id, table.pax.ToString());

            // deviceId stays 0 when the Selroro-Device-Id header is missing or empty, and
            // FindReceiptPrinter is then called with 0.
            var deviceId = 0;
            if (!string.IsNullOrEmpty(selroroDeviceId)) {
                var device = _deviceService.Read(selroroDeviceId);
                deviceId = device.id;
            }

            var printers = _printerService.FindReceiptPrinter(deviceId);
            // The same slip is printed once on each receipt printer found. With no printers
            // nothing is printed, but the action still returns 1.
            foreach (var printer in printers.printer)
            {
                slip.Print(printer.printer_name);
            }

            // change the table status to open
            if (AppDb.config.print_qr_to_open_table) {
                _tableService.SetStatus(table, TableStatus.ORDERING);
            }

            return 1;
        }

        [Route("api/Table/")]
        [HttpGet]
        public object Read()
        {
            var tables = _tableService.Read();
            return tables;
        }

     
        [Route("api/Table/Function")]
        [HttpPost]
        public object Function(TableReservationModel reserve)
        {
            return _tableReservationProcessService.Process(reserve);
        }

    }
}
