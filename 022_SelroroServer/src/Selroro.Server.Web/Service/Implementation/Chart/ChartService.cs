/*
 * Builds the dashboard charts from data loaded once when the service is constructed: item sales,
 * payment methods from the last 31 days of invoices, and product items. Read assembles five charts
 * in a fixed order: top items, payment mix, then monthly, daily and weekly revenue. Payment
 * queries payments again on each call, but every invoice filter runs on the in-memory snapshot, so
 * invoices closed after construction do not appear.
 */
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Implementation.Product.Item;

namespace Selroro.Server.Service.Implementation.Chart;

public class ChartService
{
    private readonly ItemService _itemService;
    private readonly PaymentMethodService _paymentMethodService;
    private readonly PaymentService _paymentService;
    private readonly InvoiceRepo _invoiceRepo;

    /// <summary>
    /// Snapshot lists filled by the constructor and shared by all chart builders; _paymentEntities
    /// is never assigned here.
    /// </summary>
    private readonly List<ItemModel> _itemModels;
    private readonly List<PaymentMethodModel> _paymentMethodModels;
    private readonly List<Domain.Entities.Invoice> _invoiceEntities;
    private readonly List<Domain.Entities.PaymentEntity> _paymentEntities;

    public ChartService(ItemService itemService, PaymentMethodService paymentMethodService, PaymentService paymentService, InvoiceRepo invoiceRepo)
    {
        _itemService = itemService;
        _paymentMethodService = paymentMethodService;
        _paymentService = paymentService;
        _invoiceRepo = invoiceRepo;

        // These loads run in the constructor, so each new ChartService instance does three reads
        // before any chart is built.
        _itemModels = _itemService.Read(true).item.ToList();
        _paymentMethodModels = _paymentMethodService.Read(true, false).payment_method.ToList();
        _invoiceEntities = Get();
    }

    /// <summary>
    /// The window runs from 00:00:01 thirty-one days ago to 23:59:59 today, formatted as text for
    /// the repository query. For example, if today is the 31st, it starts on the last day of the
    /// previous month.
    /// </summary>
    private List<Domain.Entities.Invoice> Get()
    {
        var raw_date = DateTime.Now;
        var raw_start = raw_date.AddDays(-31); // 31 days back
        var start_date = Convert.ToDateTime(raw_start.ToString("yyyy-MM-dd ") + "00:00:01");
        var end_date = Convert.ToDateTime(raw_date.ToString("yyyy-MM-dd ") + "23:59:59"); // until end of today

        // Get data invoice from db
        var invoice_entities = _invoiceRepo.ReadByDatetime(start_date.ToString("yyyy-MM-dd HH:mm:ss"), end_date.ToString("yyyy-MM-dd HH:mm:ss"), true, false);
        return invoice_entities;
    }

    /// <summary>
    /// The order of the result is fixed: item, payment, then the three revenue charts for month,
    /// day and week.
    /// </summary>
    public ChartModels Read()
    {
        var datas = new ChartModels();
        var datalists = new List<ChartModel>();
        
        datalists.Add(Item(new() {model = ModelType.ITEM}));
        
        // Tampilkan tren jenis pembayaran selama 7 hari terakhir
        datalists.Add(Payment(new() {model = ModelType.PAYMENT}));
        
        datalists.AddRange(Revenue(new() {model = ModelType.REVENUE}));

        datas.chart = datalists.ToArray();

        return datas;
    }

    private ChartModel Item(ChartRequest req)
    {
        var data = new ChartModel();
        var datalists = new List<LabelDataModel>();

        data.model = req.model;
        data.time = TimeType.RECENT;
        
        // Sorts by units sold and keeps at most five; with fewer items, all are shown. Equal
        // counts keep their original list order.
        var items = _itemModels
            .OrderByDescending(x => x.sold)
            .Take(5).ToList(); // top 5 item
        
        foreach (var item in items)
        {
            var datalist = new LabelDataModel();
            datalist.label = item.name;
            datalist.data = item.sold;
            
            datalists.Add(datalist);
        }

        data.dataset = datalists.ToArray();

        return data;
    }

