/*
 * Reads invoices from the repo and fills each with lines from InvoiceLineService, discounts from
 * InvoiceDiscountService, and payments with their methods. Writes save the invoice row first, then
 * its lines, discounts and payments. Compare and Merge weigh a device's copy against the stored
 * one. The timestamp methods let a writer check that the stored invoice has not moved on since it
 * was read. Calculate works out the totals from the lines and AppDb.config. The reward methods
 * start from the grand total that Calculate sets, so they belong after it.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Discount;

namespace Selroro.Server.Service.Implementation.Invoice;
using Invoice = Selroro.Server.Domain.Entities.Invoice;

/// <summary>
/// Reads, writes and calculates invoices; the lines are InvoiceLineService's.
/// </summary>
public class InvoiceService
{
    private readonly InvoiceRepo _invoiceRepo;
    private readonly InvoiceLineRepo _invoiceLineRepo;
    private readonly InvoiceItemizedRepo _invoiceItemizedRepo;
    private readonly InvoiceComboItemizedRepo _invoiceComboItemizedRepo;
    private readonly PaymentRepo _paymentRepo;
    private readonly PaymentMethodRepo _paymentMethodRepo;
    private readonly InvoiceLineService _invoiceLineService;
    private readonly InvoiceDiscountService _invoiceDiscountService;

    public InvoiceService(InvoiceRepo invoiceRepo, InvoiceLineRepo invoiceLineRepo, InvoiceItemizedRepo invoiceItemizedRepo,
        InvoiceComboItemizedRepo invoiceComboItemizedRepo, PaymentRepo paymentRepo, PaymentMethodRepo paymentMethodRepo,
        InvoiceLineService invoiceLineService, InvoiceDiscountService invoiceDiscountService)
    {
        _invoiceRepo = invoiceRepo;
        _invoiceLineRepo = invoiceLineRepo;
        _invoiceItemizedRepo = invoiceItemizedRepo;
        _invoiceComboItemizedRepo = invoiceComboItemizedRepo;
        _paymentRepo = paymentRepo;
        _paymentMethodRepo = paymentMethodRepo;
        _invoiceLineService = invoiceLineService;
        _invoiceDiscountService = invoiceDiscountService;
    }

    #region Read

    /// <summary>
    /// An unknown id gives an empty Invoice rather than null, so callers see id 0.
    /// </summary>
    public Invoice Read(int id, bool all = false)
    {
        var invoice = _invoiceRepo.Read(id);
        if (invoice == null) { return new Invoice(); }
        return Reader(new List<Invoice> { invoice }, all)[0];
    }

    public InvoiceModels Read()
    {
        return Models(Reader(_invoiceRepo.Select(x => x.status == InvoiceStatus.Pending && x.is_delete == false)));
    }

    /// <summary>
    /// Words are split on spaces with empty entries dropped. DistinctBy keeps one invoice per id
    /// when the search returns it more than once.
    /// </summary>
    public InvoiceModels Read(string search)
    {
        return Models(Reader(_invoiceRepo.Search(search.Split(' ', StringSplitOptions.RemoveEmptyEntries)).DistinctBy(x => x.id).ToList()));
    }

    public InvoiceModels Read(DateTime date, bool all)
    {
        return Models(Reader(_invoiceRepo.ReadByDate(date, all)));
    }

    public InvoiceModels Read(int start, int take, string order_by, string order, bool all, bool is_delete)
    {
        // count_all is the repo's Count, not the length of the page.
        return Models(Reader(_invoiceRepo.Read(start, take, order_by, order, all, is_delete)), _invoiceRepo.Count());
    }

    /// <summary>
    /// A page of the paid invoices, the latest first.
    /// </summary>
    public InvoiceModels Read(int page, int take)
    {
        // The status and deletion filter is raw SQL, handed to Page.
        var where = $"status = {(int)InvoiceStatus.Paid} AND is_delete = 0";
        return Page(where, page, take);
    }

    public InvoiceModels Read(int page, int take, int tag)
    {
        var where = $"status = {(int)InvoiceStatus.Paid} AND is_delete = 0 AND tag_id = {tag}";
        return Page(where, page, take);
    }

    private InvoiceModels Page(string where, int page, int take)
    {
        // Pages start at 0: page 2 with take 20 skips 40 rows and returns rows 41 to 60 by id,
        // newest first. The count runs the same filter without the limit.
        var list = _invoiceRepo.Select($"{where} ORDER BY id DESC LIMIT {take} OFFSET {page * take}");
        return Models(Reader(list), _invoiceRepo.Select(where).Count);
    }

    /// <summary>
    /// The invoices of a period: closed (paid) ones by their closing time, the others by their opening time.
    /// </summary>
    public List<Invoice> Read(DateTime start, DateTime end, InvoiceStatus status, bool all, bool is_delete, bool with_item)
    {
        // closed selects Paid invoices by datetime_close; any other status selects by
        // datetime_open. Both ends of the range are inclusive.
        var list = status == InvoiceStatus.closed
            ? _invoiceRepo.Select(x => x.status == InvoiceStatus.Paid && x.datetime_close >= start && x.datetime_close <= end)
            : _invoiceRepo.Select(x => x.status == status && x.datetime_open >= start && x.datetime_open <= end);
        // With all set, deleted and live invoices are both kept; otherwise only those whose
        // is_delete equals the argument.
        if (!all) { list = list.Where(x => x.is_delete == is_delete).ToList(); }
        return Reader(list, false, false, with_item);
    }

    public List<Invoice> ReadVoidInvoices(DateTime start, DateTime end, bool all, bool is_delete, bool with_item)
    {
        var list = _invoiceRepo.Select(x => x.status == InvoiceStatus.Void && x.datetime_open >= start && x.datetime_open <= end);
        if (!all) { list = list.Where(x => x.is_delete == is_delete).ToList(); }
        // Unlike the other period reads, this passes all = true down to the line reading.
        return Reader(list, true, false, with_item);
    }

    /// <summary>
    /// The paid invoices of a period that had items taken off, with those lines only.
    /// </summary>
    public List<Invoice> ReadWithVoidedItemized(DateTime start, DateTime end, bool all, bool is_delete, bool with_item)
    {
        var list = _invoiceRepo.Select(x => x.status == InvoiceStatus.Paid && x.datetime_close >= start && x.datetime_close <= end);
        if (!all) { list = list.Where(x => x.is_delete == is_delete).ToList(); }
        // Each invoice starts with an empty line list, so the Count test below counts only the
        // lines Assign adds when Reader runs with is_delete set. Invoices left with no lines are
        // dropped.
        foreach (var inv in list) { inv.invoice_line = new List<InvoiceLine>(); }
        return Reader(list, false, true, with_item).Where(x => x.invoice_line.Count > 0).ToList();
    }

    public List<Invoice> ReadAllKitchenInvoices()
    {
        return Reader(_invoiceRepo.Select(x => x.status == InvoiceStatus.Pending && x.is_delete == false));
    }

    public List<Invoice> ReadKitchenInvoices(List<int> ids)
    {
        // Null or empty ids return an empty list without a query.
        if (ids == null || ids.Count < 1) { return new List<Invoice>(); }
        return Reader(_invoiceRepo.Read("id", string.Join(",", ids)));
    }

    public InvoiceLine FindInvoiceLine(InvoiceItemizedModel itemized)
    {
        // The itemized row is found by guid, then its line. A missing row or line gives a new,
        // empty InvoiceLine instead of null.
        var e = _invoiceItemizedRepo.Select(x => x.guid == itemized.guid).FirstOrDefault();
        return e == null ? new InvoiceLine() : _invoiceLineRepo.Read(e.invoice_line_id) ?? new InvoiceLine();
    }

    public InvoiceLine FindInvoiceLine(InvoiceComboItemizedModel itemized)
    {
        var e = _invoiceComboItemizedRepo.Select(x => x.guid == itemized.guid).FirstOrDefault();
        return e == null ? new InvoiceLine() : _invoiceLineRepo.Read(e.invoice_line_id) ?? new InvoiceLine();
    }

    public bool Exist(int id, bool all = false)
    {
        return _invoiceRepo.Exist(id, all);
    }

    private List<Invoice> Reader(List<Invoice> inv_lst, bool all = false, bool is_delete = false, bool with_item = true)
    {
        // Null or empty input gives a new empty list; otherwise the same invoice objects are
        // filled in place and returned.
        if (inv_lst == null || inv_lst.Count < 1) { return new List<Invoice>(); }

        foreach (var inv in inv_lst)
        {
            // The stored invoice_timestamp is copied into timestamp, which ValidateTimestamp
            // compares later. A null line list becomes empty before lines are assigned.
            inv.timestamp = (int)inv.invoice_timestamp;
            inv.invoice_line ??= new List<InvoiceLine>();
        }
        _invoiceLineService.Assign(inv_lst, all, is_delete, with_item);
        _invoiceDiscountService.Assign(inv_lst);
        AssignPayment(inv_lst);
        return inv_lst;
    }

    private void AssignPayment(List<Invoice> inv_lst)
    {
        // All payments of all the invoices come in one read. Invoices with none keep their payment
        // value as it was.
        var e_lst = _paymentRepo.Read("invoice_id", string.Join(",", inv_lst.Select(x => x.id)));
        // Payment methods are cached by id for this call, so each method row is read once however
        // many payments use it.
        var methods = new Dictionary<int, PaymentMethodModel>();
        foreach (var inv in inv_lst.Where(inv => e_lst.Any(x => x.invoice_id == inv.id)))
        {
            inv.payment = new List<PaymentModel>();
            foreach (var e in e_lst.Where(x => x.invoice_id == inv.id))
            {
                var m = new PaymentModel();
                m.InitInhertedProperties(e);
                if (!methods.ContainsKey(m.payment_method_id))
                {
                    var method = new PaymentMethodModel();
                    method.InitInhertedProperties(_paymentMethodRepo.Read(m.payment_method_id));
                    methods[m.payment_method_id] = method;
                }
                m.payment_method = methods[m.payment_method_id];
                inv.payment.Add(m);
            }
        }
    }

    private static InvoiceModels Models(List<Invoice> list, long count_all = -1)
    {
        // A negative count_all, the default, means the list length is used.
        return new InvoiceModels { invoice = list.ToArray(), count_all = count_all < 0 ? list.Count : count_all };
    }

    #endregion

    #region Write

    public void Create(Invoice invoice)
    {
        // A new invoice with no opening time gets the current time.
        if (invoice.datetime_open == default) { invoice.datetime_open = DateTime.Now; }
        // Close runs before the save, so a payment action is stored as Paid with its closing time.
        // SavePayment, which only writes for Paid invoices, then stores the payments.
        Close(invoice);
        // The stored timestamp takes the invoice's timestamp, or 0 when that is null.
        invoice.invoice_timestamp = invoice.timestamp ?? 0;
        _invoiceRepo.Save(invoice);
        // Runs after the row save and copies the invoice's id into every line, so the line save
        // writes them under that id.
        Lines(invoice);
        _invoiceLineService.Save(invoice);
        _invoiceDiscountService.Save(invoice);
        SavePayment(invoice);
    }

    /// <summary>
    /// Writes the invoice and its lines; the snapshot (from Compare) names the lines and items taken off.
    /// </summary>
    public void Update(Invoice invoice, Invoice snap)
    {
        Close(invoice);
        invoice.invoice_timestamp = invoice.timestamp ?? 0;
        _invoiceRepo.Save(invoice);
        Lines(invoice);
        _invoiceLineService.Save(invoice);
        // After the kept and new lines are saved, the lines and items the snapshot marks as taken
        // off are deleted.
        _invoiceLineService.Delete(snap);
        _invoiceDiscountService.Save(invoice);
        SavePayment(invoice);
    }

    /// <summary>
    /// Voids the invoice: the row stays, marked void and deleted, with its lines and payments taken off.
    /// </summary>
    public void Delete(Invoice snap, Etc etc)
    {
        // When no stored row exists nothing happens, and the payments are left alone too.
        var row = _invoiceRepo.Read(snap.id);
        if (row == null) { return; }
        row.status = InvoiceStatus.Void;
        row.is_delete = true;
        // A null etc keeps the stored value.
        row.etc = etc ?? row.etc;
        _invoiceRepo.Save(row);
        // The snapshot is updated as well, so the caller sees the void state.
        snap.status = row.status;
        snap.is_delete = true;

        // Every snapshot line is marked Deleted before the line service deletes them.
        foreach (var line in snap.invoice_line) { line.state = ObjectState.Deleted; }
        _invoiceLineService.Delete(snap);
        foreach (var p in _paymentRepo.Read("invoice_id", snap.id))
        {
            _paymentRepo.Delete(p.id, false, DateTime.Now);
        }
    }

    public TransactionModel UpdateTag(TransactionModel m)
    {
        var ids = m.invoice_id_list ?? new List<int>();
        // Only live invoices carrying the from tag are candidates. A null id list counts as empty.
        var list = _invoiceRepo.Select(x => x.tag_id == m.with_tag && x.is_delete == false);
        // INCLUSIVE keeps only the listed ids, EXCLUSIVE keeps all but them, and any other type
        // keeps every candidate. With no ids, INCLUSIVE changes nothing and EXCLUSIVE retags all
        // of them.
        switch (m.invoice_applying_type)
        {
            case ApplyingType.INCLUSIVE:
                list = list.Where(x => ids.Contains(x.id)).ToList();
                break;
            case ApplyingType.EXCLUSIVE:
                list = list.Where(x => !ids.Contains(x.id)).ToList();
                break;
        }
        foreach (var inv in list)
        {
            // Each invoice gets its own update, touching tag_id alone.
            _invoiceRepo.UpdateOnly(set: () => new Invoice { tag_id = m.to_tag }, where: x => x.id == inv.id);
        }
        return m;
    }

    private void Close(Invoice invoice)
    {
        // Only the Payment and Payment_Worker actions close an invoice. Each Create or Update with
        // such an action stamps a fresh datetime_close.
        if (invoice.action != InvoiceAction.Payment && invoice.action != InvoiceAction.Payment_Worker) { return; }
        invoice.status = InvoiceStatus.Paid;
        invoice.datetime_close = DateTime.Now;
    }

    private static void Lines(Invoice invoice)
    {
        if (invoice.invoice_line == null) { return; }
        foreach (var line in invoice.invoice_line) { line.invoice_id = invoice.id; }
    }

    private void SavePayment(Invoice invoice)
    {
        // Payments are written only for Paid invoices that carry a payment list.
        if (invoice.status != InvoiceStatus.Paid || invoice.payment == null) { return; }
        foreach (var p in invoice.payment)
        {
            p.invoice_id = invoice.id;
            // A zero payment_method_id is filled in from the attached method when there is one.
            if (p.payment_method_id == 0 && p.payment_method != null) { p.payment_method_id = p.payment_method.id; }
            _paymentRepo.Save(p);
        }
    }

    #endregion

    #region Order

    public void Repiar(Invoice invoice)
    {
        _invoiceLineService.Repair(invoice);
    }

    public void Pending(Invoice invoice)
    {
        _invoiceLineService.Pending(invoice);
    }

    public Invoice Compare(Invoice invoice, ObjectState state)
    {
        // The snapshot is a new Invoice built from the given one, which the line service then
        // marks with the state.
        var snap = new Invoice(invoice);
        _invoiceLineService.Compare(snap, state);
        return snap;
    }

    /// <summary>
    /// A copy of the invoice whose lines and items say what changed against the stored invoice.
    /// </summary>
    public Invoice Compare(Invoice invoice)
    {
        // An unsaved invoice (id 0) is compared as wholly Added; a saved one is compared against
        // its stored copy from Read.
        if (invoice.id == 0) { return Compare(invoice, ObjectState.Added); }
        var invoice_db = Read(invoice.id, false);
        var snap = _invoiceLineService.Compare(invoice_db, invoice);
        snap.state = ObjectState.Modified;
        return snap;
    }

    /// <summary>
    /// Takes the new items of an invoice that was sent on an older copy into the stored invoice.
    /// </summary>
    public Invoice Merge(Invoice invoice)
    {
        // The stored invoice becomes the result. The line service merges the device's lines into
        // it, then the device, user and print choices are copied over and the action is set to
        // Merge.
        var invoice_db = Read(invoice.id, false);
        _invoiceLineService.Merge(invoice_db, invoice);
        Transfuse(invoice, invoice_db);
        invoice_db.action = InvoiceAction.Merge;
        return invoice_db;
    }

    public Invoice Combine(List<Invoice> invoices, Invoice invoice)
    {
        // The lines of all the invoices are flattened into one list for the line service to
        // combine into the target invoice.
        return _invoiceLineService.Combine(invoices.SelectMany(x => x.invoice_line).ToList(), invoice);
    }

    public void Seperate(Invoice invoice)
    {
        _invoiceLineService.Seperate(invoice);
    }

    public void StripId(Invoice invoice)
    {
        invoice.id = 0;
        _invoiceLineService.StripId(invoice);
    }

    /// <summary>
    /// Hands what the device asked for (who, where and the printing choices) on to the stored invoice.
    /// </summary>
    public void Transfuse(Invoice from, Invoice to)
    {
        to.device_id = from.device_id;
        to.device_uuid = from.device_uuid;
        to.user_id = from.user_id;
        to.receipt_print_override = from.receipt_print_override;
        to.receipt_override_printer_name = from.receipt_override_printer_name;
        to.kitchen_print_override = from.kitchen_print_override;
        to.order_list_override_printer_name = from.order_list_override_printer_name;
    }

    public void AttachTimestamp(Invoice invoice)
    {
        // Sets timestamp to 1; nothing is written to the store here.
        invoice.timestamp = 1;
    }

    public bool ValidateTimestamp(Invoice invoice)
    {
        var row = _invoiceRepo.Read(invoice.id);
        // True only when the row exists and its stored timestamp equals the invoice's, with a null
        // timestamp counting as 0. A stored 3 against 3 passes; against 2 it fails, because
        // another save has moved it on.
        return row != null && row.invoice_timestamp == (invoice.timestamp ?? 0);
    }

    public void UpdateTimestamp(Invoice invoice)
    {
        // Adds 1, with null counting as 0, so 3 becomes 4. Only the invoice_timestamp column is
        // written, and the value is taken into a local long for the update expression.
        invoice.timestamp = (invoice.timestamp ?? 0) + 1;
        long ts = invoice.timestamp.Value;
        _invoiceRepo.UpdateOnly(set: () => new Invoice { invoice_timestamp = ts }, where: x => x.id == invoice.id);
    }

    #endregion

    #region Calculate

    /// <summary>
    /// Totals of an invoice: the lines, then the invoice discount and the discount list, the service charge
    /// (on what is not taken out), the tax (inclusive or added), the deductions, the rounding and the tip.
    /// </summary>
    public void Calculate(Invoice invoice)
    {
        var config = AppDb.config;
        invoice.invoice_line ??= new List<InvoiceLine>();
        // Lines are totalled first, and their results feed subtotal and subtotal_without_takeout.
        _invoiceLineService.Calculate(invoice);
        var subtotal = invoice.subtotal;
        invoice.subtotal_without_takeout = invoice.invoice_line.Sum(x => x.subtotal_without_takeout);

        // A percentage discount is rounded to cents, a fixed one is capped at the subtotal, and
        // other types give 0. For example, 10 percent on 100 gives 10.
        if (invoice.discount_type == CalcType.Percentage)
            invoice.discount_amount = Round(subtotal * invoice.discount / 100);
        else if (invoice.discount_type == CalcType.FixedAmount)
            invoice.discount_amount = Math.Min(invoice.discount, subtotal);
        else
            invoice.discount_amount = 0;
        // Net is what the later steps work on. Continuing the example, 100 less a package
        // deduction of 0 and the discount of 10 is 90.
        var net = subtotal - invoice.deduction_package - invoice.discount_amount;

        decimal coupon = 0;
        if (invoice.discount_list != null)
        {
            // List discounts apply in order to what is left. A 10 percent coupon on 90 gives 9 and
            // leaves 81. Each discount, fixed or percentage, is capped at the remaining net, and
            // their sum becomes deduction_coupon.
            foreach (var d in invoice.discount_list)
            {
                if (d.discount_calc_type == CalcType.Percentage)
                    d.discount_amount = Round(net * d.discount_percent / 100);
                d.discount_amount = Math.Min(d.discount_amount, net);
                net -= d.discount_amount;
                coupon += d.discount_amount;
            }
        }
        invoice.deduction_coupon = coupon;

        // The service charge applies to the share of net that came from lines not taken out. With
        // 50 of a 100 subtotal eligible, a net of 81 gives 40.5. A zero subtotal gives 0 and
        // avoids dividing by zero.
        invoice.subtotal_applicable_service_charge = subtotal == 0 ? 0 : Round(net * invoice.subtotal_without_takeout / subtotal);
        // At a 10 percent rate, 40.5 gives 4.05. The charge is 0 when the setting is off.
        invoice.service_charge = config.service_charge ? Round(invoice.subtotal_applicable_service_charge * config.service_charge_rate / 100) : 0;

        // The tax base is net alone when tax_without_service_charge is set, otherwise net plus the
        // service charge: 81 + 4.05 = 85.05.
        var taxable = config.tax_without_service_charge ? net : net + invoice.service_charge;
        // tax_method counts as inclusive when it reads inclusive, trimmed and in any letter case.
        // Anything else, null included, means tax is added.
        var inclusive = string.Equals(config.tax_method?.Trim(), "inclusive", StringComparison.OrdinalIgnoreCase);
        // Inclusive tax is the part already inside the base: 106 at 6 percent holds 106 × 6 / 106
        // = 6. Added tax is the base times the rate, so 85.05 at 6 percent gives 5.103, rounded to
        // 5.10.
        if (!config.tax)
            invoice.tax = 0;
        else if (inclusive)
            invoice.tax = Round(taxable * config.tax_rate / (100 + config.tax_rate));
        else
            invoice.tax = Round(taxable * config.tax_rate / 100);

        // Inclusive tax is not added again. The example total is 81 + 4.05 + 5.10 = 90.15.
        var total = net + invoice.service_charge + (inclusive ? 0 : invoice.tax);
        // The delivery charge is added only for delivery invoices.
        if (invoice.type == InvoiceType.Delivery)
            total += invoice.delivery_charge;
        // Balance and voucher deductions come off after tax and service charge, so they lower
        // neither of them.
        total -= invoice.deduction_balance + invoice.deduction_voucher;

        invoice.rounding = Rounding(invoice, total, config);
        // The tip is added after rounding and is never rounded.
        invoice.grand_total = total + invoice.rounding + invoice.tip;
    }

    /// <summary>
    /// What the total moves by to land on the rounding base (up, to the nearest or down); a payment with no cash
    /// in it is not rounded unless the setting says so.
    /// </summary>
    private static decimal Rounding(Invoice invoice, decimal total, ConfigModel config)
    {
        // A rounding base of 0 or less turns rounding off.
        if (config.rounding_base <= 0) { return 0; }
        // When payments exist and none uses a method marked is_cash, rounding is skipped unless
        // rounding_cashless is on. With no payments yet, rounding applies.
        if (!config.rounding_cashless && invoice.payment != null && invoice.payment.Count > 0
            && !invoice.payment.Any(x => x.payment_method != null && x.payment_method.is_cash)) { return 0; }

        // With base 0.05 and a total of 90.17 there are 1803.4 units. Rounding up gives 1804;
        // nearest and down both give 1803.
        var units = total / config.rounding_base;
        if (config.rounding_up)
            units = Math.Ceiling(units);
        else if (config.rounding_to_nearest)
            units = Math.Round(units, MidpointRounding.AwayFromZero);
        else
            units = Math.Floor(units);
        // Returns the adjustment, which is negative when rounding goes down. 1803 units give
        // 90.15, so the adjustment is -0.02.
        return units * config.rounding_base - total;
    }

    /// <summary>
    /// Store credit for the customer: the credit rate on the amount the settings count, for an invoice at or above the set amount.
    /// </summary>
    public void CalculateRewardCredit(Invoice invoice)
    {
        var credit = AppDb.config.marketing.credit;
        invoice.rewarded_credit = 0;
        // The reward is reset first. No customer (id 0), a rate of 0 or less, or a grand total
        // under above_invoice_amount leaves it at 0.
        if (invoice.customer_id == 0 || credit.conversion_rate <= 0 || invoice.grand_total < credit.above_invoice_amount) { return; }
        invoice.rewarded_credit = Round(Rewardable(invoice, credit.inclusive_service_charge, credit.inclusive_tax) * credit.conversion_rate);
    }

    /// <summary>
    /// Points for the customer: the point rate on the amount the settings count, whole points only.
    /// </summary>
    public void CalculateRewardPoint(Invoice invoice)
    {
        var point = AppDb.config.marketing.point;
        invoice.rewarded_point = 0;
        if (invoice.customer_id == 0 || point.conversion_rate <= 0) { return; }
        // Points are floored to whole numbers, so 45.7 points become 45.
        invoice.rewarded_point = (int)Math.Floor(Rewardable(invoice, point.inclusive_service_charge, point.inclusive_tax) * point.conversion_rate);
    }

    private static decimal Rewardable(Invoice invoice, bool service_charge, bool tax)
    {
        // Rewards count neither the rounding nor the tip.
        var amount = invoice.grand_total - invoice.rounding - invoice.tip;
        // The service charge and added tax come off unless the setting counts them. Inclusive tax
        // is never taken off, as it sits inside the net.
        if (!service_charge) { amount -= invoice.service_charge; }
        if (!tax && !string.Equals(AppDb.config.tax_method?.Trim(), "inclusive", StringComparison.OrdinalIgnoreCase)) { amount -= invoice.tax; }
        // The amount never goes below 0.
        return Math.Max(amount, 0);
    }

    private static decimal Round(decimal d)
    {
        // Rounds to two decimals, halves away from zero, so 2.345 becomes 2.35.
        return Math.Round(d, 2, MidpointRounding.AwayFromZero);
    }

    #endregion
}
