/*
 * Manages queue entries: reads them through the repository and turns each entity into a model
 * filled in by the pax capacity service. Create gives a new entry the next queue number for today,
 * then saves it. Every write goes through Save, which stamps the update time, stores the entry and
 * adds a log record. Status changes run in batches: entries seated at a capacity become completed,
 * and skipped entries that still have people ahead become cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Layout.Pax;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Utils;

namespace Selroro.Server.Service.Implementation.Queue
{
    public class QueueService
    {
        readonly QueueRepo _repo = new QueueRepo();
        readonly PaxCapacityService _paxCapacityService = new PaxCapacityService(new PaxCapacityRepo());
        readonly QueueLogService _queueLogService = new QueueLogService();

        public QueueService()
        {
        }

        public QueueModels Read()
        {
            var m = new QueueModels();

            // Only non-deleted entries whose status value is 1, 2, 3 or 4 come back; any other
            // status value is left out of this list.
            var list = _repo.Select(e => e.is_delete == false && ((int)e.status == 1 || (int)e.status == 4 || (int)e.status == 2 || (int)e.status == 3));
            m.queue_list = Read(list);

            return m;
        }

        public QueueModel Read(int id)
        {
            // An unknown or soft-deleted id gives null here, and that null goes on to Reader.
            var obj = _repo.Select(e => e.id == id && e.is_delete == false).FirstOrDefault();
            var m = Reader(obj);
            return m;
        }

        List<QueueModel> Read(QueueStatus status)
        {
            var list = _repo.Select(e => ((int)e.status == (int)status && e.is_delete == false));
            var list2 = Read(list);
            return list2;
        }

        List<QueueModel> Read(int pax_capacity_id, QueueStatus status)
        {
            var list = _repo.Select(e => (e.pax_capacity_id == pax_capacity_id && (int)e.status == (int)status && e.is_delete == false));
            var result = Read(list);
            return result;
        }

        public QueueModel Create(QueueModel m)
        {
            // Resetting the id means a caller's id is ignored, so the repository handles the entry
            // as a new record.
            m.id = 0;
            m.datetime_create = DateTime.Now;

            Normalize(m);

            var result = Save(m);

            return result;
        }

        public QueueModel Update(QueueModel m)
        {
            // Entries that fail the existence check are not saved or logged, and the caller gets
            // null.
            if (Exist(m.id))
            {
                var result = Save(m);
                return result;
            }
            return null;
        }

        public QueueModel Save(QueueModel m)
        {
            // The stamp is taken before the repository write so it is stored with the record; it
            // uses UTC seconds, while datetime_create uses local time.
            m.timestamp_update = DatetimeUtility.ConvertToUnixTimestamp(DateTime.UtcNow);
            _repo.Save(m);

            // The log entry is built after the write, so it records the model exactly as saved.
            var log = new QueueLogModel(m);
            _queueLogService.Create(log);

            return m;
        }

        List<QueueModel> Read(List<QueueEntity> list)
        {
            var result = new List<QueueModel>();
            foreach (var e in list)
            {
                result.Add(Reader(e));
            }
            return result;

        }

        public QueueModel Reader(QueueEntity e)
        {
            var item = new QueueModel();
            item.InitInhertedProperties(e);

            // The model is built from the entity's fields first, so the capacity service works on
            // a filled model.
            _paxCapacityService.Assign(item);

            return item;

        }

        public bool Exist(int id, bool all = false)
        {
            var result = _repo.Exist(id, all);
            return result;
        }

        public bool Delete(int id, bool hard_delete = false)
        {
            var result = _repo.Delete(id, hard_delete);
            return result;
        }

        public void CompleteByPaxCapacity(int pax_capacity_id)
        {
            var list = Read(pax_capacity_id, QueueStatus.SeatIn);
            foreach (var m in list)
            {
                m.status = QueueStatus.Completed;
                // Each change goes through Update, so every entry is checked again, saved and
                // logged on its own.
                Update(m);
            }
        }

        public void Cancel()
        {
            var list = Read(QueueStatus.Skip);
            // Only skipped entries whose stored waiting_ahead count is above zero are cancelled.
            list = list.Where(e => e.waiting_ahead > 0).ToList();
            foreach (var m in list)
            {
                m.status = QueueStatus.Cancelled;
                Update(m);
            }
        }

        void Normalize(QueueModel m)
        {
            var queue_no = _repo.FindMaxQueueByDate(DateTime.Now);
            // For example, if the highest number today is 41, the new entry gets 42.
            m.queue_no = queue_no + 1;
        }

        public void AssignWaitingAhead(QueueModel m)
        {
            // Counts non-deleted entries with status value 1 and a lower queue number; for queue
            // number 10 with such entries at 3, 7 and 12, the result is 2.
            var waiting_ahead = (int)_repo.Count(e => e.is_delete == false && (int)e.status == 1 && e.queue_no < m.queue_no);
            m.waiting_ahead = waiting_ahead;

        }

        public void IncrementSMSReminder(QueueModel m, int increment)
        {
            // The column is increased inside the database, so the value held in m stays the same.
            _repo.Update("sms_reminder_sent", "sms_reminder_sent + ?increment", m.id, increment);
        }
    }
}