    private ChartModel Payment(ChartRequest req)
    {
        var data = new ChartModel();

        data.model = req.model;
        data.time = req.time;
        
        var raw_date = DateTime.Now;
        // Compares calendar dates, so the range covers eight days inclusive: if today is the 15th,
        // it runs from the 8th through the 15th.
        var yesterday_raw = raw_date.AddDays(-7);   // Last week start date
        var start_date = yesterday_raw.Date;
        var end_date = raw_date.Date;               // until now

        // Ambil invoice sesuai dengan range
        var invoices = _invoiceEntities
            .Where(x=> x.datetime_close.Date >= start_date && x.datetime_close.Date <= end_date && x.status == InvoiceStatus.PAID && !x.is_sales_exclusive);
        // The IDs are joined as a comma list like "4,9,12"; with no matching invoices, the string
        // is empty.
        var invoice_ids = string.Join(",", invoices.Select(x => x.id));

        // Ambil data pembayaran sesuai dengan ID invoice yang sudah diambil
        var payments = _paymentService.Read(invoice_ids, true, false);
        
        // Group berdasarkan metode pembayaran dan sum
        var dataset = new List<LabelDataModel>();
        foreach (var pm in _paymentMethodModels)
        {
            var dataset_cell = new LabelDataModel();
            dataset_cell.label = pm.name;
            // Net paid per method is tender minus change, so a tender of 100000 with 20000 change
            // counts as 80000.
            dataset_cell.data = payments.Where(x => x.payment_method_id == pm.id).Sum(x => x.tender_amount - x.change_amount);

            // Methods that add up to zero are dropped, and the remaining entries keep the order of
            // _paymentMethodModels.
            if (dataset_cell.data != 0)
            {
                dataset.Add(dataset_cell);
            }
        }

        data.dataset = dataset.ToArray();

        return data;
    }

    /// <summary>
    /// Returns three revenue series, each summing grand_total over paid invoices that are not
    /// sales-exclusive.
    /// </summary>
    private List<ChartModel> Revenue(ChartRequest req)
    {
        var datas = new List<ChartModel>();
        
        // Revenue per bulan
        var data0 = new ChartModel();
        data0.model = req.model;
        data0.time = TimeType.MONTH;
        
        var datalists0 = new List<LabelDataModel>();
        
        var start_day_month = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-01 00:00:00"));
        var end_day_month = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 23:59:59"));
        
        data0.start_datetime = start_day_month;
        data0.end_datetime = end_day_month;
        
        // Steps one day at a time from the first of the month while the bucket start is not past
        // 23:59:59 today, so on the 3rd it yields buckets 01, 02 and 03.
        do
        {
            var datalist = new LabelDataModel();
            
            var end = start_day_month.AddDays(1);
            
            datalist.label = start_day_month.ToString("dd");
            datalist.data = _invoiceEntities.Where(x => x.datetime_close >= start_day_month && x.datetime_close <= end && x.status == InvoiceStatus.PAID && !x.is_sales_exclusive).Sum(x => x.grand_total);
            
            datalists0.Add(datalist);
            start_day_month = end;
        } while (start_day_month <= end_day_month);
        
        data0.dataset = datalists0.ToArray();
        datas.Add(data0);
        
        // Revenue per hari
        var data1 = new ChartModel();
        data1.model = req.model;
        data1.time = TimeType.DAY;
        
        var datalists1 = new List<LabelDataModel>();

        var start_day = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
        var end_day = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 23:59:59"));
        
        data1.start_datetime = start_day;
        data1.end_datetime = end_day;
        
        // Hourly buckets start at 00:00, and the loop stops once the start reaches next midnight,
        // giving 24 buckets labelled 00 to 23.
        do
        {
            var datalist = new LabelDataModel();
            
            var end = start_day.AddHours(1);
            
            datalist.label = start_day.ToString("HH");
            datalist.data = _invoiceEntities.Where(x => x.datetime_close >= start_day && x.datetime_close <= end && x.status == InvoiceStatus.PAID && !x.is_sales_exclusive).Sum(x => x.grand_total);
            
            datalists1.Add(datalist);
            start_day = end;
        } while (start_day <= end_day);
        
        data1.dataset = datalists1.ToArray();
        datas.Add(data1);

        // Revenue per minggu
        var data2 = new ChartModel();
        var datalists2 = new List<LabelDataModel>();
        
        data2.model = req.model;
        data2.time = TimeType.WEEK;
        // The window is the current time minus seven days up to now, so the loop below visits
        // eight dates, from seven days ago through today.
        data2.start_datetime = DateTime.Now.AddDays(-7);
        data2.end_datetime = DateTime.Now;
        
        var pointer_week = data2.start_datetime;
        do
        {
            var datalist = new LabelDataModel();
            
            datalist.label = pointer_week.ToString("dd");
            // Matches whole calendar days rather than a time range, so the time of day in
            // pointer_week does not affect which invoices count.
            datalist.data = _invoiceEntities.Where(x => x.datetime_close.Date == pointer_week.Date && x.status == InvoiceStatus.PAID && !x.is_sales_exclusive).Sum(x => x.grand_total);
            
            datalists2.Add(datalist);
            pointer_week = pointer_week.AddDays(1);
        } while (pointer_week <= data2.end_datetime);
        
        data2.dataset = datalists2.ToArray();
        datas.Add(data2);

        return datas;
    }
}
