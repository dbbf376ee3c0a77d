/*
 * Chooses which configured printers an invoice goes to and prints its receipt. PrinterService
 * turns stored printer entities into models, saves or deletes them and then calls
 * HubManager.PushPrinter, and can also list the printers installed on the machine. Order printers
 * come from the invoice's table. Receipt printers come from a printer tied to the invoice's
 * terminal, or else the first receipt printer. Match tests whether an item's space-separated
 * printer id list names a printer. PrintService sorts the invoice lines, sets the invoice and
 * config on the shared Printing.Receipt, then prints to the override printer name or to the
 * receipt printers found.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Socket;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Device;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Product.Category;
using Sentry;

namespace Selroro.Server.Service.Implementation.Printer
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;
  public class PrinterService
  {
    private readonly PrinterRepo _printerRepo;
    private readonly TableService _tableService;
    private readonly DeviceService _deviceService;
    private readonly CategoryService _categoryService;

    public PrinterService(PrinterRepo printerRepo, TableService tableService, DeviceService deviceService, CategoryService categoryService)
    {
      _printerRepo = printerRepo;
      _tableService = tableService;
      _deviceService = deviceService;
      _categoryService = categoryService;
    }

    public PrinterModels Read()
    {
      var printer = new PrinterModels();
      var list_e = _printerRepo.Read();

      // Each entity becomes a model through Reader, keeping the order the repository returns.
      printer.printer = Reader(list_e);
      return printer;
    }

    private PrinterModels Read(PrinterType type) {
      var printer = new PrinterModels();
      // Only printers with is_delete false and type RECEIPT are returned; the list can be empty,
      // which FindReceiptPrinter checks before choosing one.
      var list_e = _printerRepo.Select(x => x.is_delete == false && x.type == PrinterType.RECEIPT);

      printer.printer = Reader(list_e);
      return printer;
    }

    private PrinterModel Reader(PrinterEntity e)
    {
      var m = new PrinterModel();
      m.InitInhertedProperties(e);
      return m;
    }

    private List<PrinterModel> Reader(List<PrinterEntity> list_e)
    {
      var list_m = new List<PrinterModel>();
      foreach (var e in list_e)
      {
        list_m.Add(Reader(e));
      }
      return list_m;
    }

    public int Create(PrinterModel m)
    {
      // Create and Update both go through Save; PushPrinter is passed this service and runs only
      // after Save returns, and the returned id is m.id as it stands after the save.
      _printerRepo.Save(m);
      HubManager.PushPrinter(this);
      return m.id;
    }

    public int Update(PrinterModel m)
    {
      _printerRepo.Save(m);
      HubManager.PushPrinter(this);
      return m.id;
    }

    public int Delete(int id)
    {
      _printerRepo.Delete(id);
      HubManager.PushPrinter(this);
      return id;
    }
    
    /// <summary>
    /// The ids here are 1-based positions in the installed-printer list (the third installed
    /// printer gets id 3), not stored printer ids, so they shift when printers are added or
    /// removed.
    /// </summary>
    public PrinterModels ReadSystemPrinter()
    {
      var printer = new PrinterModels();
      var list_m = new List<PrinterModel>();
      int c = 1;
      foreach (String printerName in PrinterSettings.InstalledPrinters)
      {
        var m = new PrinterModel();
        m.id = c;
        m.printer_name = printerName;
        list_m.Add(m);
        c = c + 1;
      }
      printer.printer = list_m;
      return printer;
    }

    public PrinterModel Read(int id) {
      var e = _printerRepo.Read(id);
      var m = Reader(e);
      return m;
    }

    /// <summary>
    /// check true skips the table's printer list and goes straight to the receipt printer;
    /// FindCheckPrinter passes true for that reason.
    /// </summary>
    public PrinterModels FindOrderPrinter(Invoice invoice, bool check = false) {
      var list_printer = new PrinterModels();
      // When the invoice's table_id does not exist, the receipt printer for the invoice's device
      // is used instead.
      if (_tableService.Exist(invoice.table_id) == false) {
        list_printer = FindReceiptPrinter(invoice.device_id);
        return list_printer;
      }
      var table = _tableService.Read(invoice.table_id);
      var list_id = table.printer_id_order_list;
      
      // Uses the non-short-circuit |; both sides are plain bools, so the result is the same as
      // with ||.
      if (list_id.Count < 1 | check) {
        list_printer = FindReceiptPrinter(invoice.device_id);
        return list_printer;
      }

      // Each id is loaded with Read(int), so the result keeps the order of the table's
      // printer_id_order_list.
      foreach (var printer_id in list_id) {
        list_printer.printer.Add(Read(printer_id));
      }
      return list_printer;
    }

    public PrinterModels FindCheckPrinter(Invoice invoice) {
      var list_printer = Read(PrinterType.RECEIPT).printer;
      // A receipt printer whose terminal_id equals the invoice's device wins; otherwise the call
      // falls through to FindOrderPrinter with check true, which ends at FindReceiptPrinter.
      if (IsTerminalWithSpecificReceiptPrinter(invoice.device_id, list_printer)) {
        var printer = list_printer.FirstOrDefault(x => x.terminal_id == invoice.device_id);
        var printers = new PrinterModels();
        printers.printer.Add(printer);
        return printers;
      }
      
      return FindOrderPrinter(invoice, true);
    }

    /// <summary>
    /// Exact, case-sensitive comparison against the names of installed printers.
    /// </summary>
    public bool IsOnline(string printer_name) {
      foreach (string pkInstalledPrinters in PrinterSettings.InstalledPrinters)
      {
        if (pkInstalledPrinters == printer_name)
          return true;
      }
      return false;
    }

    /// <summary>
    /// item.printer_id holds space-separated ids: "3  5 x" splits into "3", "", "5" and "x". The
    /// empty and non-numeric tokens fail TryParse and are skipped, so the method returns true for
    /// printer 3 or 5 only.
    /// </summary>
    public bool Match(int printer_id, InvoiceLine line) {
      if (string.IsNullOrEmpty(line.item.printer_id))
        return false;
      
      var raw_printer_id = line.item.printer_id.Trim();
      if (string.IsNullOrEmpty(raw_printer_id))
        return false;

      var raw_list_printer_id = raw_printer_id.Split(' ');
      var list_printer_id = new List<int>();
      foreach (var _printer_id in raw_list_printer_id) {
        int p_id = 0;
        if (int.TryParse(_printer_id, out p_id)) {
          list_printer_id.Add(p_id);
        }
      }

      if (list_printer_id.Any(x => x == printer_id))
        return true;
      
      return false;
    }

    /// <summary>
    /// Same parsing as the InvoiceLine overload, applied to the combo item's item.
    /// </summary>
    public bool Match(int printer_id, InvoiceComboItemizedModel combo_itemized) {
      if (string.IsNullOrEmpty(combo_itemized.combo_item.item.printer_id))
        return false;
      
      var raw_printer_id = combo_itemized.combo_item.item.printer_id.Trim();
      if (string.IsNullOrEmpty(raw_printer_id))
        return false;

      var raw_list_printer_id = raw_printer_id.Split(' ');
      var list_printer_id = new List<int>();
      foreach (var _printer_id in raw_list_printer_id) {
        int p_id = 0;
        if (int.TryParse(_printer_id, out p_id)) {
          list_printer_id.Add(p_id);
        }
      }

      if (list_printer_id.Any(x => x == printer_id))
        return true;
      
      return false;
    }

    private bool IsTerminalWithSpecificReceiptPrinter(int terminal_id, List<PrinterModel> list_receipt_printer) {
      // Terminal id 0 means no terminal, so the caller falls back to the default receipt printer.
      if (terminal_id == 0) return false;
      
      if (_deviceService.Exist(terminal_id) && list_receipt_printer.Any(x => x.terminal_id == terminal_id)) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns an empty set when no receipt printers exist, otherwise exactly one entry: the first
    /// receipt printer tied to the terminal, or else the first in the list.
    /// </summary>
    public PrinterModels FindReceiptPrinter(int terminal_id = 0)
    {
      var printers = new PrinterModels();
      var list_receipt_printer = Read(PrinterType.RECEIPT).printer;
      if (list_receipt_printer.Count < 1)
      {
        return printers;
      }
      if (IsTerminalWithSpecificReceiptPrinter(terminal_id, list_receipt_printer))
      {
        var printer = list_receipt_printer.FirstOrDefault(x => x.terminal_id == terminal_id);
        printers.printer.Add(printer);
      }
      else 
      {
        printers.printer.Add(DefaultReceiptPrinter(list_receipt_printer));
      }

      return printers;
    }

    private PrinterModel DefaultReceiptPrinter(List<PrinterModel> list) {
      var printer = list.FirstOrDefault();
      return printer;
    }

    public void SortPrintingSequence(Invoice invoice) {
      try
      {
        // Read(true) includes deleted categories, so lines whose category was deleted still get
        // that category's sequence_printing.
        var list_category = _categoryService.Read(true).category.ToList();
        if (invoice.invoice_line == null) {
          return;
        }

        if (invoice.invoice_line.Count < 1) {
          return;
        }
        
        // Lines are ordered by their category's sequence_printing, then by the item's own
        // sequence_printing. A line whose category is not found gets a null key, which the default
        // ordering puts before every numbered category.
        var list_invoice_line = invoice.invoice_line.ToList();

        // sort by category first then by item
        list_invoice_line = list_invoice_line.OrderBy(x => 
          list_category.FirstOrDefault(y => 
            y.id == x.item.category_id)?.sequence_printing)
          .ThenBy(x => x.item.sequence_printing)
          .ToList();
        
        // The new list is assigned only after ToList has finished, so an exception during sorting
        // leaves the original order in place.
        invoice.invoice_line = list_invoice_line;

      } catch (Exception ex) {
        // Errors go to Sentry and are swallowed, so printing continues with the lines unsorted.
        SentrySdk.CaptureException(ex);
      }
    }  
  }

  public class PrintService {
    private readonly PrinterService _printerService;
    /// <summary>
    /// One Receipt instance is shared; ReceiptWorker sets its invoice and config before every
    /// print.
    /// </summary>
    private readonly Printing.Receipt _receipt;

    public PrintService(
      PrinterService printerService, 
      Printing.Receipt receipt) 
    { 
      _printerService = printerService; 
      _receipt = receipt;
    }

    public void Receipt(Invoice invoice) {
      ReceiptWorker(invoice);
    }

    private void ReceiptWorker(Invoice invoice) {
      _printerService.SortPrintingSequence(invoice);
      _receipt.invoice = invoice;
      _receipt.config = AppDb.config;
      // A non-empty override printer name prints exactly once and bypasses printer lookup, the
      // is_print check and the config switches.
      if (!string.IsNullOrEmpty(invoice.receipt_override_printer_name)) {
        _receipt.print(invoice.receipt_override_printer_name);
        return;
      }
      var printers = _printerService.FindReceiptPrinter(invoice.device_id);
      foreach (var printer in printers.printer) {
        // Printers with an empty name are skipped.
        if (!string.IsNullOrEmpty(printer.printer_name)) {
          // Nothing prints unless at least one line's item has is_print set.
          if (invoice.invoice_line.Any(x => x.item.is_print) == true) {
            // && binds tighter than ||, so this prints when receipt_print is on and
            // receipt_print_notification is off, or when the invoice's receipt_print_override is
            // set and receipt_print_notification is on.
            if (AppDb.config.receipt_print && AppDb.config.receipt_print_notification == false || invoice.receipt_print_override && AppDb.config.receipt_print_notification) {
              // Prints receipt_print_time copies; a value of 0 or less prints none.
              for (int i=1; i <= AppDb.config.receipt_print_time; i++) {
                _receipt.print(printer.printer_name);
              }
            }
          }
        }
      }
    }
  }
}
