/*
 * Runs a periodic audit pass. Under a lock it has the discount, GTO, QR-code and tunnel services
 * audit in turn, then runs the day-counter task. That task keeps one TaskDayCounter row per
 * calendar day, seeded from the license activation date and extended up to today. Each row not yet
 * audited triggers the customer birthday wishes for its date and is then marked audited.
 */
using System;
using System.Linq;
using System.Threading;
using Selroro.Server.Model;
using Selroro.Server.Persistence.Entity;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Server.Service.Implementation.Connection;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.Discount;
using Selroro.Server.Service.Implementation.Gto;
using Selroro.Server.Service.Implementation.Qrcode;
using Selroro.Server.Utils;
using Selroro.Server.Utils.Plugin;
using Selroro.Enum;

namespace Selroro.Server.Service.Implementation
{
    public class Daemon
    {
        /// <summary>
        /// How long a call waits for the lock before skipping the whole pass.
        /// </summary>
        private TimeSpan _TimeSpan = TimeSpan.FromMinutes(30);
        private readonly PluginService _pluginService = new PluginService();
        private readonly DiscountService _discountService = new DiscountService();
        private readonly QRcodeOrderService _qrcodeService = new QRcodeOrderService();
        private readonly GtoService _gtoService = new GtoService();
        private readonly CustomerService _customerService = new CustomerService();
        private readonly TunnelService _tunnelService = new TunnelService();
        private readonly TaskDayCounterRepo _TaskDayCounterRepo = new TaskDayCounterRepo();

        /// <summary>
        /// Static, so every Daemon instance shares the lock and its flag.
        /// </summary>
        private static object _Locker = new object();
        private static bool _LockWasTaken = false;
        public void AggregatedAudit()
        {
            try
            {
                // The flag becomes true only if the lock is acquired within the wait time;
                // otherwise nothing runs.
                Monitor.TryEnter(_Locker, _TimeSpan, ref _LockWasTaken);
                if (_LockWasTaken)
                {
                    _discountService.Audit();
                    _gtoService.Audit();
                    _qrcodeService.Audit();
                    _tunnelService.Audit();
                    // Runs after the four audits; its exceptions are caught inside, so they are
                    // logged there rather than below.
                    ScheduleTask();
                }
            }
            catch (Exception ex)
            {
                Log._logger.Error(ex);
            }
            finally
            {
                // Resetting the flag after release lets the next call start from false.
                if (_LockWasTaken)
                {
                    Monitor.Exit(_Locker);
                    _LockWasTaken = false;
                }
            }     
        }

        private void ScheduleTask()
        {
            try
            {
                BirthdayWish();
            }
            catch (Exception ex)
            {
                Log._logger.Error(ex);
            }
        }

        private void BirthdayWish()
        {
            // Creates rows for any missing days first, so today's date can be processed in this
            // same pass.
            CounterDate();

            var taskDayCounterList = _TaskDayCounterRepo
            .Select(x => !x.audit && !x.is_delete).ToList();

            foreach (var item in taskDayCounterList)
            {
                _customerService.BirthdayWish(item.date);
                // Each row is saved as audited right after its wishes are sent; if sending throws,
                // the loop stops and remaining rows wait for a later pass.
                item.audit = true;
                item.datetime_update = DateTime.Now;
                item.timestamp_update = DatetimeUtility.ConvertToUnixTimestamp(item.datetime_update);
                _TaskDayCounterRepo.Save(item);
            }
        }

        private void CounterDate()
        {
            // Without a license id, no rows are added, but pending rows are still processed.
            if (SettingServerConfig.GetUserLicense().id <= 0)
                return;

            long havedata = _TaskDayCounterRepo.Count();

            if (havedata == 0)
            {
                TaskDayCounter taskday = new TaskDayCounter();
                // Formatting to a date string and parsing back drops the time, leaving midnight.
                taskday.date = Convert.ToDateTime(SettingServerConfig.GetUserLicense().datetime_activation.ToString("yyyy-MM-dd"));
                _TaskDayCounterRepo.Save(taskday);
                return;
            }
            else
            {
                // The highest-id row is taken as the latest date.
                long lastID = _TaskDayCounterRepo.LastRowId();
                var lastDate = _TaskDayCounterRepo.Select(x => x.id == lastID && !x.is_delete).FirstOrDefault();
                AddDays(lastDate.date, DateTime.Now);
            }
        }

        /// <summary>
        /// Adds one row per day after date through today. Example: last row on the 1st, today the
        /// 4th, gives rows for the 2nd, 3rd and 4th.
        /// </summary>
        private void AddDays(DateTime date, DateTime datenow)
        {
            if (date.Date >= datenow.Date)
                return;

            TaskDayCounter taskday = new TaskDayCounter();
            taskday.date = Convert.ToDateTime(date.AddDays(1).ToString("yyyy-MM-dd"));
            _TaskDayCounterRepo.Save(taskday);
            AddDays(date.AddDays(1), datenow);
        }
    }
}
