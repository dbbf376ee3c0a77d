/*
 * Runs the register shift life cycle and the cash movements recorded against it. Save opens a
 * shift only when the latest stored operation is closed. It closes a shift only when that shift is
 * still open, taking the recorded total from the till rows through Sum and printing a shift
 * report. ProcessTill sets the sign and type of each till movement by its action, stores it, and
 * may print a slip or open the cash drawer. CreateTillItem feeds ProcessTill one row per cash
 * payment of an invoice. Most paths that change state end by calling
 * HubManager.PushOperation(this).
 */
using System;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Printing;
using Selroro.Server.Infrastructure;
using Selroro.Server.Socket;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Note;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Sale;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Service.Implementation.User;
using Selroro.Server.Utils;
using Microsoft.Extensions.DependencyInjection;

namespace Selroro.Server.Service;

public class OperationManager
{
    private readonly RawPrinterHelper _rawPrinterHelper;

    private readonly OperationHistoryRepo _operationHistoryRepo;
    private readonly ShiftReport _shiftReport;
    private readonly TableService _tableService;
    private readonly PrinterService _printerService;
    private readonly TillRepo _tillRepo;
    private readonly UserService _userService;
    private readonly NoteService _noteService;
    private readonly ConfigService _configService;
    private readonly PrintManager _printManager;

    public OperationManager(OperationHistoryRepo operationHistoryRepo, ShiftReport shiftReport,
        TableService tableService, PrinterService printerService, TillRepo tillRepo, UserService userService,
        RawPrinterHelper rawPrinterHelper, NoteService noteService, ConfigService configService, PrintManager printManager)
    {
        _operationHistoryRepo = operationHistoryRepo;
        _shiftReport = shiftReport;
        _tableService = tableService;
        _printerService = printerService;
        _tillRepo = tillRepo;
        _userService = userService;
        _rawPrinterHelper = rawPrinterHelper;
        _noteService = noteService;
        _configService = configService;
        _printManager = printManager;
    }

    /// <summary>
    /// Returns 0 without touching any printer when no payment uses a method with enable_drawer set.
    /// Otherwise it sends the drawer code to every named receipt printer of the invoice's device
    /// and returns 1, even if no printer qualified. Example: one cash payment with enable_drawer
    /// true and two named receipt printers sends the code twice.
    /// </summary>
    public int OpenCashDrawer(Invoice invoice)
    {
        if (!invoice.payment.Any(x => x.payment_method.enable_drawer))
        {
            return 0;
        }

        PrinterModels printerModels = _printerService.FindReceiptPrinter(invoice.device_id);
        foreach (PrinterModel printerEntity in printerModels.printer)
        {
            if (printerEntity != null)
            {
                if (!string.IsNullOrEmpty(printerEntity.printer_name))
                {
                    // Latin1 maps each byte to the character of the same value, so the byte
                    // sequence reaches the printer helper unchanged as a string.
                    _rawPrinterHelper.SendStringToPrinter(printerEntity.printer_name,
                        System.Text.Encoding.Latin1.GetString(AppDb.cash_drawer_code));
                }
            }
        }

        return 1;
    }

    /// <summary>
    /// Same drawer signal as the invoice overload but with no payment check; ProcessTill calls it
    /// for DRAWER_OPEN, and the device comes from the till row.
    /// </summary>
    public int OpenCashDrawer(TillModel till)
    {
        PrinterModels printerModels = _printerService.FindReceiptPrinter(till.device_id);
        foreach (PrinterModel printerEntity in printerModels.printer)
        {
            if (printerEntity != null)
            {
                if (!string.IsNullOrEmpty(printerEntity.printer_name))
                {
                    _rawPrinterHelper.SendStringToPrinter(printerEntity.printer_name,
                        System.Text.Encoding.Latin1.GetString(AppDb.cash_drawer_code));
                }
            }
        }

        return 1;
    }

