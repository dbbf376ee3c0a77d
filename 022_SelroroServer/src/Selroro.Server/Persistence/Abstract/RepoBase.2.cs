/*
 * Reads lists of T through OrmLite for this partial repository, and each method opens its own
 * connection from DbConnection() and disposes it before returning. The _stores flag picks the
 * query shape: when true, the raw condition runs on its own; when false, the query is built with a
 * store_id == _store_id condition first and the caller's text is appended with And. A bool such as
 * is_delete is written into the SQL text through interpolation, so it appears as True or False.
 * Only the first overload catches exceptions; the others let them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceStack;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Selroro.Server.Domain.Abstract;
using Selroro.Core.Common;
using Sentry;

namespace Selroro.Server.Persistence.Abstract
{
    #region Class

    public abstract partial class RepoBase<T> : IRepo<T> where T : class, new()
    {
        #region Procedures

        /// <summary>
        /// Returns rows whose is_delete matches the argument, limited to the current store unless
        /// _stores is set.
        /// </summary>
        public virtual async Task<List<T>> SelectAllAsync(bool is_delete, CancellationToken cancellationToken)
        {
            List<T> result = new List<T>();

            // On any failure the exception is sent to Sentry and the empty list created above is
            // returned, so callers cannot tell an error from a store with no rows.
            try
            {
                using (IDbConnection Database = await DbConnection().OpenAsync(cancellationToken))
                {
                    if (_stores)
                    {
                        result = (await Database.SelectAsync<T>($"is_delete = {is_delete}", cancellationToken));
                    }
                    else
                    {
                        // The lambda is not run in memory; OrmLite turns it into a store_id
                        // comparison with the value of _store_id, and And adds the is_delete text
                        // after it.
                        result = (await Database.SelectAsync(ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database).Where(x => (((EntityBase)(object)x).store_id == _store_id)).And($"is_delete = {is_delete}"), cancellationToken));
                    }
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }

            return result;
        }

        /// <summary>
        /// Takes a raw condition; a failure here is not caught and goes to the caller.
        /// </summary>
        public virtual async Task<List<T>> SelectAllAsync(string query, CancellationToken cancellationToken)
        {
            List<T> result = new List<T>();

            using (IDbConnection Database = await DbConnection().OpenAsync(cancellationToken))
            {
                if (_stores)
                {
                    result = (await Database.SelectAsync<T>(query, cancellationToken));
                }
                else
                {
                    result = (await Database.SelectAsync(ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database).Where(x => (((EntityBase)(object)x).store_id == _store_id)).And(query), cancellationToken));
                }
            }

            return result;
        }

        /// <summary>
        /// The ids string is placed as-is inside an IN list, so it must already be a
        /// comma-separated list in SQL form, for example ids "1,2,3" and col "id" give "id in
        /// (1,2,3) AND is_delete = False".
        /// </summary>
        public virtual async Task<List<T>> SelectAsync(string ids, string col, CancellationToken cancellationToken, bool all = false, bool is_delete = false)
        {
            List<T> result = new List<T>();

            // A null or empty ids or col returns an empty list before any connection is opened.
            if (string.IsNullOrEmpty(ids) || string.IsNullOrEmpty(col))
            {
                return result;
            }

            using (IDbConnection Database = await DbConnection().OpenAsync(cancellationToken))
            {
                if (_stores)
                {
                    // With all set, is_delete is ignored and both deleted and live rows come back.
                    if (all)
                    {
                        result = await Database.SelectAsync<T>($"{col} in ({ids})", cancellationToken);
                    }
                    else
                    {
                        result = await Database.SelectAsync<T>($"{col} in ({ids}) AND is_delete = {is_delete}", cancellationToken);
                    }
                }
                else
                {
                    if (all)
                    {
                        result = await Database.SelectAsync(ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database).Where(x => (((EntityBase)(object)x).store_id == _store_id)).And($"{col} in ({ids})"), cancellationToken);
                    }
                    else
                    {
                        result = await Database.SelectAsync(ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database).Where(x => (((EntityBase)(object)x).store_id == _store_id)).And($"{col} in ({ids}) AND is_delete = {is_delete}"), cancellationToken);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The sql text must be a condition that can have " AND is_delete = ..." appended to it
        /// when all is false.
        /// </summary>
        public virtual async Task<List<T>> SelectAsync(string sql, CancellationToken cancellationToken, bool all = false, bool is_delete = false)
        {
            List<T> result = new List<T>();

            using (IDbConnection Database = await DbConnection().OpenAsync(cancellationToken))
            {
                if (_stores)
                {
                    if (all)
                    {
                        // With all set, a null sql becomes an empty condition.
                        result = await Database.SelectAsync<T>(sql ?? "");
                    }
                    else
                    {
                        result = await Database.SelectAsync<T>($"{sql} AND is_delete = {is_delete}", cancellationToken);
                    }
                }
                else
                {
                    if (all)
                    {
                        result = await Database.SelectAsync(ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database).Where(x => (((EntityBase)(object)x).store_id == _store_id)).And(sql ?? ""), cancellationToken);
                    }
                    else
                    {
                        result = await Database.SelectAsync(ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database).Where(x => (((EntityBase)(object)x).store_id == _store_id)).And($"{sql} AND is_delete = {is_delete}"), cancellationToken);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a paged query that starts at a primary key value: with start_id 100 the condition
        /// is the column name from ReadTablePrimaryId&lt;T&gt;() followed by "&gt;= 100".
        /// </summary>
        public virtual async Task<List<T>> SelectAsync(string order, bool all, int start_id, string orderBy, int limit, bool is_delete, CancellationToken cancellationToken)
        {
            List<T> res = new List<T>();
            using (IDbConnection Database = await DbConnection().OpenAsync(cancellationToken))
            {
                // Every branch below assigns exp, so it is never null when the order and limit
                // steps use it.
                SqlExpression<T> exp = null;

                if (_stores)
                {
                    if (all)
                    {
                        exp = ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database)
                            .Where($"{ReadTablePrimaryId<T>()} >= {start_id}");
                    }
                    else
                    {
                        exp = ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database)
                            .Where($"{ReadTablePrimaryId<T>()} >= {start_id}")
                            .And($"is_delete = {is_delete}");
                    }
                }
                else
                {
                    if (all)
                    {
                        // In this branch the store filter is added after the key condition, so
                        // both must hold.
                        exp = ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database)
                            .Where($"{ReadTablePrimaryId<T>()} >= {start_id}")
                            .And(x => (((EntityBase)(object)x).store_id == _store_id));
                    }
                    else
                    {
                        exp = ServiceStack.OrmLite.OrmLiteReadExpressionsApi.From<T>(Database)
                            .Where($"{ReadTablePrimaryId<T>()} >= {start_id}")
                            .And(x => (((EntityBase)(object)x).store_id == _store_id))
                            .And($"is_delete = {is_delete}");
                    }
                }

                // A non-empty order wins; orderBy is only used when order is null or empty, and
                // then it is passed to SelectDistinct as the selected columns rather than as a
                // sort.
                if ((order != null) && (order.Length > 0))
                {
                    exp.OrderBy(order);
                }
                else if ((orderBy != null) && (orderBy.Length > 0))
                {
                    exp.SelectDistinct(orderBy);
                }

                // A limit of zero or less adds no limit, so every matching row is returned.
                if (limit > 0)
                {
                    exp.Limit(limit);
                }

                res = await Database.SelectAsync(exp, cancellationToken);
                return res;
            }
        }

        #endregion Procedures
    }

    #endregion Class
}
