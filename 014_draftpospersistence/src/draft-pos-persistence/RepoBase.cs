using System;
using System.Collections.Generic;
using ServiceStack.OrmLite;
using System.Data;
using System.Linq.Expressions;
using System.Linq;
using ServiceStack.DataAnnotations;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Selroro.Persistence.Shared
{

    public abstract class RepoBase<T> where T: new()
    {
        /// <summary>
        /// returns connection 
        /// </summary>
        /// <returns></returns>
        public abstract OrmLiteConnectionFactory DbConnection();

        /// <summary>
        /// returns all rows in the table
        /// </summary>
        /// <returns></returns>
        public List<T> Read()
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Select<T>();
            }
        }

        /// <summary>
        /// returns all rows in the table with the condition
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public List<T> Select(Expression<Func<T, bool>> predicate, int rows, int skip)
        {
            var rssult = new List<T>();
            using (IDbConnection db = DbConnection().Open())
            {
                rssult = db.Select<T>(predicate);
            }
            return rssult;
        }

        /// <summary>
        /// returns all rows in the table with the condition
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public List<T> Select(Expression<Func<T, bool>> predicate)
        {
            var rssult = new List<T>();
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Select<T>(predicate);
            }
        }

        /// <summary>
        /// returns all rows in the table using sql
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<T> Select(string sql)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Select<T>(sql);
            }
        }

        /// <summary>
        /// Read table by expression
        /// </summary>
        /// <param name="expression"></param>
        public List<T> Select(SqlExpression<T> expression)
        {
            var result = new List<T>();
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Select(expression);
            }
        }

        /// <summary>
        /// returns a row with matching id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T Read(int id)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Select<T>($"id = {id}").FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns all rows where is_delete matches
        /// </summary>
        /// <param name="is_delete"></param>
        /// <returns></returns>
        public List<T> Read(bool is_delete)
        {
            var result = new List<T>();
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Select<T>($"is_delete = {is_delete}");
            }
        }

        /// <summary>
        /// Returns table rows with a custom query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public List<T> Read(string query)
        {
            var result = new List<T>();
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Select<T>(query);
            }
        }

        /// <summary>
        /// Returns table rows in a comma separated string of Ids in the first column, 
        /// These ids can belong to a foreign key
        /// NB: is_delete false is default
        /// </summary>
        /// <param name="ids"></param>
        public List<T> Read(string col, string ids, bool all = false, bool is_delete = false)
        {
            var result = new List<T>();
            if (String.IsNullOrEmpty(ids) || String.IsNullOrEmpty(col)) return result;
            using (IDbConnection db = DbConnection().Open())
            {
                result = all == true ?
                    db.Select<T>(col + " in (" + ids + ")") :
                     db.Select<T>($"{col} in ({ids}) AND is_delete = {is_delete}");

            }
            return result;
        }


        /// <summary>
        /// Returns rows in a database table, where col = id
        /// is delete false is default
        /// </summary>
        /// <param name="id"></param>
        public List<T> Read(string col, int id, bool all = false, bool is_delete = false)
        {
            var sql = $" {col} = {id}";
            return Read(sql, all, is_delete);
        }

        public List<T> Read(string sql, bool all = false, bool is_delete = false)
        {
            List<T> list;
            using (IDbConnection db = DbConnection().Open())
            {
                list = all == true ?
                    db.Select<T>(sql ?? "") :
                    db.Select<T>($"{sql} AND is_delete = {is_delete}");
            }
            return list;
        }

        /// <summary>
        /// Returns a range of records from the model table
        /// </summary>
        public List<T> Read(int start_id, int limit, string orderBy = "id", string order = "ASC", bool all = false, bool is_delete = false)
        {
            var list = new List<T>();

            using (IDbConnection db = DbConnection().Open())
            {
                if (order.ToLower() == "asc")
                {
                    list = all == true ?
                    db.Select<T>($"id >= {start_id} ORDER BY {orderBy} {order} LIMIT {limit}") :
                    db.Select<T>($"id >= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy}  {order} LIMIT {limit}");
                }
                else
                {
                    list = all == true ?
                    db.Select<T>($"id <= {start_id} ORDER BY {orderBy}  {order} LIMIT {limit}") :
                    db.Select<T>($"id <= {start_id} AND is_delete = {is_delete} ORDER BY {orderBy} {order} LIMIT {limit}");
                }
            }

            return list;
        }

        /// <summary>
        /// Reads table using start and end datetime
        /// </summary>
        /// <returns></returns>
        public List<T> ReadByDatetime(string start, string end, bool all = false, bool is_delete = false)
        {
            var list = new List<T>();

            using (IDbConnection db = DbConnection().Open())
            {
                list = all == true ?
                    db.Select<T>("datetime_close > @start AND datetime_close < @end ", new { start, end }) :
                    db.Select<T>($"datetime_close > @start AND datetime_close < @end AND is_delete = {is_delete}", new { start, end });
            }

            return list;
        }

        /// <summary>
        /// Gets the first column value of the first record
        /// </summary>
        /// <returns></returns>
        public G Single<G>(string sql)
        {
            G res;
            using (IDbConnection db = DbConnection().Open())
            {
                res = db.Single<G>(sql);
            }
            return res;
        }


        public long LastRowId()
        {
            var res = (long)0;
            using (IDbConnection conn = DbConnection().Open())
            {
                var sql = "SELECT " + ReadTablePrimaryId<T>() + " FROM " + ReadDatabaseTableName<T>() +
                    " ORDER BY " + ReadTablePrimaryId<T>() + " DESC LIMIT 1";
                res = Single<long>(sql);
            }

            return res;
        }

        /// <summary>
        /// Returns number of rows in the database table
        /// </summary>
        public long Count()
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Count<T>();
            }
        }

        /// <summary>
        /// Count the number of rows in the database table by the condition in the expression
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public long Count(Expression<Func<T, bool>> expression)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Count<T>(expression);
            }
        }

        /// <summary>
        /// returns true / false if the id (Id int) exist
        /// NB: is_delete is default false
        /// </summary>
        /// <param name="Id"></param>
        public bool Exist(int Id, bool all = false)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return all == true ?
                    db.Exists<T>(new { Id }) :
                    db.Exists<T>(new { Id, is_delete = 0 });
            }
        }

        /// <summary>
        ///  returns true / false if the id (Id int) exist
        /// NB: is_delete is default false 
        /// </summary>
        /// <param name="col"></param>
        /// <param name="id"></param>
        public bool Exist(string col, int id, bool all = false, bool is_delete = false)
        {
            string query = all == true ? $" {col} = {id}" :
                $" {col} = {id} AND is_delete = {is_delete}";
            return Exist(query);
        }

        /// <summary>
        /// returns true / false if the key and the value exist exist
        /// NB: is_delete is default false
        /// </summary>
        public bool Exist(string key, string value, bool all = false, bool is_delete = false)
        {
            var query = all == true ? $"{key} = @value " :
                $"{key} = @value AND is_delete = {is_delete}";

            using (IDbConnection db = DbConnection().Open())
            {
                return db.Exists<T>(query, new { value });
            }
        }

        /// <summary>
        /// returns true / false if the expression exists
        /// it does not filter using is_delete nor Id
        /// </summary>
        /// <param name="expression"></param>
        public bool Exist(Expression<Func<T, bool>> expression)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Exists<T>(expression);
            }
        }

        public bool Exist(string query)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Exists<T>(query);
            }
        }


        /// <summary>
        /// Saves a new model record returns row id of the saved model
        /// new row
        /// </summary>
        /// <param name="entity"></param>
        public long Create(T entity)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Insert(entity, selectIdentity: true);
            }
        }



        /// <summary>
        /// Deletes a record by id
        /// Sets is_delete = 1, or permanently deletes row when hard_delete is true
        /// Returns true if a row was affected, otherwise false
        /// </summary>
        /// <param name="id"></param>
        /// <param name="hard_delete"></param>
        public bool Delete(int id, bool hard_delete = false)
        {
            if (hard_delete)
            {
                var result = 0;
                using (IDbConnection db = DbConnection().Open())
                {
                    result = db.DeleteById<T>(id);
                }
                if (result != 0) return true;
                else return false;
            }

            else
            {
                var affectedRow = 0;

                using (IDbConnection conn = DbConnection().Open())
                {
                    var sql = string.Format("UPDATE `{0}` SET is_delete = 1 WHERE {1} = {2}", ReadDatabaseTableName<T>(), ReadTablePrimaryId<T>(), id);
                    affectedRow = conn.ExecuteSql(sql);
                }
                if (affectedRow != 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Delete records where col = id, e.g. by a foreign key
        /// Sets is_delete = 1, or permanently deletes rows when hard_delete is true
        /// </summary>
        /// <param name="col"></param>
        /// <param name="id"></param>
        /// <param name="hard_delete"></param>
        public void Delete(string col, int id, bool hard_delete = false)
        {
            if (hard_delete)
            {
                using (IDbConnection db = DbConnection().Open())
                {
                    string del = $"DELETE FROM `{ReadDatabaseTableName<T>()}` WHERE {col} = {id}";
                    db.ExecuteSql(del);
                }
            }

            else
            {
                using (IDbConnection db = DbConnection().Open())
                {
                    string del = $"UPDATE `{ReadDatabaseTableName<T>()}` SET is_delete = 1 WHERE {col} = {id}";
                    db.ExecuteSql(del);
                }
            }
        }

        /// <summary>
        /// checks for existence of models database table
        /// returns false if not exists
        /// </summary>
        public bool TableExist()
        {
            var exist = false;
            using (IDbConnection db = DbConnection().Open())
            {
                exist = db.TableExists<T>();
            }

            return exist;
        }

        /// <summary>
        /// saves or creates a new dynamic Model
        /// save row to database
        /// returns true or false
        /// </summary>
        public virtual bool Save(T entity)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Save(entity);
            }
        }

        /// <summary>
        /// saves all rows in the list param returns number of affected rows
        /// sends it to database regardless of changes
        /// </summary>
        /// <param name="list"></param>
        public int SaveAll(IEnumerable<T> list)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.SaveAll(list);
            }
        }

        public int ImportAll(IEnumerable<T> list)
        {
            var model = OrmLiteConfig.GetModelMetadata(typeof(T));
            model.PrimaryKey.AutoIncrement = false;

            using (IDbConnection db = DbConnection().Open())
            {
                db.InsertAll(list);
            }

            model.PrimaryKey.AutoIncrement = true;

            return 1;
        }

    
        /// <summary>
        /// updates the database with object signature
        /// NB returns number of affected rows
        /// NB: condition: model should have id and id should not be 0
        /// </summary>
        public long Update(T entity)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.Update(entity);
            }
        }

        public int UpdateOnly(T entity, Expression<Func<T, object>> onlyFields = null, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.UpdateOnly(entity, onlyFields, where, commandFilter);
            }
        }

        public int UpdateOnly(Expression<Func<T>> updateFields, Expression<Func<T, bool>> where = null,
            Action<IDbCommand> commandFilter = null)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.UpdateOnly<T>(updateFields, where, commandFilter);
            }
        }

        public int UpdateAdd(Expression<Func<T>> updateFields, Expression<Func<T, bool>> where = null,
            Action<IDbCommand> commandFilter = null)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.UpdateAdd<T>(updateFields, where, commandFilter);
            }
        }

        public int UpdateAdd(Expression<Func<T>> updateFields, SqlExpression<T> SqlExpression,
            Action<IDbCommand> commandFilter = null)
        {
            using (IDbConnection db = DbConnection().Open())
            {
                return db.UpdateAdd<T>(updateFields, SqlExpression, commandFilter);
            }
        }

        /// <summary>
        /// Updates a record using generic columns and values
        /// </summary>
        /// <param name="col"></param>
        /// <param name="id"></param>
        /// <param name="quantity"></param>
        public long Update(string col, int id, decimal quantity)
        {
            string sql = string.Format("UPDATE {0} SET `{1}` = `{2}` + {3} WHERE {4} = {5}",
                        ReadDatabaseTableName<T>(), col, col, quantity, ReadTablePrimaryId<T>(), id);
            return Update(sql);
        }

        /// <summary>
        /// Updates a record given table id column, id_col
        /// </summary>
        /// <param name="col"></param>
        /// <param name="id_col"></param>
        /// <param name="id"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public long Update(string col, string id_col, int id, decimal quantity)
        {
            string sql = string.Format("UPDATE {0} SET `{1}` = `{2}` + {3} WHERE {4} = {5}",
                            ReadDatabaseTableName<T>(), col, col, quantity,
                            id_col, id);
            return Update(sql);
        }

        /// <summary>
        /// Run a general sql
        /// </summary>
        /// <param name="sql"></param>
        public long Update(string sql)
        {
            var row_id = (long)0;
            using (IDbConnection db = DbConnection().Open())
            {
                row_id = db.ExecuteSql(sql);
            }
            return row_id;
        }


        public string ReadDatabaseTableName<TE>()
        {
            var tableName = typeof(TE).GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault() as AliasAttribute;
            if (tableName?.Name != null)
                return tableName.Name;

            return typeof(TE).Name;
        }

        public string ReadTablePrimaryId<TE>()
        {
            var allProperties = typeof(TE).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            AliasAttribute alias = null;

            foreach (var prop in allProperties)
            {
                if ((prop.GetCustomAttributes(typeof(AliasAttribute), true)).Count() > 0 && prop.IsDefined(typeof(PrimaryKeyAttribute), true))
                {
                    alias = prop.GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault() as AliasAttribute;
                }
            }

            if (alias != null) return alias.Name;

            return "id";
        }



        public async Task<T> ReadAsync(int id)
        {
            using var db = await DbConnection().OpenAsync();
            return (await db.SelectAsync<T>($"{ReadTablePrimaryId<T>()} = {id}")).FirstOrDefault();
        }

        public async Task<T> SingleByIdAsync(string id, CancellationToken cts = default)
        {
            using var db = await DbConnection().OpenAsync(cts);
            return await db.SingleByIdAsync<T>(id, cts);
        }

        public async Task<List<T>> SelectAsync(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default)
        {
            using var db = await DbConnection().OpenAsync(cancellationToken);
            return await db.SelectAsync<T>(predicate, cancellationToken);
        }


        public async Task<T> SingleAsync(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default)
        {
            using var db = await DbConnection().OpenAsync(cancellationToken);
            return await db.SingleAsync(predicate, cancellationToken);
        }

        public async Task<bool> ExistAsync(Expression<Func<T, bool>> expression)
        {
            using var db = await DbConnection().OpenAsync();
            return await db.ExistsAsync(expression);
        }

        public async Task<TKey> ScalarAsync<TKey>(Expression<Func<T, object>> expression)
        {
            using var db = await DbConnection().OpenAsync();
            return await db.ScalarAsync<T, TKey>(expression);
        }

        public async Task<bool> SaveAsync(T entity, CancellationToken cts = default)
        {
            using var db = await DbConnection().OpenAsync(cts);
            return await db.SaveAsync(entity, cts);
        }

        public async Task<long> InsertAsync(T entity)
        {
            using var db = await DbConnection().OpenAsync();
            return await db.InsertAsync(entity, selectIdentity: false);
        }

        public async Task<int> DeleteAsync(int id, bool hardDelete = false)
        {
            if (hardDelete)
            {
                using var db = await DbConnection().OpenAsync();
                return await db.DeleteByIdAsync<T>(id);
            }
            else
            {
                using var db = await DbConnection().OpenAsync();
                string sql = $"UPDATE `{ReadDatabaseTableName<T>()}` SET is_delete = 1 WHERE {ReadTablePrimaryId<T>()} = {id}";
                return await db.ExecuteSqlAsync(sql);
            }
        }

        public async Task<int> UpdateOnlyAsync(T entity, Expression<Func<T, object>> onlyFields = null, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null)
        {
            using var db = await DbConnection().OpenAsync();
            return await db.UpdateOnlyAsync(entity, onlyFields, where, commandFilter);
        }

        /// <summary>
        /// creates the dynamic Model table if not exist 
        /// check if table is already created
        /// </summary>
        public void CreateTableIfNotExist()
        {
            using (IDbConnection db = DbConnection().Open())
            {
                db.CreateTableIfNotExists<T>();
            }
        }
    }
}
