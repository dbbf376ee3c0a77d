/*
 * Wraps OrmLite reads for one table type T so that every query can be limited to a single store.
 * The constructor fixes two things once: the store id, taken from Licensing.Read(false), and the
 * _stores flag. When _stores is true, queries run with only the caller's filter. When it is false,
 * each method adds a store_id = _store_id condition before running. Each method opens its own
 * connection from DbConnection() and disposes it before returning, so no connection or transaction
 * is shared between calls.
 */
using ServiceStack.OrmLite;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using ServiceStack.Data;
using Sentry;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Service.Implementation.License;
using Selroro.Interfaces;

namespace Selroro.Server.Persistence.Abstract
{
    public abstract partial class RepoBase<T> : Selroro.Core.Common.IRepo<T> where T : class, new()
    {
                              
        /// <summary>
        /// When true, no store condition is added. When false, every query in this class is
        /// restricted to rows whose store_id equals _store_id.
        /// </summary>
        protected readonly bool _stores;
        /// <summary>
        /// Read once at construction and never refreshed, so a licence change is only seen by
        /// repositories created afterwards.
        /// </summary>
        protected readonly int _store_id;

        /// <summary>
        /// If stores is left at its default of true, the repository sees rows of every store.
        /// </summary>
        protected RepoBase(bool stores = true)
        {
            _store_id = Licensing.Read(false).id;
            _stores = stores;
        } 
        #region Methods          
                                        
        /// <summary>
        /// Returns the whole table, or only the current store's rows when _stores is false.
        /// </summary>
        public List<T> Read()
        {
            List<T> data;
            using (var con = DbConnection().Open()){

                if (_stores)
                {
                    data = con.Select<T>();
                } 
                else
                {
                    // The cast to EntityBase exists only so the lambda compiles. OrmLite
                    // translates it into a store_id column condition, so T's table must have a
                    // store_id column whenever _stores is false.
                    data = con.Select<T>(con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id));
                }  
                
            }
            return data;
        }

        /// <summary>
        /// Only the store-filtered branch orders and pages. With _stores set, every row matching
        /// predicate is returned, regardless of rows and skip.
        /// </summary>
        public List<T> Select(Expression<Func<T, bool>> predicate, int rows, int skip)
        {
            List<T> data = new List<T>();
            using (var con = DbConnection().Open())
            {

                if (_stores)
                {
                    data = con.Select<T>(predicate);
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    // Uses the column name returned by ReadTablePrimaryId, so pages come
                    // newest-key-first.
                    sql_exp.OrderByDescending(ReadTablePrimaryId<T>());
                    // OrmLite's Limit takes the offset first. For example, skip 20 with rows 10
                    // returns the 21st to 30th rows in that order.
                    sql_exp.Limit(skip, rows);
                    data = con.Select<T>(sql_exp.And(predicate));                                        
                } 
            }
            return data;
        }

        /// <summary>
        /// Passing storesOverride as true drops the store condition even on a store-scoped
        /// repository, for lookups that must cross stores.
        /// </summary>
        public List<T> Select(Expression<Func<T, bool>> predicate, bool storesOverride = false)
        {
            List<T> data = new List<T>();
            using (var con = DbConnection().Open())
            {

                if (_stores || storesOverride)
                {
                    data = con.Select<T>(predicate);
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    data = con.Select<T>(sql_exp.And(predicate));                                        
                }  

            }
            return data;
        }

                
        
        /// <summary>
        /// Unlike the paged overload above, both branches apply the ordering by keySelector and the
        /// offset and row limit. The store condition is appended as raw SQL text rather than as a
        /// translated lambda.
        /// </summary>
        public List<T> Select(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> keySelector, int skip, int row, bool asc = true)
        {
            List<T> data = new List<T>();
            using (var con = DbConnection().Open())
            {
                if (_stores)
                {
                    if (asc)
                    {
                        data = con.Select<T>(con.From<T>().Where(predicate).OrderBy(keySelector).Limit(skip, row));
                    } 
                    else
                    {
                        data = con.Select<T>(con.From<T>().Where(predicate).OrderByDescending(keySelector).Limit(skip, row));
                    }  
                } 
                else
                {
                    if (asc)
                    {
                        data = con.Select<T>(con.From<T>().Where(predicate).OrderBy(keySelector).Limit(skip, row).And($"store_id = {_store_id}"));
                    } 
                    else
                    {
                        data = con.Select<T>(con.From<T>().Where(predicate).OrderByDescending(keySelector).Limit(skip, row).And($"store_id = {_store_id}"));
                    }  
                }  

            }
            return data;
        }

