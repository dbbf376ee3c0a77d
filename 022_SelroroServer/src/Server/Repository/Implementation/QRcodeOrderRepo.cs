/*
 * Updates QR code order rows with raw SQL. The first Update targets every row for a table and
 * writes the status, a JSON payload into a column picked by the status, and the current local
 * time. The second Update changes only the status and the time for a single row id. Both return
 * the number of affected rows from ExecuteSql.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Extensions;
using System;
using Selroro.Server.Domain.Models;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Implementation
{
    public class QRcodeOrderRepo : RepoBase<QRcodeOrderEntity>
    {

        public int Update(int table_id, string json, QRcodeOrderStatus status)
        {

            var value = 0;

            var query = string.Empty;
            // The local server time is formatted as text and placed in quotes inside the SQL.
            string dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            

            // OrderReceived fills json_queue, OrderCahced fills json_cache and OrderPending fills
            // json_pending. The status is stored as its integer value.
            switch(status)
            {
                case QRcodeOrderStatus.OrderReceived:
                    query = $"UPDATE {ReadDatabaseTableName<QRcodeOrderEntity>()} SET status = {((int)status)}, json_queue = @json, datetime_update = '{dateTime}' WHERE table_id = {table_id}";
                    break;
                case QRcodeOrderStatus.OrderCahced:
                    query = $"UPDATE {ReadDatabaseTableName<QRcodeOrderEntity>()} SET status = {((int)status)}, json_cache = @json, datetime_update = '{dateTime}' WHERE table_id = {table_id}";
                    break;
                case QRcodeOrderStatus.OrderPending:
                    query = $"UPDATE {ReadDatabaseTableName<QRcodeOrderEntity>()} SET status = {((int)status)}, json_pending = @json, datetime_update = '{dateTime}' WHERE table_id = {table_id}";
                    break;
            }
                 
            using (var db = DbConnection().Open())
            {
                value = db.ExecuteSql(query, new { json });
            }
            return value;
        }

        public int Update (int id,  QRcodeOrderStatus status)
        {
            string dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var query = $"UPDATE {ReadDatabaseTableName<QRcodeOrderEntity>()} SET status = {((int)status)}, datetime_update = '{dateTime}' WHERE id = {id}";
            using (var db = DbConnection().Open())
            {
                // The id parameter is reused to hold the affected row count, so the caller gets a
                // count and not the id.
                id = db.ExecuteSql(query);
            }
            return id;
        }

        public QRcodeOrderRepo() : base(true)
        {
        }
    }
}
