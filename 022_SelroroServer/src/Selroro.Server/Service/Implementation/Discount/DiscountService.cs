/*
 * Keeps time-based discounts in step with the current day and clock. A background audit reads
 * every discount, switches off those whose day or time window has passed and switches on those now
 * due, applying or resetting each one on items through the item service and saving it back.
 * Discounts store their ids as comma-separated strings. Reader turns these into integer lists on
 * load, and before every save ConvertCategoryIdToItemId adds each item of each listed category to
 * the item list. Create, Update and Delete check the id and whether the row exists, and Delete
 * also resets item discounts of an active row.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Server.Service.Implementation.Product.Item;
using Sentry;

namespace Selroro.Server.Service.Implementation.Discount;

public class DiscountService
{
    private readonly DiscountRepo _discountRepo;
    private readonly ItemService _itemService;

    public DiscountService(DiscountRepo discountRepo, ItemService itemService)
    {
        _discountRepo = discountRepo;
        _itemService = itemService;
    }

    public void Audit()
    {
        try
        {
            // The audit runs on its own thread so the caller returns at once; the worker catches
            // its own exceptions, so only a failure to start the thread reaches this catch.
            var thread = new Thread(AuditWorker);
            thread.Start();
        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
        }
    }

    public void AuditWorker()
    {
        try
        {
            // With no database there is nothing to audit, so the worker exits without doing
            // anything.
            if (!DB.DatabaseExist())
            {
                return;
            }

            // Both passes use the same loaded list, and deactivation runs first. A model reset in
            // the first pass carries is_activated false into the second pass, where Activate
            // checks it again against the clock.
            var list = Read();

            //remove expired discount
            foreach (var m in list)
            {
                Deactivate(m);
            }

            //activate discount
            foreach (var m in list)
            {
                Activate(m);
            }


        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
        }
    }

    public void Deactivate(DiscountModel m)
    {
        //skip
        if (!m.is_activated)
        {
            return;
        }

        //get integer current day of week sunday =0 , monday =1 , etc => ref to DiscountEntity
        var day = DateTime.Now.DayOfWeek.GetHashCode();

        //match given day with current day
        if (m.day_of_week_list.Contains(day))
        {
            if (!m.all_the_time)
            {
                var now = DateTime.Now;
                // With only a time format, ParseExact puts the result on today's date, so now is
                // compared with today's start and end. For example, 09:00:00 to 17:00:00 matches
                // at 12:30 but not at exactly 09:00:00, since both bounds are strict. Start must
                // lie before end on the same day for any time to match.
                var start = DateTime.ParseExact(m.time_start, "HH:mm:ss", null);
                var end = DateTime.ParseExact(m.time_end, "HH:mm:ss",null);
                if (now > start && now < end)
                {
                    //skip if current time is within time given
                    return;
                }
                //DO SOMETHING ON TIME EXPIRED
                _itemService.ResetDiscount(m);
                m.is_activated = false;
                // Update converts category ids again and saves; it returns 0 without saving if the
                // id is 0 or no longer exists.
                Update(m);
            }

            //skip if current time is matched given day and all_the_time is true
        }
        else
        {
            _itemService.ResetDiscount(m);
            m.is_activated = false;
            Update(m);
        }
    }

    void Activate(DiscountModel m)
    {
        //skip
        if (m.is_activated)
        {
            return;
        }

        //get integer current day of week sunday =0 , monday =1 , etc => ref to DiscountEntity
        var day = DateTime.Now.DayOfWeek.GetHashCode();

        //match given day with current day
        if (m.day_of_week_list.Contains(day))
        {
            // An all-day discount on a matching day is switched on without reading the time
            // fields.
            if (m.all_the_time)
            {
                _itemService.SetDiscount(m);
                m.is_activated = true;
                Update(m);
                return;
            }

            var now = DateTime.Now;
            var start = DateTime.ParseExact(m.time_start, "HH:mm:ss", null);
            var end = DateTime.ParseExact(m.time_end, "HH:mm:ss", null);

            if (now > start && now < end)
            {
                _itemService.SetDiscount(m);
                m.is_activated = true;
                Update(m);
            }
        }
    }

    public List<DiscountModel> Read()
    {
        var list_e = _discountRepo.Read(false);
        var list_m = new List<DiscountModel>();
        foreach (var e in list_e)
        {
            var m = Reader(e);
            list_m.Add(m);
        }

        return list_m;
    }

    public DiscountModel Read(int id)
    {
        var e = _discountRepo.Read(id);
        var m = Reader(e);
        return m;
    }

    DiscountModel Reader(DiscountEntity e)
    {
        var m = new DiscountModel();
        m.InitInhertedProperties(e);


        // Each CSV field becomes an integer list, e.g. "1,3,5" gives [1,3,5]. An empty or null
        // string gives an empty list, while any entry int.Parse cannot read, such as a blank
        // between commas, throws.
        if (string.IsNullOrEmpty(m.day_of_week))
        {
            m.day_of_week_list = new List<int>();
        }
        else
        {
            m.day_of_week_list = m.day_of_week.Split(',').Select(int.Parse).ToList();
        }

        if (string.IsNullOrEmpty(m.applying_item))
        {
            m.applying_item_list = new List<int>();
        }
        else
        {
            m.applying_item_list = m.applying_item.Split(',').Select(int.Parse).ToList();
        }

        if (string.IsNullOrEmpty(m.applying_category))
        {
            m.applying_category_list = new List<int>();
        }
        else
        {
            m.applying_category_list = m.applying_category.Split(',').Select(int.Parse).ToList();
        }


        return m;
    }

    public void Save(DiscountModel m)
    {
        _discountRepo.Save(m);

    }

    //CRUD
    public int Create(DiscountModel m)
    {
        // A non-zero id marks an existing row, so Create refuses it and returns 0; otherwise it
        // returns whatever m.id holds after Save.
        if (m.id != 0)
        {
            return 0;
        }
        ConvertCategoryIdToItemId(m);
        Save(m);
        return m.id;
    }


    public int Update(DiscountModel m)
    {
        if (m.id == 0)
        {
            return 0;
        }

        if (!Exist(m.id))
        {
            return 0;
        }

        ConvertCategoryIdToItemId(m);
        Save(m);
        return m.id;
    }

    public bool Exist(int id, bool all = false)
    {
        return _discountRepo.Exist(id, all);
    }

    public bool Delete(int id)
    {
        if (!Exist(id))
        {
            return false;
        }
        var m = Read(id);
        // An active discount is first taken off its items, so deleting the row does not leave
        // items carrying it.
        if (m.is_activated)
        {
            _itemService.ResetDiscount(m);
        }
        return _discountRepo.Delete(id);
    }

    public void ConvertCategoryIdToItemId(DiscountModel m)
    {
        if (string.IsNullOrEmpty(m.applying_item))
        {
            m.applying_item_list = new List<int>();
        }
        else
        {
            m.applying_item_list = m.applying_item.Split(',').Select(int.Parse).ToList();
        }

        if (string.IsNullOrEmpty(m.applying_category))
        {
            m.applying_category_list = new List<int>();
        }
        else
        {
            m.applying_category_list = m.applying_category.Split(',').Select(int.Parse).ToList();
        }

        // All items are loaded, and every item of each listed category is appended unless already
        // present. For example, applying_item "4" with category 2 holding items 4 and 7 gives
        // [4,7] and the string "4,7". Category ids stay in applying_category, so repeating the
        // call adds nothing new.
        var items = _itemService.Read().item;
        foreach (var cat_id in m.applying_category_list)
        {
            foreach (var i in items.Where(x => x.category_id == cat_id))
            {
                if (!m.applying_item_list.Contains(i.id))
                {
                    m.applying_item_list.Add(i.id);
                }
            }
        }
        //reinit csv
        m.applying_item = string.Join(",", m.applying_item_list.Select(n => n.ToString()).ToArray());
    }
}