    /// <summary>
    /// Dispatches on model.action and returns the affected operation id, or 0 when nothing changed.
    /// Every path, refusals included, calls HubManager.PushOperation before returning.
    /// </summary>
    public int Save(OperationHistoryModel model)
    {
        if (model.action == ActionCodeBase.OPEN_REGISTER)
        {
            // FindLatestOperation reports an empty history as CLOSED, so the first shift can open;
            // a shift that is already open blocks a second one and returns 0.
            OperationHistoryModel latestOperation = FindLatestOperation();
            if (latestOperation.status == OperationStatus.CLOSED)
            {
                model.open_datetime = DateTime.Now;
                model.status = OperationStatus.OPEN;
                // The new row id is written back onto the model, so code that reads the model
                // afterwards, such as the till row built from it, sees the stored id.
                int newLatestOperation = (int)_operationHistoryRepo.Create(model);
                ((OperationHistoryEntity)model).id = newLatestOperation;

                // A starting amount above zero is recorded as a till movement; zero or a negative
                // amount creates no till row.
                if (model.amount > decimal.Zero)
                {
                    TillModel till = new TillModel(model);
                    ProcessTill(till);
                }

                HubManager.PushOperation(this);
                return newLatestOperation;
            }

            HubManager.PushOperation(this);
            return 0;
        }

        if (model.action == ActionCodeBase.CLOSE_REGISTER)
        {
            // Closing is refused while _tableService.Status() returns true and the config does not
            // allow a shift to end with open tables.
            if (_tableService.Status() && AppDb.config.shift_end_with_open_tables == false)
            {
                HubManager.PushOperation(this);
                return 0;
            }

            // The operation is reloaded from storage by id and must still be OPEN. A missing or
            // already closed id returns 0, and nothing is saved or printed.
            if (_operationHistoryRepo.Exist(((OperationHistoryEntity)model).id))
            {
                OperationHistoryModel operationHistory = FindOperationById(((OperationHistoryEntity)model).id);
                if (operationHistory.status == OperationStatus.OPEN)
                {
                    operationHistory.close_datetime = DateTime.Now;
                    operationHistory.status = OperationStatus.CLOSED;
                    // The declared amount is taken from the request, while the recorded amount is
                    // recomputed from this operation's till rows through Sum rather than taken
                    // from the caller.
                    operationHistory.amount_declare = model.amount_declare;
                    operationHistory.amount_record = Sum(((OperationHistoryEntity)model).id);
                    _operationHistoryRepo.Save(operationHistory);
                    RequestBase req = new RequestBase();
                    
                    // The report window is passed as text in the yyyy-MM-dd HH:mm:ss pattern,
                    // running from the stored open time to the close time just set.
                    req.datetime_start = operationHistory.open_datetime.ToString("yyyy-MM-dd HH:mm:ss");
                    req.datetime_end = operationHistory.close_datetime.ToString("yyyy-MM-dd HH:mm:ss");

                    // The close is already saved at this point, so turning off
                    // report_shift_disable's report, or a print that throws, does not undo it.
                    if (!AppDb.config.report_shift_disable)
                    {
                        _printManager.PrintShiftReport(req, operationHistory, model.device_id);
                    }

                    HubManager.PushOperation(this);
                    return ((OperationHistoryEntity)model).id;
                }
                else
                {
                    HubManager.PushOperation(this);
                    return 0;
                }
            }

            HubManager.PushOperation(this);
            return 0;
        }

        HubManager.PushOperation(this);
        return 0;
    }

    /// <summary>
    /// Builds a full model for one id: stored fields are copied through InitInhertedProperties, the
    /// amount is recomputed from the till rows, and the user is loaded only when user_id is
    /// positive.
    /// </summary>
    public OperationHistoryModel FindOperationById(int id)
    {
        OperationHistoryModel operationHistoryModel = new OperationHistoryModel();

        OperationHistoryEntity operationHistoryEntity = _operationHistoryRepo.Read(id);
        operationHistoryModel.InitInhertedProperties(operationHistoryEntity);

        operationHistoryModel.amount = Sum(((OperationHistoryEntity)operationHistoryModel).id);
        if (((OperationHistoryEntity)operationHistoryModel).user_id > 0)
        {
            operationHistoryModel.user = _userService.Read(((OperationHistoryEntity)operationHistoryModel).user_id);
        }

        return operationHistoryModel;
    }

    /// <summary>
    /// Uses the row whose id LastRowId returns; when that id is 0, a blank model marked CLOSED is
    /// returned. The amount is recomputed only for an OPEN shift, so a closed latest shift keeps
    /// the amount copied from its row.
    /// </summary>
    public OperationHistoryModel FindLatestOperation()
    {
        OperationHistoryModel operationHistoryModel = new OperationHistoryModel();

        int latestOperationId = (int)_operationHistoryRepo.LastRowId();
        if (latestOperationId == 0)
        {
            ((OperationHistoryEntity)operationHistoryModel).status = OperationStatus.CLOSED;
        }
        else
        {
            OperationHistoryEntity operationHistoryEntity = _operationHistoryRepo.Read(latestOperationId);
            operationHistoryModel.InitInhertedProperties(operationHistoryEntity);

            if (((OperationHistoryEntity)operationHistoryModel).status == OperationStatus.OPEN)
            {
                operationHistoryModel.amount = Sum(((OperationHistoryEntity)operationHistoryModel).id);
            }
        }

        return operationHistoryModel;
    }