        /// <summary>
        /// The caller's expression is modified in place by And when _stores is false, so reusing
        /// the same expression object keeps the added store condition.
        /// </summary>
        public List<T> Select(ServiceStack.OrmLite.SqlExpression<T> expression)
        {
            List<T> data = new List<T>();
            using (var con = DbConnection().Open())
            {

                if (_stores)
                {
                    data = con.Select<T>(expression);
                } 
                else
                {
                    data = con.Select<T>(expression.And($"store_id = {_store_id}"));                                        
                }  

            }
            return data;
        }

        /// <summary>
        /// The sql text is used as a WHERE fragment. In the scoped branch it is ANDed after the
        /// store condition, so it must be a condition only, not a full statement.
        /// </summary>
        public List<T> Select(string sql)
        {
            List<T> data = new List<T>();
                              
            using (var con = DbConnection().Open())
            {

                if (_stores)
                {
                    data = con.Select<T>(sql);
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    data = con.Select<T>(sql_exp.And(sql));                                        
                }  

            }
            return data;
        }

        
        /// <summary>
        /// Matches on the primary-key column by string interpolation of id. If no row matches,
        /// FirstOrDefault yields null even though the return type is non-nullable.
        /// </summary>
        public T Read(int id)
        {
            List<T> data;
            using (var con = DbConnection().Open())
            {

                if (_stores)
                {
                    data = con.Select<T>($"{ReadTablePrimaryId<T>()} = {id}");
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    data = con.Select<T>(sql_exp.And($"{ReadTablePrimaryId<T>()} = {id}"));                                        
                } 
            }
            return data.FirstOrDefault()!;
        }

        /// <summary>
        /// This is the only read here that catches errors. Any exception is reported to Sentry and
        /// the list is returned instead, which is empty if the failure happened before a result was
        /// assigned.
        /// </summary>
        public List<T> Read(bool is_delete)
        {
            List<T> data = new List<T>();
            try
            {
                using (var con = DbConnection().Open())
                {

                    if (_stores)
                    {
                        // C# formats a bool as "True" or "False", so the fragment reads, for
                        // example, is_delete = False.
                        data = con.Select<T>($"is_delete = {is_delete}");
                    } 
                    else
                    {
                        var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                        data = con.Select<T>(sql_exp.And($"is_delete = {is_delete}"));  
                    }  
                    
                                    
                    
                }
                return data;
            }
            catch (Exception ex) {
                Sentry.SentrySdk.CaptureException(ex);
                return data;
            }
        }
        
        public List<T> Read(string query)
        {
            List<T> data = new List<T>();
                              
            using (var con = DbConnection().Open())
            {

                if (_stores)
                {
                    data = con.Select<T>(query);
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    data = con.Select<T>(sql_exp.And(query));                                        
                }
            }
            return data;
        }
        
        /// <summary>
        /// ids is spliced directly into an IN list. For example, col "customer_id" and ids "3,7,9"
        /// give customer_id in (3,7,9).
        /// </summary>
        public List<T> Read(string col, string ids, bool all = false, bool is_delete = false)
        {
            List<T> data = new List<T>();
            // An empty or null col or ids returns an empty list without opening a connection.
            if (string.IsNullOrEmpty(ids) || string.IsNullOrEmpty(col))
            {
                return data;
            }
            using (var con = DbConnection().Open())
            {


                if (_stores)
                {
                    // With all set, is_delete is ignored and deleted and live rows are both
                    // returned.
                    data = all ? con.Select<T>($"{col} in ({ids})") : con.Select<T>($"{col} in ({ids}) AND is_delete = {is_delete}");
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    data = all ? con.Select<T>(sql_exp.And($"{col} in ({ids})")) : con.Select<T>(sql_exp.And($"{col} in ({ids}) AND is_delete = {is_delete}"));  
                }  
            }
            return data;
        }

        /// <summary>
        /// Builds a single equality fragment and delegates. For example, col "order_id" and id 5
        /// become " order_id = 5 AND is_delete = False" when all is false.
        /// </summary>
        public List<T> Read(string col, int id, bool all = false, bool is_delete = false)
        {
            return Read($" {col} = {id}", all, is_delete);
        }

        public List<T> Read(string sql, bool all = false, bool is_delete = false)
        {
            List<T> data;
            using (var con = DbConnection().Open())
            {

                if (_stores)
                {
                    // When all is false, a null sql gives a fragment starting with " AND", because
                    // only the all branch substitutes an empty string.
                    data = all ? con.Select<T>(sql ?? "") : con.Select<T>($"{sql} AND is_delete = {is_delete}");
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    data = all ? con.Select<T>(sql_exp.And(sql ?? "")) : con.Select<T>(sql_exp.And($"{sql} AND is_delete = {is_delete}" ));  
                }  
            }
            return data;
        }
        
