/*
 * Builds a sales report for a date range. Initialize parses the request's start and end times and
 * loads the items, payment methods and categories into fields. It also loads the closed, voided
 * and voided-item invoices for that window, plus the operation and its tills when an operation id
 * is given. Read then turns those fields into one MasterDataModel of totals, per-payment, per-user
 * and per-day figures. Read dereferences the fields with the null-forgiving operator, so
 * Initialize must run first. Read also writes subtotal, count and itemized values into the loaded
 * payment method and user models.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Printing;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Note;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Service.Implementation.User;
using Selroro.Server.Service.Implementation.Voucher;
using Category = Selroro.Server.Domain.Models.CategoryModel;
using PaymentModel = Selroro.Server.Domain.Models.PaymentMethodModel;

#endregion

namespace Selroro.Server.Service.Implementation.Sale {
public class SaleService {
    private readonly CategoryService _categoryService;
    private readonly ConfigService _configService;
    private readonly InvoiceService _invoiceService;
    private readonly ItemService _itemService;
    private readonly OperationHistoryRepo _operationHistoryRepo;
    private readonly PaymentMethodService _paymentMethodService;
    private readonly PrinterService _printerService;
    private readonly OperationManager _operationManager;
    private readonly ShiftReport _shiftReport;
    private readonly TableService _tableService;
    private readonly UserService _userService;
    private readonly VoucherService _voucherService;

    /// <summary>
    /// Holds closed invoices in the window that have a payment list. Read splits it by
    /// is_sales_exclusive into the regular closed list and the FOC list.
    /// </summary>
    private List<Selroro.Server.Domain.Entities.Invoice>? _paidInvoices;
    private List<Selroro.Server.Domain.Entities.Invoice>? _voidedInvoices;
    private List<Selroro.Server.Domain.Entities.Invoice>? _voidedInvoicesWithDeletedItems;
    private List<ItemModel>? _itemModels;
    private List<PaymentModel>? _paymentMethodModels;
    private List<Category>? _categoryModels;
    private List<TillModel>? _tillModels;
    private OperationHistoryModel? _operationHistoryModel;

    private DateTime _datetimeStart;

    private DateTime _datetimeEnd;

    public SaleService(InvoiceService invoiceService, CategoryService categoryService, ItemService itemService, NoteService noteService,
        PaymentMethodService paymentMethodService, ConfigService configService, OperationHistoryRepo operationHistoryRepo,
        PrinterService printerService, ShiftReport shiftReport, TillRepo tillRepo, TableService tableService, UserService userService, VoucherService voucherService, RawPrinterHelper rawPrinterHelper, OperationManager operationManager) {
        _invoiceService = invoiceService;
        _categoryService = categoryService;
        _itemService = itemService;
        _paymentMethodService = paymentMethodService;
        _configService = configService; 
        _operationHistoryRepo = operationHistoryRepo;
        _printerService = printerService;
        _shiftReport = shiftReport;
        _tableService = tableService;
        _userService = userService;
        _voucherService = voucherService;
        _operationManager = operationManager;
    }

    /// <summary>
    /// Returns the same instance so a call can chain straight into Read. With operationId 0 the
    /// operation and till fields are left as they were, which is null on a fresh instance.
    /// </summary>
    public SaleService Initialize(RequestBase req, bool all = false, bool isDelete = false, int operationId = 0) {
        _itemModels = _itemService.ReadNoCache().item.ToList();
        _paymentMethodModels = _paymentMethodService.Read(true, false).payment_method.ToList();
        _categoryModels = _categoryService.Read(true).category.ToList();
        
        // Convert.ToDateTime parses with the current culture, and a null value yields
        // DateTime.MinValue.
        _datetimeStart = Convert.ToDateTime(req.datetime_start);
        _datetimeEnd = Convert.ToDateTime(req.datetime_end);

        // Dropping invoices with a null payment list lets every later SelectMany over payment run
        // without null checks.
        _paidInvoices = _invoiceService.Read(_datetimeStart, _datetimeEnd, InvoiceStatus.closed, false, false, true).Where(x => x.payment != null)
            .ToList();

        _voidedInvoices = _invoiceService.ReadVoidInvoices(_datetimeStart, _datetimeEnd, false, true, true);
        _voidedInvoicesWithDeletedItems = _invoiceService.ReadWithVoidedItemized(_datetimeStart, _datetimeEnd, false, false, true);

        if (operationId != 0) {
            _operationHistoryModel = _operationManager.FindOperationById(operationId);
            _tillModels = _operationManager.FindTills(_operationHistoryModel);
        }

        return this;
    }

    public MasterDataModel Read() {
        var model = new MasterDataModel();

        model.voucher = _voucherService.Read().voucher;
        
        // Regular sales exclude sales-exclusive invoices. Those invoices are reported separately
        // as invoice_foc.
        model.invoice_close = _paidInvoices!.Where(x => !x.is_sales_exclusive).ToList();
        
        model.invoice_void = _voidedInvoices!.Where(x => !x.is_sales_exclusive).ToList();
      
        model.invoice_foc = _paidInvoices!.Where(x => x.is_sales_exclusive).ToList();   
        model.invoice_with_void_item = _voidedInvoicesWithDeletedItems!;

        var total = model.invoice_close.Sum(x => x.grand_total);

        model.payment = _paymentMethodModels!;

        // This list is used only for the FOC payment breakdown below, and only when
        // report_shift_topup_sales_report is on.
        var paymentMethodModels = _paymentMethodService.Read(true, true).payment_method.ToList();
        var cleansedPaymentList = new List<PaymentModel>();
        var focPaymentList = new List<PaymentModel>();

        // Each method's subtotal is the sum of tender minus change, so tender 50 with change 12.5
        // adds 37.5. By default this counts payments on all paid invoices, FOC included. With the
        // top-up flag it counts only regular closed invoices. Methods whose subtotal is not above
        // zero are left out of model.payment.
        foreach (var pay in model.payment) {
            var payments = _paidInvoices?.SelectMany(x => x?.payment!)
                .Where(x => x.payment_method_id == pay.id);

            if (AppDb.config.report_shift_topup_sales_report) {
                payments = model.invoice_close.SelectMany(x => x?.payment!)
                    .Where(x => x.payment_method_id == pay.id);
            }
            pay.subtotal = payments?.Sum(x => x.tender_amount - x.change_amount) ?? 0;
            pay.count = payments?.Count() ?? 0;

            if (pay.subtotal! > 0) {
                cleansedPaymentList.Add(pay);
            }
        }

        // When the flag is off, foc_payment stays an empty list.
        if (AppDb.config.report_shift_topup_sales_report) {
            foreach (var pay in paymentMethodModels) {
                var payments = model.invoice_foc?.SelectMany(x => x?.payment!)
                    .Where(x => x.payment_method_id == pay.id);

                pay.subtotal = payments?.Sum(x => x.tender_amount - x.change_amount) ?? 0;
                pay.count = payments?.Count() ?? 0;

                if (pay.subtotal! > 0) {
                    focPaymentList.Add(pay);
                }
            }  
        }
        model.foc_payment = focPaymentList;
        model.payment = cleansedPaymentList;

        _itemService.Sort(_itemModels!, _paidInvoices);
        _itemService.Assign(_itemModels!, _paidInvoices!, _voidedInvoices!);
        model.item = _itemModels!;
        
        model.config = _configService.Read(false);
        model.datetime_start = _datetimeStart.ToString("yyyy-MM-dd HH:mm:ss");
        model.datetime_end = _datetimeEnd.ToString("yyyy-MM-dd HH:mm:ss");

        // The total passed here is the grand_total sum over regular closed invoices only.
        _categoryService.Assign(_categoryModels!, _itemModels!, total);
        model.category = _categoryModels!;

        model.operation = _operationHistoryModel;
        model.till = _tillModels;

        // Both balance fields hold the same sum of deduction_balance.
        model.balance_deduction_total = model.invoice_close.Sum(x => x.deduction_balance);
        model.total_deducted_credit = model.invoice_close.Sum(x => x.deduction_balance);
        model.total_rewarded_credit = model.invoice_close.Sum(x => x.rewarded_credit);

        model.sale = model.invoice_close.Sum(x => x.grand_total);
        
        // Gross adds back header discount, the absolute rounding and the coupon deduction, and
        // removes tax. It then adds line-level discounts from lines with a positive pre-discount
        // subtotal. Example: grand_total 106, discount 10, rounding -0.02, tax 6 and coupon 0 give
        // 110.02. A line going from 20 to 18 adds 2, for 112.02.
        model.gross_sale = model.invoice_close.Sum(x => x.grand_total + x.discount_amount + Math.Abs(x.rounding) - x.tax +
                                                        x.deduction_coupon) +
                           model.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0)
                               .Sum(x => x.subtotal_before_discount - x.subtotal);

        // Weighed items are costed by weight, all others by quantity, times the item's cost.
        model.cost = model.invoice_close.SelectMany(x => x.invoice_line)
            .Sum(x => x.item.type == ItemType.weighed_item ? x.weight * x.item.cost : x.quantity * x.item.cost);

        // Rounding is to two places with midpoints away from zero, so 12.345 becomes 12.35.
        model.cost = Math.Round(model.cost, 2, MidpointRounding.AwayFromZero);

        model.net_sale = model.invoice_close.Sum(x => x.grand_total - x.tax);
        
        // If no invoice records pax, the number of regular closed invoices is used instead. For
        // example, three invoices with pax 0 give pax 3.
        model.pax = model.invoice_close.Sum(x => x.pax);
        model.pax = model.pax == 0 ? model.invoice_close.Count : model.pax;

        // The pax guard keeps the per-pax figures from dividing by zero. When pax is zero they
        // keep their default.
        if (model.pax > 0) {
            model.sale_per_pax = Math.Round(model.sale / model.pax, 2, MidpointRounding.AwayFromZero);
        }

        if (model.pax > 0) {
            model.net_sale_per_pax = Math.Round(model.net_sale / model.pax, 2, MidpointRounding.AwayFromZero);
        }

        if (model.invoice_close.Count <= 0) {
            model.average_item_per_transaction = 0;
            model.average_sale_per_transaction = 0;
        }
        else {
            // Both averages divide by the count of retail invoices only. The item average sums
            // lines of retail invoices, but the sale average sums grand_total over every regular
            // closed invoice. Example: 4 invoices totalling 200, of which 2 are retail, give 100.
            var count = (decimal) model.invoice_close.Where(x => x.type == InvoiceType.retail).Count();

            var averageItemPerTransaction = 0.0m;

            if (count > 0) {
                averageItemPerTransaction = model.invoice_close.Where(x => x.type == InvoiceType.retail)
                    .SelectMany(x => x.invoice_line)
                    .Sum(x => x.item.type == ItemType.weighed_item ? x.weight : x.quantity) / count;
            }

            model.average_item_per_transaction = Math.Round(averageItemPerTransaction, 2, MidpointRounding.AwayFromZero);

            var averageSalePerTransaction = 0.0m;

            if (count > 0) {
                averageSalePerTransaction = model.invoice_close.Sum(x => x.grand_total) / count;
            }

            model.average_sale_per_transaction = Math.Round(averageSalePerTransaction, 2, MidpointRounding.AwayFromZero);
        }

        // Net profit subtracts the rounded cost from the unrounded net sale.
        model.net_profit = model.net_sale - model.cost;

        // Discount uses the same two parts that gross_sale adds back: header discount_amount plus
        // line pre-discount differences.
        model.discount = model.invoice_close.Sum(x => x.discount_amount) +
                         model.invoice_close.SelectMany(x => x.invoice_line).Where(x => x.subtotal_before_discount > 0)
                             .Sum(x => x.subtotal_before_discount - x.subtotal);

        // Each user gets the itemized entries from regular closed invoices whose
        // invoice_itemized_user list contains the user's id. An entry shared by several users
        // appears under each of them.
        model.user = _userService.Read(false).user.ToList();
        foreach (var user in model.user) {
            user.itemized = model.invoice_close.SelectMany(x => x.invoice_line.SelectMany(y => y.invoice_itemized))
                .Where(x => x.invoice_itemized_user.Any(y => y?.user_id == user.id)).ToList();

            foreach (var i in user.itemized) {
                // Each entry came from invoice_close, so this check succeeds and FirstOrDefault
                // finds the owning invoice. The entry is then tagged with that invoice's ref_id
                // and with the item of the line holding it.
                if (model.invoice_close.Any(x => x.invoice_line.Any(y => y.invoice_itemized.Any(z => z.id == i.id)))) {
                    var invoiceItemized = model.invoice_close.FirstOrDefault(x => x
                        .invoice_line.Any(y => y.invoice_itemized.Any(z => z.id == i.id)));

                    i.invoice_ref_id = invoiceItemized?.ref_id;
                    
                    if (invoiceItemized.invoice_line.Any(x => x.invoice_itemized.Any(y => y.id == i.id))) {
                        i.item = invoiceItemized.invoice_line.FirstOrDefault(x => x.invoice_itemized.Any(y => y.id == i.id))
                            .item;
                    }
                }
            }
        }

        //Fill daily report
        var startDate        = _datetimeStart;
        var endDate          = _datetimeEnd;
        var dateList         = new List<DateTime>();
        var numberOfDays     = 0;

        // Steps by whole days from the start until the calendar date passes the end date. Each
        // entry keeps the start's time of day, but only .Date is compared later. A start at 22:00
        // on day 1 and an end at 02:00 on day 3 give three days.
        while (startDate.AddDays(numberOfDays).Date <= endDate.Date) {
            var date = startDate.AddDays(numberOfDays);
            dateList.Add(date);
            numberOfDays++;
        }

        var dailyModels = new List<DailyDataModel>();

        foreach (var d in dateList) {
            var daily = new DailyDataModel();
            // The label uses culture-dependent month and weekday names.
            daily.date = d.ToString("yy-MMM-dd ddd");

            var payments = new List<LabelDataModel>();

            // Unlike model.payment, the daily breakdown lists every loaded payment method,
            // including those with zero. It sums only regular closed invoices closed on that date.
            foreach  (var pay in _paymentMethodModels) {
                var payment = new LabelDataModel();
                payment.data = model?.invoice_close?.Where(x => x.datetime_close.Date == d.Date)
                    .SelectMany(x => x.payment!)
                    .Where(x => x.payment_method_id == pay.id).Sum(x => x.tender_amount - x.change_amount) ?? 0;
                payment.label = pay.name;
                
                payments.Add(payment);
            }

            // Same discount formula as model.discount, limited to invoices closed on this date and
            // rounded to two places.
            daily.discount =
                Math.Round(
                    model.invoice_close.Where(x => x.datetime_close.Date == d.Date)
                        .Sum(x => x.discount_amount)
                    + model.invoice_close
                        .Where(x => x.datetime_close.Date == d.Date)
                        .SelectMany(x => x.invoice_line)
                        .Where(x => x.subtotal_before_discount > 0)
                        .Sum(x => x.subtotal_before_discount - x.subtotal)
                    , 2, MidpointRounding.AwayFromZero);
            daily.payment    = payments;
            daily.invoice_close = model.invoice_close.Where(x => x.datetime_close.Date == d.Date).ToList();
            // Voided invoices are placed by their datetime_close date.
            daily.invoice_void =
                model.invoice_void.Where(x => x.datetime_close.Date == d.Date).ToList();
            // Daily gross is grand_total plus absolute rounding for the day, plus the day's
            // discount. Unlike gross_sale, it does not subtract tax or add coupon deductions.
            daily.gross = model.invoice_close.Where(x => x.datetime_close.Date == d.Date)
                              .Sum(x => x.grand_total + Math.Abs(x.rounding)) + daily.discount;
            daily.nett = model.invoice_close.Where(x => x.datetime_close.Date == d.Date)
                .Sum(x => x.grand_total - x.tax);

            dailyModels.Add(daily);
        }

        model.daily = dailyModels;

        return model;
    }
}
}
