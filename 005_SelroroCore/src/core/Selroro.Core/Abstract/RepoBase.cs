/*
 * Generic data-access base that reads, counts, checks, inserts, updates and deletes rows of type T
 * in a MySQL database through OrmLite. Each public method opens its own connection from
 * OpenConnection and disposes it before returning, so no connection or transaction is shared
 * between calls. Most reads and existence checks take one of two paths chosen by _stores: with it
 * set, the query runs as given; otherwise a store_id equal to _store_id is ANDed into the WHERE
 * clause. Writes and deletes never add that store condition. Many overloads splice caller strings
 * directly into SQL text, so column names, id lists and fragments must already be valid SQL.
 */
using System;

using Selroro.Core.Common;
using Selroro.Core.Entity.Abstract;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Linq.Expressions;
using ServiceStack.DataAnnotations;
using static System.Convert;
using static System.Linq.Enumerable;
using ServiceStack.OrmLite;
using System.Reflection;

namespace Selroro.Core.Abstract
{
    public abstract class RepoBase<T> : IRepo<T> where T : new()
    {

       
        /// <summary>
        /// When true, reads skip the store filter and see rows of all stores; when false, they see
        /// only rows whose store_id equals _store_id.
        /// </summary>
        protected readonly bool _stores;
        protected readonly int _store_id;
        /// <summary>
        /// The configuration flag can only switch _stores on: if DEFAULT_STORES is false, the
        /// stores argument decides; if it is true, _stores is true whatever was passed.
        /// </summary>
        protected RepoBase( bool stores = false )
        {
            _store_id = Infrastructure.CoreConfiguration.GetLicenseId();
            _stores = stores;
            if (Infrastructure.CoreConfiguration.DEFAULT_STORES)
            {
                _stores = Infrastructure.CoreConfiguration.DEFAULT_STORES;
            }
        }

