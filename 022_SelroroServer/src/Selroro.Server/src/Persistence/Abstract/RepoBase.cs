/*
 * Read queries shared by repositories over any entity type, each opening its own connection from
 * DbConnection() and disposing it when the query finishes. Each method branches on the _stores
 * flag: when it is set the whole table is queried, otherwise rows are limited to the repository's
 * _store_id by casting the entity to EntityBase. Results are ordered by a caller-given column or
 * by the primary key from ReadTablePrimaryId, and can be filtered on an is_delete column. The
 * methods are independent and need no call order.
 */
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using ServiceStack.OrmLite;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum;
using Selroro.Core.Common;

namespace Selroro.Server.Persistence.Abstract
{
	public abstract partial class RepoBase<T> : IRepo<T>
	where T : class, new()
    {
        /// <summary>
        /// Gets entries by the order.
        /// Pagination versi02, dari range id, tapi keluar biasanya 1 row first (cth start 0 end 10, muncul 19 row, dengan row pertama sekitar id 0 id terakhir sekitar 10)
        /// </summary>
        /// <param name="order">ASC / DESC</param>
        /// <param name="start_id">Start_id, cth dr 30, artinya dr id 30 mundur sebesar limit</param>
        /// <param name="orderBy"></param>
        /// <param name="limit"></param>
        /// <param name="is_delete">Select from is_delete field yang false false saja / true semua</param>
        /// <param name="all">heavy load, sangat berat, buat backup tabel</param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of T</returns>
        public async Task<List<T>> GetByOrderAsync(string order, bool all, int start_id, string orderBy, int limit, bool is_delete = false, CancellationToken cancellationToken = default)
        {
            // Only ASC or DESC ever reaches the SQL text; any value other than "asc" in any case,
            // for example "up", becomes DESC.
            order = order.ToLower() == "asc" ? "ASC" : "DESC";
            // orderBy is spliced straight into the SQL, so only names made of letters, digits and
            // underscores are kept; null or anything else, such as "name desc", falls back to the
            // primary key column.
            if (orderBy == null || !Regex.IsMatch(orderBy, "^[A-Za-z0-9_]+$"))
                orderBy = ReadTablePrimaryId<T>();

            using (var db = await DbConnection().OpenAsync(cancellationToken))
            {
                if (_stores)
                {
                    // The direction also picks the id range: ascending reads ids at or above
                    // start_id, descending at or below it, so start_id anchors the page and limit
                    // sizes it. For example, DESC with start_id 30 and limit 10, ordered by id
                    // with contiguous ids, returns ids 30 down to 21.
                    if (order.ToLower() == "asc")
                    {
                        // With all set the is_delete condition is dropped, so deleted and kept
                        // rows both return; otherwise only rows whose is_delete equals the
                        // argument.
                        if (all)
                           return await db.SelectAsync<T>($"id >= {start_id} ORDER BY {orderBy} {order} LIMIT {limit}", token: cancellationToken);
                        else
                            return await db.SelectAsync<T>($"id >= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy}  {order} LIMIT {limit}", token: cancellationToken);
                    }
                    else
                    {
                        if (all)
                            return await db.SelectAsync<T>($"id <= {start_id} ORDER BY {orderBy}  {order} LIMIT {limit}", token: cancellationToken);
                        else
                            return await db.SelectAsync<T>($"id <= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT {limit}", token: cancellationToken);
                    }
                }
                else
                {
                    // The same four cases, but the store condition comes first and the id range,
                    // ORDER BY and LIMIT are appended as raw SQL through And.
                    if (order.ToLower() == "asc")
                    {
                        if (all)
                            return await db.SelectAsync(db.From<T>().Where(x => (x as EntityBase).store_id == _store_id).And($"id >= {start_id} ORDER BY {orderBy} {order} LIMIT {limit}"), token: cancellationToken);
                        else
                            return await db.SelectAsync(db.From<T>().Where(x => (x as EntityBase).store_id == _store_id).And($"id >= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy}  {order} LIMIT {limit}"), token: cancellationToken);
                    }
                    else
                    {
                        if (all)
                            return await db.SelectAsync(db.From<T>().Where(x => (x as EntityBase).store_id == _store_id).And($"id <= {start_id} ORDER BY {orderBy}  {order} LIMIT {limit}"), token: cancellationToken);
                        else
                            return await db.SelectAsync(db.From<T>().Where(x => (x as EntityBase).store_id == _store_id).And($"id <= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT {limit}"), token: cancellationToken);
                    }
                }
            }
        }


        public async Task<List<T>> GetMonthlyAsync(bool all, /*yyyy-mm-dd*/string start, /*yyyy-mm-dd*/string end, bool is_delete = false, CancellationToken cancellationToken = default)
        {
            using (var db = await DbConnection().OpenAsync(cancellationToken))
            {
                if (_stores)
                {
                    // start and end are bound as @start and @end; both bounds are exclusive, so a
                    // row stamped exactly at start or end is left out.
                    if (all)
                        return await db.SelectAsync<T>($"datetime_close > @start AND datetime_close < @end ORDER BY {ReadTablePrimaryId<T>()} ASC", new { start, end }, token: cancellationToken);
                    else
                        return await db.SelectAsync<T>($"datetime_close > @start AND datetime_close < @end AND is_delete = {is_delete} ORDER BY {ReadTablePrimaryId<T>()} ASC", new { start, end }, token: cancellationToken);
                }
                else
                {
                    // The doubled braces survive C# interpolation as {0} and {1}, which And fills
                    // from start and end.
                    if (all)
                        return await db.SelectAsync(db.From<T>().Where(x => (x as EntityBase).store_id == _store_id).And($"datetime_close > {{0}} AND datetime_close < {{1}} ORDER BY {ReadTablePrimaryId<T>()} ASC", start, end), token: cancellationToken);
                    else
                        return await db.SelectAsync(db.From<T>().Where(x => (x as EntityBase).store_id == _store_id).And($"datetime_close > {{0}} AND datetime_close < {{1}} AND is_delete = {is_delete} ORDER BY {ReadTablePrimaryId<T>()} ASC", start, end), token: cancellationToken);
                }
            }
        }

        public async Task<List<T>> GetSizedPredicateAsync(bool storesOverride, Expression<Func<T, bool>> predicate, int skip, int rows, CancellationToken cancellationToken = default)
        {
            var items = new List<T>();
            using (var db = await DbConnection().OpenAsync(cancellationToken))
            {
                // In this branch only the predicate is applied: skip and rows are ignored and
                // every match returns with no explicit order.
                if (_stores)
                {
                    items = await db.SelectAsync(predicate, token: cancellationToken);
                }
                else
                {
                    // Rows are filtered by store, sorted by primary key descending and paged with
                    // Limit(skip, rows); skip 20 and rows 10 give the third page of ten.
                    items = await db.SelectAsync(db.From<T>()
                    .Where(x => (x as EntityBase).store_id == _store_id)
                    .OrderByDescending(ReadTablePrimaryId<T>())
                    .Limit(skip, rows)
                    .And(predicate), token: cancellationToken);
                }
            }
            return items;
        }

    }
}
