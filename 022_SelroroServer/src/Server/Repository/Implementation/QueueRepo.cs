/*
 * Reads the highest queue number issued on a given day.
 */
using System;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Implementation
{
    public class QueueRepo : RepoBase<QueueEntity>
    {
    
        public QueueRepo() : base(true) { }

        public int FindMaxQueueByDate(DateTime date)
        {
            using (var db = DbConnection().Open())
            {
                // DATE() on both sides drops the time, so any time on the same day selects the
                // same rows.
                return db.Single<int>($"SELECT MAX(queue_no) FROM {ReadDatabaseTableName<QueueEntity>()} WHERE DATE(datetime_create) = DATE(@date)", new { date });
            }
        }
    }
}