        public List<T> Read()
        {
            List<T> list;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    list = db.Select<T>();
                }
                else
                {
                    // The filter is written against EntityBase.store_id, so OrmLite maps it to T's
                    // store_id column; T's table needs that column for this branch.
                    list = db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id));
                }
            }

            return list;
        }

        public List<T> Select(Expression<Func<T, bool>> predicate)
        {
            var list = new List<T>();
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    list = db.Select<T>(predicate);
                }
                else
                {
                    // The store condition comes first and the caller's predicate is ANDed after
                    // it, so a predicate cannot widen the result to other stores.
                    var sql = db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And(predicate);
                    list = db.Select(sql);
                }

            }
            return list;
        }

        /// <summary>
        /// skip and row go to Limit as offset and row count; for example skip 40 and row 20 return
        /// rows 41 to 60 in the order set by keySelector.
        /// </summary>
        public List<T> Select(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> keySelector, int skip, int row, bool asc = true)
        {
            var list = new List<T>();
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    if (asc)
                    {
                        list = db.Select(db.From<T>().Where(predicate)
                            .OrderBy(keySelector).Limit(skip, row));
                    }
                    else
                    {
                        list = db.Select(db.From<T>().Where(predicate)
                            .OrderByDescending(keySelector).Limit(skip, row));
                    }
                }
                else
                {
                    if (asc)
                    {
                        // The store condition is added to the same WHERE clause as predicate, even
                        // though And is called after OrderBy and Limit.
                        list = db.Select(db.From<T>().Where(predicate)
                            .OrderBy(keySelector).Limit(skip, row)
                            .And($"store_id = {_store_id}"));
                    }
                    else
                    {
                        list = db.Select(db.From<T>().Where(predicate)
                            .OrderByDescending(keySelector).Limit(skip, row)
                            .And($"store_id = {_store_id}"));
                    }
                }

            }
            return list;
        }

        public List<T> Select(SqlExpression<T> expression)
        {
            var list = new List<T>();
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    list = db.Select(expression);
                }
                else
                {
                    // And adds to the caller's expression object itself, so an expression passed
                    // here again already carries the store condition.
                    list = db.Select(expression.And($"store_id = {_store_id}"));
                }

            }
            return list;
        }

        public T Read(int id)
        {
            List<T> list;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    // The key column name comes from ReadTablePrimaryId, so a primary key with an
                    // Alias is matched by that alias rather than by "id".
                    list = db.Select<T>($"{ReadTablePrimaryId<T>()} = {id}");
                }
                else
                {
                    list = db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And($"{ReadTablePrimaryId<T>()} = {id}"));
                }
            }
            // When nothing matches, FirstOrDefault gives default(T), which is null for reference
            // types.
            return list.FirstOrDefault();
        }

        public List<T> Read(bool is_delete)
        {
            var list = new List<T>();
            try
            {
                using (IDbConnection db = OpenConnection().Open())
                {
                    if (_stores)
                    {
                        // The bool is written as True or False, which MySQL reads as 1 or 0.
                        list = db.Select<T>($"is_delete = {is_delete}");
                    }
                    else
                    {
                        list = db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                            .And($"is_delete = {is_delete}"));

                    }
                }
                return list;
            }
            catch
            {
                return list;
            }
        }

        /// <summary>
        /// query is a raw WHERE fragment; in the filtered branch it is ANDed after the store
        /// condition.
        /// </summary>
        public List<T> Read(string query)
        {
            List<T> list = new List<T>();
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    list = db.Select<T>(query);
                }
                else
                {
                    list = db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And(query));

                }
            }
            return list;
        }

        public List<T> Read(string col, string ids, bool all = false, bool is_delete = false)
        {
            List<T> list = new List<T>();
            // An empty column name or id list returns an empty list without opening a connection,
            // since "col IN ()" would not be valid SQL.
            if (string.IsNullOrEmpty(ids) || string.IsNullOrEmpty(col))
            {
                return list;
            }
            
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    // ids is a comma-separated list inserted verbatim; for example col "id", ids
                    // "3,5" and all false give "id IN (3,5) AND is_delete = False". With all true,
                    // deleted rows are included.
                    list = all ? db.Select<T>(col + " IN (" + ids + ")") : db.Select<T>($"{col} IN ({ids}) AND is_delete = {is_delete}");
                }
                else
                {

                    list = all ? db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id).And($"{col} IN ({ids})"))
                        : db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And($"{col} IN ({ids}) AND is_delete = {is_delete}"));

                }
            }
            return list;
        }

        public List<T> Read(string col, int id, bool all = false, bool is_delete = false)
        {
            // The named argument sql binds only to the Read(string sql, bool, bool) overload, so
            // this call is not taken as Read(col, ids, ...).
            return Read(sql: $"{col} = {id}", all, is_delete);
        }

        public List<T> Read(string sql, bool all = false, bool is_delete = false)
        {
            List<T> list;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    // With all true a null sql becomes an empty string; with all false the
                    // is_delete test is appended after sql with AND.
                    list = all ? db.Select<T>(sql == null ? string.Empty : sql) : db.Select<T>($"{sql} AND is_delete = {is_delete}");
                }
                else
                {
                    list = all ? db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And(sql == null ? string.Empty : sql)) : db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And($"{sql} AND is_delete = {is_delete}"));

                }
            }
            return list;
        }

        /// <summary>
        /// Pages by id from start_id: an order equal to "desc" in any case takes ids at or below
        /// start_id, any other value takes ids at or above it. For example start_id 100, limit 20,
        /// order "DESC" selects "id &lt;= 100 ORDER BY id DESC LIMIT 0,20". The comparison column
        /// is always "id", and orderBy and order are inserted verbatim.
        /// </summary>
        public List<T> Read(int start_id, int limit, string orderBy = "id", string order = "ASC", bool all = false, bool is_delete = false)
        {
            List<T> list;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    // ToLower is called on order, so a null order throws.
                    if (order.ToLower() == "desc")
                    {
                        list = all ? db.Select<T>($"id <= {start_id} ORDER BY {orderBy} {order} LIMIT 0,{limit}") : db.Select<T>($"id <= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT 0,{limit}");
                    }
                    else
                    {
                        list = all ? db.Select<T>($"id >= {start_id} ORDER BY {orderBy} {order} LIMIT 0,{limit}") : db.Select<T>($"id >= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT 0,{limit}");
                    }
                }
                else
                {
                    if (order.ToLower() == "desc")
                    {
                        list = all ? db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                            .And($"id <= {start_id} ORDER BY {orderBy} {order} LIMIT 0,{limit}")) : db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                            .And($"id <= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT 0,{limit}"));
                    }
                    else
                    {
                        list = all ? db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                            .And($"id >= {start_id} ORDER BY {orderBy} {order} LIMIT 0,{limit}")) : db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                            .And($"id >= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT 0,{limit}"));
                    }

                }

            }
            return list;
        }

        public List<T> Read(string start, string end, bool all = false)
        {
            List<T> list;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    // BETWEEN includes both ends; start and end pass through EscapeSqlValue before
                    // being quoted, and with all false deleted rows are dropped by "is_delete =
                    // 0".
                    list = all ? db.Select<T>("created_at BETWEEN '" + EscapeSqlValue(start) + "' AND '" + EscapeSqlValue(end) + "'") : db.Select<T>("created_at BETWEEN '" + EscapeSqlValue(start) + "' AND '" + EscapeSqlValue(end) + "' AND is_delete = 0");
                }
                else
                {
                    list = all ? db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id).And("created_at BETWEEN '" + EscapeSqlValue(start) + "' AND '" + EscapeSqlValue(end) + "'"))
                        : db.Select(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id).And($"created_at BETWEEN '{EscapeSqlValue(start)}' AND '{EscapeSqlValue(end)}' AND is_delete = { 0}"));

                }
            }
            return list;
        }
        /// <summary>
        /// Runs a complete SQL statement on a fresh connection and maps its first result row to G,
        /// with no store condition added.
        /// </summary>
        protected G Single<G>(string sql)
        {
            G obj;
            using (IDbConnection db = OpenConnection().Open())
            {

                obj = db.Single<G>(sql);
            }
            return obj;
        }
        public long LastRowId()
        {
            long row = 0;
            using (OpenConnection().Open())
            {
                // Both statements take the single highest id; the filtered one limits it to this
                // store, with store_id written as a quoted literal.
                var sql = _stores ?
                    "SELECT id FROM " + ReadDatabaseTableName<T>() + " ORDER BY id DESC LIMIT 1" :
                    $"SELECT id FROM {ReadDatabaseTableName<T>()} WHERE store_id = '{_store_id}' ORDER BY id DESC LIMIT 1";
                // Single opens its own connection, so the query does not run on the connection
                // opened just above.
                row = Single<long>(sql);
            }
            return row;
        }

        public long Count()
        {
            long count = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    count = db.Count<T>();

                }
                else
                {
                    count = db.Count(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id));
                }

            }

            return count;
        }

        public long Count(Expression<Func<T, bool>> expression)
        {
            long count = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    count = db.Count<T>(expression);

                }
                else
                {
                    count = db.Count(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And(expression));
                }

            }
            return count;
        }

        public bool Exist(int Id, bool all = false)
        {
            bool exist = false;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    // The anonymous object's property names become column equality tests; without
                    // all, a row must also have is_delete = 0 to count.
                    exist = all ? db.Exists<T>(new { Id = Id }) : db.Exists<T>(new { Id, is_delete = 0 });
                }
                else
                {
                    exist = all ? db.Exists<T>(new { Id, store_id = _store_id }) : db.Exists<T>(new { Id, is_delete = 0, store_id = _store_id });
                }


            }
            return exist;
        }

        public bool Exist(string col, int id, bool all = false, bool is_delete = false)
        {
            // Builds a text condition and delegates to Exist(string), which adds the store
            // condition when _stores is false.
            var query = all ? $"{col} = {id}" : $"{col} = {id} AND is_delete = {is_delete}";
            return Exist(query);
        }

        public bool Exist(string key, string value, bool all = false, bool is_delete = false)
        {
            // Only value is escaped and quoted; key is a column name inserted as is. For example
            // value a'b becomes 'a''b'.
            var query = all ? key + " = '" + EscapeSqlValue(value) + "'" : $"{key} = '{EscapeSqlValue(value)}' AND is_delete = {is_delete}";
            return Exist(query);
        }

        public bool Exist(Expression<Func<T, bool>> expression)
        {
            var exist = false;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    exist = db.Exists<T>(expression);
                }
                else
                {
                    exist = db.Exists<T>(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And(expression));
                }
            }
            return exist;
        }

        public bool Exist(string query)
        {
            bool exist = false;
            using (IDbConnection db = OpenConnection().Open())
            {
                if (_stores)
                {
                    exist = db.Exists<T>(query);
                }
                else
                {
                    exist = db.Exists<T>(db.From<T>().Where(i => (i as EntityBase).store_id == _store_id)
                        .And(query));
                }
            }
            return exist;
        }

        public long Create(T entity)
        {
            long Id = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                // Passing true asks OrmLite to return the new row's auto-increment id instead of
                // an affected-row count.
                Id = db.Insert<T>(entity, true);
            }
            return Id;
        }

        /// <summary>
        /// Returns true when at least one row was affected. Neither branch narrows by store, so the
        /// row is matched by its key alone.
        /// </summary>
        public bool Delete(int id, bool hard_delete = false)
        {

            if (hard_delete)
            {
                int status = 0;
                using (IDbConnection db = OpenConnection().Open())
                {
                    status = db.DeleteById<T>(id);
                }
                if (status != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                int status = 0;
                using (IDbConnection db = OpenConnection().Open())
                {
                    // A soft delete only sets is_delete to 1; reads that pass all = false or
                    // is_delete = false then leave the row out.
                    string sql = $"UPDATE {ReadDatabaseTableName<T>()} SET is_delete = 1 WHERE {ReadTablePrimaryId<T>()} = '{id}'";
                    status = db.ExecuteSql(sql);
                }
                if (status != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// Same deletes as above but by an arbitrary column, so several rows can be hit at once,
        /// and the affected count is not returned.
        /// </summary>
        public void Delete(string col, int id, bool hard_delete = false)
        {
            if (hard_delete)
            {
                using (IDbConnection db = OpenConnection().Open())
                {
                    string sql = $"DELETE FROM {ReadDatabaseTableName<T>()} WHERE {col} = '{id}'";
                    db.ExecuteSql(sql);
                }

            }
            else
            {
                using (IDbConnection db = OpenConnection().Open())
                {
                    string sql = $"UPDATE {ReadDatabaseTableName<T>()} SET is_delete = 1 WHERE {col} = '{id}'";
                    db.ExecuteSql(sql);
                }
            }
        }
        
        /// <summary>
        /// A new factory is built on each call from the configured connection string with the MySQL
        /// dialect; callers Open it and dispose the connection.
        /// </summary>
        public OrmLiteConnectionFactory OpenConnection()
        {
            return new OrmLiteConnectionFactory(Infrastructure.CoreConfiguration.GetConnectionString(), MySqlDialect.Provider);
        }

        /// <summary>
        /// Any exception reads as false, so an unreachable database looks the same as a missing
        /// table.
        /// </summary>
        public bool TableExist()
        {
            try
            {
                bool exist = false;
                using (IDbConnection db = OpenConnection().Open())
                {
                    exist = db.TableExists<T>();
                }
                return exist;
            }
            catch (Exception)
            {
                return false;
            }

        }

        public bool Save(T entity)
        {

            bool status = false;
            using (IDbConnection db = OpenConnection().Open())
            {
                // Save inserts when the entity's key is new and updates otherwise; it returns true
                // when it inserted.
                status = db.Save(entity);
            }

            return status;
        }

        public int SaveAll(IEnumerable<T> list)
        {
            int status = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                status = db.SaveAll<T>(list);
            }
            return status;
        }

        public int ImportAll(IEnumerable<T> list)
        {
            // Turning AutoIncrement off makes InsertAll write the primary keys already in the
            // entities. The flag lives in OrmLite's shared per-type metadata, so it affects every
            // use of T until the reset below, which runs only after InsertAll returns. The method
            // returns 1 regardless of how many rows were inserted.
            OrmLiteConfig.GetModelMetadata(typeof(T)).PrimaryKey.AutoIncrement = false;
            using (IDbConnection db = OpenConnection().Open())
            {
                db.InsertAll(list);
            }
            OrmLiteConfig.GetModelMetadata(typeof(T)).PrimaryKey.AutoIncrement = true;
            return 1;
        }

        public long Update(T entity)
        {
            long row;
            using (IDbConnection db = OpenConnection().Open())
            {
                // Updates the row matched by the entity's primary key and returns the affected-row
                // count.
                row = db.Update(entity);
            }
            return row;
        }


        public int UpdateOnly(T entity, Expression<Func<T, object>> onlyFields = null, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null)
        {
            int row = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                // Only the fields in onlyFields are written, on the rows matched by where.
                row = db.UpdateOnly(entity, onlyFields, where, commandFilter);
            }
            return row;
        }

        public int UpdateOnly(Expression<Func<T>> updateFields, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null)
        {
            int row = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                // updateFields is a member-init expression whose assigned properties give both the
                // columns and their new values.
                row = db.UpdateOnly(updateFields, where, commandFilter);
            }
            return row;
        }

        public int UpdateAdd(Expression<Func<T>> updateFields, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null)
        {
            int row = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                // UpdateAdd adds the given values to the current column values instead of
                // replacing them.
                row = db.UpdateAdd(updateFields, where, commandFilter);
            }
            return row;
        }

        public int UpdateAdd(Expression<Func<T>> updateFields, SqlExpression<T> q, Action<IDbCommand> commandFilter = null)
        {
            int row = 0;
            using (IDbConnection db = OpenConnection().Open())
            {
                row = db.UpdateAdd(updateFields, q, commandFilter);
            }
            return row;
        }

        public long Update(string col, int id, decimal quantity)
        {
            // Adds quantity to col in place; for example col "stock", id 7, quantity -2 give "SET
            // stock = stock + -2 WHERE id = 7", so a negative quantity decreases.
            var sql = $"UPDATE {ReadDatabaseTableName<T>()} SET {col} = {col} + {quantity} WHERE {ReadTablePrimaryId<T>()} = {id}";
            return Update(sql);
        }

        public long Update(string col, string id_col, int id, decimal quantity)
        {
            var sql = $"UPDATE {ReadDatabaseTableName<T>()} SET {col} = {col} + {quantity} WHERE {id_col} = {id}";
            return Update(sql);
        }

        /// <summary>
        /// Executes any statement as given, with no store condition, and returns the affected-row
        /// count.
        /// </summary>
        public long Update(string sql)
        {
            long row;
            using (IDbConnection db = OpenConnection().Open())
            {
                row = db.ExecuteSql(sql);
            }
            return row;
        }

        protected string ReadDatabaseTableName<TE>()
        {
            // The table name is the Alias on the class when present, otherwise the bare class
            // name.
            var tableAttr = typeof(TE).GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault() as AliasAttribute;
            if (tableAttr?.Name != null)
            {
                return tableAttr.Name;
            }
            return typeof(TE).Name;
        }

        /// <summary>
        /// Only a public instance property carrying both PrimaryKey and Alias supplies the column
        /// name; if several do, the last one found wins. A PrimaryKey property without Alias still
        /// yields "id".
        /// </summary>
        protected string ReadTablePrimaryId<TE>()
        {
            PropertyInfo[] properties = typeof(TE).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            AliasAttribute columnAttr = null;
            foreach (PropertyInfo info in properties)
            {
                if (info.GetCustomAttributes(typeof(AliasAttribute), true).Length > 0 && info.GetCustomAttributes(typeof(PrimaryKeyAttribute), true).Length > 0)
                {
                    columnAttr = info.GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault() as AliasAttribute;
                }

            }
            if (columnAttr != null)
            {
                return columnAttr.Name;
            }
            else
            {
                return "id";
            }
        }

        private static string EscapeSqlValue(string value)
        {
            // Backslashes are doubled because MySQL treats them as escapes by default, and single
            // quotes are doubled to stay inside the literal; for example a\b'c becomes a\\b''c,
            // and null gives null.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