        /// <summary>
        /// A keyset-style page: ascending order reads ids from start_id upward, descending reads
        /// from start_id downward. limit caps the number of rows.
        /// </summary>
        public List<T> Read(int start_id, int limit, string orderBy = "datetime_close", string order = "desc", bool all = false, bool is_delete = false)
        {
            List<T> data;
            // orderBy is spliced into SQL, so anything other than letters, digits, underscores and
            // dots falls back to datetime_close. For example, "total desc; x" fails the check.
            if (string.IsNullOrEmpty(orderBy) || !Regex.IsMatch(orderBy, @"^[A-Za-z0-9_.]+$"))
            {
                orderBy = "datetime_close";
            }
            // Any value other than a case-insensitive "asc" becomes "desc". For example, "ASC"
            // gives asc and "up" gives desc.
            order = order.ToLower() == "asc" ? "asc" : "desc";
            using (var con = DbConnection().Open())
            {
                
                if (_stores)
                {
                    if (order.ToLower() == "asc")
                    {
                        // Ascending example: start_id 100 and limit 50 give id >= 100 ... ORDER BY
                        // datetime_close asc LIMIT 50. The id filter always uses the literal id
                        // column, not ReadTablePrimaryId.
                        data = all ? con.Select<T>($"id >= {start_id} ORDER BY {orderBy} {order} LIMIT {limit}") : con.Select<T>($"id >= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy}  {order} LIMIT {limit}");
                    } 
                    else
                    {
                        data = all ? con.Select<T>($"id <= {start_id} ORDER BY {orderBy}  {order} LIMIT {limit}") : con.Select<T>($"id <= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT {limit}");
                    }  
                } 
                else
                {

                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    if (order.ToLower() == "asc")
                    {
                        // The ORDER BY and LIMIT text rides inside the And fragment, so it ends up
                        // appended after the store condition in the generated WHERE.
                        data = all ? con.Select<T>(sql_exp.And($"id >= {start_id} ORDER BY {orderBy} {order} LIMIT {limit}")) : con.Select<T>(sql_exp.And($"id >= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy}  {order} LIMIT {limit}"));
                    } 
                    else
                    {
                        data = all ? con.Select<T>(sql_exp.And($"id <= {start_id} ORDER BY {orderBy}  {order} LIMIT {limit}")) : con.Select<T>(sql_exp.And($"id <= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT {limit}"));  
                    }  
                } 

            }
            return data;
        }

        /// <summary>
        /// Both bounds are exclusive, since the comparisons are strict. Rows are ordered by primary
        /// key ascending. start and end are passed as values, not spliced into the SQL text.
        /// </summary>
        public List<T> ReadByDatetime(string start, string end, bool all = false, bool is_delete = false)
        {
            List<T> data;
            using (var con = DbConnection().Open())
            {

                if (_stores)
                {
                    data = all ? con.Select<T>($"datetime_close > @start AND datetime_close < @end ORDER BY {ReadTablePrimaryId<T>()} ASC", new { start, end }) : con.Select<T>($"datetime_close > @start AND datetime_close < @end AND is_delete = {is_delete} ORDER BY {ReadTablePrimaryId<T>()} ASC", new { start, end });
                } 
                else
                {
                    var sql_exp = con.From<T>().Where(x => (x as EntityBase)!.store_id == _store_id);
                    // Here OrmLite's And fills the {0} and {1} placeholders from start and end.
                    // The doubled braces keep them literal through C# interpolation.
                    data = all ? con.Select<T>(sql_exp.And($"datetime_close > {{0}} AND datetime_close < {{1}} ORDER BY {ReadTablePrimaryId<T>()} ASC", start, end)) : con.Select<T>(sql_exp.And($"datetime_close > {{0}} AND datetime_close < {{1}} AND is_delete = {is_delete} ORDER BY {ReadTablePrimaryId<T>()} ASC", start, end));  
                }  
                
            }
            return data;
        }

        /// <summary>
        /// Returns one value of any type G mapped from sql. No store condition is applied here,
        /// whatever _stores is, so the caller's SQL alone decides the scope.
        /// </summary>
        protected G Single<G>(string sql)
        {
            G temp;
            using (var db = DbConnection().Open())
            {
                temp = db.Single<G>(sql);
            }
            return temp;
        }                       
        #endregion
    }
}