    /// <summary>
    /// Loads every operation row and keeps the CLOSED ones. It recomputes each one's amount from
    /// its till rows and, when with_till is true, attaches those till rows with their users.
    /// </summary>
    public OperationHistoryModels FindClosedOperations(bool with_till)
    {
        OperationHistoryModels operationHistoryModels = new OperationHistoryModels();

        var operationList = new List<OperationHistoryModel>();
        var operationEntities = _operationHistoryRepo.Read().Where(x => x.status == OperationStatus.CLOSED);
        foreach (var operationEntity in operationEntities)
        {
            OperationHistoryModel operationHistoryModel = new OperationHistoryModel();
            operationHistoryModel.InitInhertedProperties(operationEntity);
            operationHistoryModel.amount = Sum(((OperationHistoryEntity)operationHistoryModel).id);
            if (with_till)
                operationHistoryModel.till = FindTills(operationHistoryModel).ToArray();
            operationList.Add(operationHistoryModel);
        }

        operationHistoryModels.operation = operationList.ToArray();

        return operationHistoryModels;
    }

    /// <summary>
    /// Returns the same list as FindClosedOperations: all closed operations with recomputed amounts
    /// and, when with_till is true, their till rows.
    /// </summary>
    public OperationHistoryModels FindLatestOperation(bool with_till)
    {
        OperationHistoryModels operationHistoryModels = new OperationHistoryModels();

        var operationList = new List<OperationHistoryModel>();
        var operationEntities = _operationHistoryRepo.Read().Where(x => x.status == OperationStatus.CLOSED);
        foreach (var operationEntity in operationEntities)
        {
            OperationHistoryModel operationHistoryModel = new OperationHistoryModel();
            operationHistoryModel.InitInhertedProperties(operationEntity);
            operationHistoryModel.amount = Sum(((OperationHistoryEntity)operationHistoryModel).id);
            if (with_till)
                operationHistoryModel.till = FindTills(operationHistoryModel).ToArray();
            operationList.Add(operationHistoryModel);
        }

        operationHistoryModels.operation = operationList.ToArray();

        return operationHistoryModels;
    }

    /// <summary>
    /// Reads the till rows whose operation_history_id column equals the operation id and wraps each
    /// one as a model, loading the user only for a positive user_id.
    /// </summary>
    public List<TillModel> FindTills(OperationHistoryModel operation)
    {
        var tillEntities = _tillRepo.Read("operation_history_id", ((OperationHistoryEntity)operation).id);
        List<TillModel> tillItems = new List<TillModel>();
        foreach (TillEntity tillEntity in tillEntities)
        {
            TillModel tillModel = new TillModel();
            tillModel.InitInhertedProperties((object)tillEntity);
            if (((TillEntity)tillModel).user_id > 0)
            {
                tillModel.user = _userService.Read(((TillEntity)tillModel).user_id);
            }

            tillItems.Add(tillModel);
        }

        return tillItems;
    }

    /// <summary>
    /// Selects only rows not already flagged is_delete and deletes each by id; one push follows,
    /// even when no row matched.
    /// </summary>
    public void DeleteTillByInvoiceId(int invoiceId)
    {
        var tills = _tillRepo.Select(x => x.invoice_id == invoiceId && !x.is_delete);
        foreach (TillEntity tillEntity in tills)
        {
            _tillRepo.Delete(tillEntity.id);
        }

        HubManager.PushOperation(this);
    }

    /// <summary>
    /// Returns the id held on the model after _tillRepo.Save has run.
    /// </summary>
    public int SaveTill(TillModel model)
    {
        _tillRepo.Save(model);
        return ((TillEntity)model).id;
    }

    /// <summary>
    /// Stamps the current time, then branches on action. DRAWER_OPEN only opens the drawer and
    /// returns 1 with nothing stored. An action not handled here returns 0 without storing or
    /// pushing.
    /// </summary>
    public int ProcessTill(TillModel m)
    {
        ((TillEntity)m).datetime = DateTime.Now;
        if (m.action == TillAction.DRAWER_OPEN)
        {
            OpenCashDrawer(m);
            return 1;
        }
        else if (m.action == TillAction.PAY_IN)
        {
            // Pay-ins are always stored as positive deposits: an amount of -20 becomes 20, while
            // 20 stays 20.
            if (((TillEntity)m).amount < decimal.Zero)
            {
                ((TillEntity)m).amount *= -1;
            }

            ((TillEntity)m).status = 1;
            ((TillEntity)m).type = TillType.DEPOSIT;
            if (!string.IsNullOrEmpty(((TillEntity)m).note))
            {
                // A non-empty note goes to the note service before the row is saved.
                _noteService.Process(((TillEntity)m).note, NoteType.NOTE);
            }

            int tillId = SaveTill(m);
            m.action_name = "PAY IN";
            PrintPayInPayOut(m);
            HubManager.PushOperation(this);
            return tillId;
        }
        else if (m.action == TillAction.PAY_OUT)
        {
            // Pay-outs are the mirror case and are always stored as negative: 20 becomes -20,
            // while -20 stays -20.
            if (((TillEntity)m).amount > decimal.Zero)
            {
                ((TillEntity)m).amount *= -1;
            }

            ((TillEntity)m).status = 1;
            ((TillEntity)m).type = TillType.PAY_OUT;
            if (!string.IsNullOrEmpty(((TillEntity)m).note))
            {
                _noteService.Process(((TillEntity)m).note, NoteType.NOTE);
            }

            int tillId = SaveTill(m);
            m.action_name = "PAY OUT";
            PrintPayInPayOut(m);
            HubManager.PushOperation(this);
            return tillId;
        }
        else if ((m.action == TillAction.DECLARATION))
        {
            // Declarations follow the pay-in rule, so the amount becomes positive, but they are
            // saved without printing a slip.
            if (((TillEntity)m).amount < decimal.Zero)
            {
                ((TillEntity)m).amount *= -1;
            }

            ((TillEntity)m).status = 1;
            ((TillEntity)m).type = TillType.DECLARATION;

            if (!string.IsNullOrEmpty(((TillEntity)m).note))
            {
                _noteService.Process(((TillEntity)m).note, NoteType.NOTE);
            }

            int tillId = SaveTill(m);
            HubManager.PushOperation(this);
            return tillId;
        }
        else if ((m.action == TillAction.VARIANCE))
        {
            // Variances also force a positive amount and print no slip.
            if (((TillEntity)m).amount < decimal.Zero)
            {
                ((TillEntity)m).amount *= -1;
            }

            ((TillEntity)m).status = 1;
            ((TillEntity)m).type = TillType.VARIANCE;

            if (!string.IsNullOrEmpty(((TillEntity)m).note))
            {
                _noteService.Process(((TillEntity)m).note, NoteType.NOTE);
            }

            int tillId = SaveTill(m);
            HubManager.PushOperation(this);
            return tillId;
        }
        else if (m.action == TillAction.initial_deposit || m.action == TillAction.invoice)
        {
            ((TillEntity)m).status = 1;
            // Initial deposits and invoice rows are saved with the sign they arrived with; only
            // the status is set, and no slip is printed.
            int tillId = SaveTill(m);
            HubManager.PushOperation(this);
            return tillId;
        }

        return 0;
    }

    /// <summary>
    /// Does nothing unless till_slip is enabled. Otherwise it loads the user onto the model and
    /// prints one slip per named receipt printer of the till's device, all from the same TillSlip
    /// with the current config.
    /// </summary>
    private void PrintPayInPayOut(TillModel m)
    {
        if (!AppDb.config.till_slip)
        {
            return;
        }

        m.user = _userService.Read(((TillEntity)m).user_id);
        
        TillSlip  printer = new TillSlip();
        printer.data = m;
        printer.cfg = _configService.Read();

        PrinterModels printerEntities = _printerService.FindReceiptPrinter(m.device_id);
        foreach (var printerEntity in printerEntities.printer)
        {
            if (!string.IsNullOrEmpty(printerEntity.printer_name))
            {
                printer.print(printerEntity.printer_name);
            }
        }
    }

    /// <summary>
    /// Passes the till total of an operation id to the repository; every shift amount in this class
    /// is computed through this method.
    /// </summary>
    public decimal Sum(int id)
    {
        return _tillRepo.Sum(id);
    }

    /// <summary>
    /// Adds till rows only while the latest shift is OPEN and the invoice has at least one cash
    /// payment. Example: an invoice paid once in cash and once by card yields one till row, built
    /// from the invoice, the open operation and the cash payment.
    /// </summary>
    public void CreateTillItem(Invoice invoice)
    {
        OperationHistoryModel operationHistory = FindLatestOperation();
        bool hasCashOut = invoice.payment.Any(x => x.payment_method.is_cash == true);
        // The single & evaluates both flags; with bool operands the result is the same as &&.
        if (operationHistory.status == OperationStatus.OPEN & hasCashOut == true)
        {
            List<TillModel> tillItems = new List<TillModel>();
            foreach (PaymentModel payment in invoice.payment.Where(x => x.payment_method.is_cash == true))
            {
                TillModel till = new TillModel(invoice, operationHistory, payment);
                tillItems.Add(till);
            }

            foreach (TillModel tillModel in tillItems)
            {
                ProcessTill(tillModel);
            }
        }
    }
}
