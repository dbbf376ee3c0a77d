/*
 * Implements every repository operation once for any entity type, using OrmLite over MySQL. Each
 * call opens its own connection and disposes it before returning, so no connection or transaction
 * is shared and a sequence of calls is not atomic. Raw SQL takes the table name from the entity's
 * Alias attribute through ReadDatabaseTableName. Most filters are formatted text that OrmLite
 * completes into a SELECT; soft-deleted rows carry is_delete = 1 and are excluded unless all is
 * true. The ExecuteSql and HasRow helpers use a plain MySqlConnection instead, and the database
 * they name differs between helpers.
 */
using Migrator.Common;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Migrator.Global;
using MySql.Data.MySqlClient;

namespace Migrator.Repo
{
    public abstract class AbstractRepository<TEntity> : IRepo<TEntity> where TEntity : new()
    {
        /// <summary>
        /// Inserts the entity and, with selectIdentity, returns the auto-increment id MySQL
        /// assigned; connection or insert exceptions propagate to the caller.
        /// </summary>
        public long Create(TEntity entity)
        {
            long id = 0;
            using (IDbConnection conn = OpenConnection().Open())
            {
                id = conn.Insert<TEntity>(entity, selectIdentity: true);
            }
            return id;
        }

        /// <summary>
        /// A bool formats as True or False, which MySQL compares as 1 or 0. Any exception is
        /// swallowed and yields an empty list, so an empty result cannot tell a failed query from
        /// no matches.
        /// </summary>
        public List<TEntity> Read(bool is_delete)
        {
            List<TEntity> entity_list = new List<TEntity>();
            try
            {
                using (IDbConnection conn = OpenConnection().Open())
                {
                    entity_list = conn.Select<TEntity>(string.Format("is_delete = {0}", is_delete));
                }
                return entity_list;
            }
            catch (Exception)
            {
                return entity_list;
            }
        }

        /// <summary>
        /// Returns every row, soft-deleted ones included.
        /// </summary>
        public List<TEntity> Read()
        {
            List<TEntity> entity_list;

            using (IDbConnection conn = OpenConnection().Open())
            {
                entity_list = conn.Select<TEntity>();
            }

            return entity_list;
        }

        /// <summary>
        /// Looks up the primary key through a filtered select and returns the first match, or null
        /// for these entity classes when none exists.
        /// </summary>
        public TEntity Read(int id)
        {
            List<TEntity> entity_list;

            using (IDbConnection conn = OpenConnection().Open())
            {
                entity_list = conn.Select<TEntity>(string.Format("id = {0}", id));
            }

            return entity_list.FirstOrDefault();
        }

        /// <summary>
        /// ids is inserted verbatim into an IN list: col id and ids 3,5 with the defaults give id
        /// in (3,5) AND is_delete = False. Setting all drops the is_delete test.
        /// </summary>
        public List<TEntity> Read(string col, string ids, bool all = false, bool is_delete = false)
        {
            List<TEntity> entity_list;

            using (IDbConnection conn = OpenConnection().Open())
            {
                if (all)
                    entity_list = conn.Select<TEntity>(col + " in (" + ids + ")");
                else
                    entity_list = conn.Select<TEntity>(string.Format("{0} in ({1}) AND is_delete = {2}", col, ids, is_delete));
            }

            return entity_list;
        }

        /// <summary>
        /// Builds an equality and delegates to the sql overload: col category_id and id 4 with the
        /// defaults become category_id = 4 AND is_delete = False.
        /// </summary>
        public List<TEntity> Read(string col, int id, bool all = false, bool is_delete = false)
        {
            return Read(string.Format(" {0} = {1}", col, id), all, is_delete);
        }

        /// <summary>
        /// Unless all is set, AND is_delete = flag is appended, so sql must then be a non-empty
        /// condition. Null sql becomes empty text only in the all branch.
        /// </summary>
        public List<TEntity> Read(string sql, bool all = false, bool is_delete = false)
        {
            List<TEntity> entity_list;

            using (IDbConnection conn = OpenConnection().Open())
            {
                if (all)
                    entity_list = conn.Select<TEntity>(sql ?? "");
                else
                    entity_list = conn.Select<TEntity>($"{sql} AND is_delete = {is_delete}");
            }

            return entity_list;
        }

        /// <summary>
        /// Pages from an id cut-off. ASC keeps id &gt;= start_id and any other order keeps id &lt;=
        /// start_id, then sorts by orderBy and takes at most limit rows. Example: start_id 10 and
        /// limit 5 with the defaults give the first five non-deleted rows from id 10 upward. The
        /// cut-off always applies to id, even when orderBy names another column.
        /// </summary>
        public List<TEntity> Read(int start_id, int limit, string orderBy = "id", string order = "ASC", bool all = false, bool is_delete = false)
        {
            List<TEntity> entity_list;

            using (IDbConnection conn = OpenConnection().Open())
            {
                if (order == "ASC")
                {
                    if (all)
                        entity_list = conn.Select<TEntity>(string.Format("id >= {0} ORDER BY {1} {2} LIMIT {3}", start_id, orderBy, order, limit));
                    else
                        entity_list = conn.Select<TEntity>(string.Format("id >= {0} AND is_delete = {1} ORDER BY {2}  {3} LIMIT {4}", start_id, is_delete, orderBy, order, limit));
                }
                else
                {
                    if (all)
                        entity_list = conn.Select<TEntity>(string.Format("id <= {0} ORDER BY {1}  {2} LIMIT {3}", start_id, orderBy, order, limit));
                    else
                        entity_list = conn.Select<TEntity>(string.Format("id <= {0} AND is_delete = {1} ORDER BY {2} {3} LIMIT {4}", start_id, is_delete, orderBy, order, limit));
                }
            }

            return entity_list;
        }

        /// <summary>
        /// Selects rows whose datetime_close lies strictly between start and end, passed as bound
        /// parameters; with all false it also requires is_delete = 0.
        /// </summary>
        public List<TEntity> Read(string start, string end, bool all = false)
        {
            List<TEntity> entity_list;

            using (IDbConnection conn = OpenConnection().Open())
            {
                if (all) entity_list = conn.Select<TEntity>("datetime_close > @start AND datetime_close < @end ", new { start, end });
                else entity_list = conn.Select<TEntity>("datetime_close > @start AND datetime_close < @end AND is_delete = 0", new { start, end });
            }

            return entity_list;
        }

        /// <summary>
        /// A hard delete removes the row by primary key; otherwise is_delete is set to 1 on the
        /// Alias-named table. Either way it returns true only when the affected-row count is
        /// non-zero.
        /// </summary>
        public bool Delete(int id, bool hard_delete = false)
        {
            if (hard_delete)
            {
                int rowAffected = 0;

                using (IDbConnection conn = OpenConnection().Open())
                {
                    rowAffected = conn.DeleteById<TEntity>(id);
                }

                if (rowAffected != 0)
                {
                    return true;
                }
            }
            else
            {
                int rowAffected = 0;

                using (IDbConnection conn = OpenConnection().Open())
                {
                    string sql = $"UPDATE `{ReadDatabaseTableName<TEntity>()}` SET is_delete = 1 WHERE id = {id}";
                    rowAffected = conn.ExecuteSql(sql);
                }

                if (rowAffected != 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads column 0 of every row and keeps the last value. NULL, no rows and any failure,
        /// including opening the connection, all give zero. For example, SUM over no rows returns
        /// one NULL row, which yields 0.
        /// </summary>
        public Decimal ExecuteSqlDecimal(string sql)
        {
            MySqlConnection conn = new MySqlConnection("server=" + DBConfig._server + ";database=" + DBConfig._dbname + ";userid=" + DBConfig._username + ";password=" + DBConfig._password + ";CharSet=utf8mb4");
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            MySqlDataReader rdr;
            Decimal decimals = new Decimal();

            try
            {
                conn.Open();
                rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    decimals = rdr.IsDBNull(0) ? Decimal.Zero : rdr.GetDecimal(0);
                }
                return decimals;
            }
            catch
            {
                return Decimal.Zero;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Same pattern as ExecuteSqlDecimal for an int, but its connection string names the
        /// selroro_2 database, as OpenConnection does, rather than DBConfig._dbname. A 0 result is
        /// ambiguous between a real zero, NULL, no rows and failure.
        /// </summary>
        public int ExecuteSqlInt(string sql)
        {
            MySqlConnection conn = new MySqlConnection("server=" + DBConfig._server + ";database=selroro_2;userid=" + DBConfig._username + ";password=" + DBConfig._password + ";CharSet=utf8mb4");
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            MySqlDataReader rdr;
            int Count = 0;

            try
            {
                conn.Open();
                rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    Count = rdr.IsDBNull(0) ? 0 : rdr.GetInt32(0);
                }
                return Count;
            }
            catch
            {
                return 0;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// True when the query returns at least one row and false on any error; it connects to
        /// DBConfig._dbname.
        /// </summary>
        public bool HasRow(string sql)
        {
            MySqlConnection conn = new MySqlConnection("server=" + DBConfig._server + ";database=" + DBConfig._dbname + ";userid=" + DBConfig._username + ";password=" + DBConfig._password + ";CharSet=utf8mb4");
            MySqlCommand cmd = new MySqlCommand(sql, conn);

            try
            {
                conn.Open();
                MySqlDataReader rdr = cmd.ExecuteReader();
                return rdr.HasRows;
            }
            catch
            {
                return false;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the highest id in the entity's table, queried through ExecuteSqlInt, so an empty
        /// table or a failed query gives 0.
        /// </summary>
        public long LastRowId() {

            int lastId = 0;
            using (IDbConnection conn = OpenConnection().Open())
            {
                 string sql = $"SELECT id FROM " + ReadDatabaseTableName<TEntity>() + " ORDER BY id DESC LIMIT 1";
                 lastId = ExecuteSqlInt(sql);
            }
            return lastId;
        }

        /// <summary>
        /// Builds a new factory on every call; callers chain Open() and dispose the connection with
        /// using. The database is fixed to selroro_2 and no CharSet is given, unlike the plain
        /// MySqlConnection helpers.
        /// </summary>
        protected internal OrmLiteConnectionFactory OpenConnection()
        {
            return new OrmLiteConnectionFactory("server=" + DBConfig._server + ";database= selroro_2 ;userid=" + DBConfig._username + ";password=" + DBConfig._password + ";", MySqlDialect.Provider);
        }

        /// <summary>
        /// The query goes straight to OrmLite's Select, so it may be a where clause or a full
        /// SELECT whose columns map onto the entity.
        /// </summary>
        public List<TEntity> CustomRead(string query)
        {
            List<TEntity> entity_list;

            using (IDbConnection conn = OpenConnection().Open())
            {
                entity_list = conn.Select<TEntity>(query);
            }

            return entity_list;
        }

        /// <summary>
        /// The anonymous object's members become equality conditions; without all, the row must
        /// also have is_delete = 0.
        /// </summary>
        public bool Exist(int Id, bool all = false)
        {
            bool isExist = false;

            using (IDbConnection conn = OpenConnection().Open())
            {
                if (all) isExist = conn.Exists<TEntity>(new { Id = Id });
                else isExist = conn.Exists<TEntity>(new { Id = Id, is_delete = 0 });
            }

            return isExist;
        }

        /// <summary>
        /// Backtick-quotes col to build an equality: col items_id and id 7 with the defaults give
        /// items_id = 7 AND is_delete = False, which Exist(string) then runs.
        /// </summary>
        public bool Exist(string col, int id, bool all = false, bool is_delete = false)
        {
            string query = "";

            if (all) query = string.Format(" `{0}` = {1}", col, id);
            else query = string.Format(" `{0}` = {1} AND is_delete = {2}", col, id, is_delete);

            return Exist(query);
        }

        public bool Exist(string key, string value, bool all = false, bool is_delete = false)
        {
            string query = "";
            if (all) query = key + " = @value ";
            else query = string.Format("{0} = @value AND is_delete = {1}", key, is_delete);

            using (IDbConnection conn = OpenConnection().Open())
            {
                return conn.Exists<TEntity>(query, new { value });
            }
        }

        /// <summary>
        /// Runs the raw filter through OrmLite's Exists with no parameters.
        /// </summary>
        public bool Exist(string query)
        {
            bool isExist = false;

            using (IDbConnection conn = OpenConnection().Open())
            {
                isExist = conn.Exists<TEntity>(query, null);
            }

            return isExist;
        }

        /// <summary>
        /// Reports whether the Alias-named table exists; any error, such as an unreachable server,
        /// returns false.
        /// </summary>
        public bool TableExist()
        {
            try
            {
                bool isExist = false;

                using (IDbConnection conn = OpenConnection().Open())
                {
                    isExist = conn.TableExists<TEntity>();
                }

                return isExist;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// OrmLite's Save inserts or updates and returns true when it inserted, false when it
        /// updated; references false leaves child references unsaved.
        /// </summary>
        public bool Save(TEntity entity) //saves or creates if new
        {
            bool isSuccess = false;

            using (IDbConnection conn = OpenConnection().Open())
            {
                isSuccess = conn.Save<TEntity>(entity, references: false);
            }

            return isSuccess; //return status
        }

        /// <summary>
        /// Saves each entity as Save does and returns how many rows were inserted.
        /// </summary>
        public int SaveAll(IEnumerable<TEntity> list)
        {
            int defaultBatchSize = 0;

            using (IDbConnection conn = OpenConnection().Open())
            {
                defaultBatchSize = conn.SaveAll<TEntity>(list);
            }

            return defaultBatchSize;
        }

        /// <summary>
        /// Writes all columns to the row matching the entity's primary key and returns the number
        /// of affected rows.
        /// </summary>
        public long Update(TEntity entity)
        {
            long affectedRows;

            using (IDbConnection conn = OpenConnection().Open())
            {
                affectedRows = conn.Update<TEntity>(entity, commandFilter: null);
            }

            return affectedRows;
        }

        /// <summary>
        /// Adds quantity to col in place on a non-deleted row: col stock, id 3 and quantity -2 run
        /// SET stock = stock + -2, lowering it by two. A missing or soft-deleted row gives 0.
        /// </summary>
        public long Update(string col, int id, int quantity)
        {
            //reading tablename
            String sql = string.Format("UPDATE {0} SET `{1}` = `{2}` + {3} WHERE id = {4} AND is_delete = 0", ReadDatabaseTableName<TEntity>(), col, col, quantity, id);

            return Update(sql);
        }

        /// <summary>
        /// Executes any statement and returns the affected-row count; the column increment overload
        /// routes through here.
        /// </summary>
        public long Update(string sql)
        {
            long affectedRow = 0;

            using (IDbConnection conn = OpenConnection().Open())
            {
                affectedRow = conn.ExecuteSql(sql);
            }

            return affectedRow;
        }

        /// <summary>
        /// Returns the Alias name, for example items for ItemsEntity, and otherwise the class name.
        /// Raw SQL in Delete, LastRowId and Update depends on this name matching the table that
        /// OrmLite maps.
        /// </summary>
        protected string ReadDatabaseTableName<T>()
        {
            var tableNameAttribute = typeof(T)
            .GetCustomAttributes(typeof(AliasAttribute), true)
            .FirstOrDefault() as AliasAttribute;

            if (tableNameAttribute == null || tableNameAttribute.Name == null)
            {
                return typeof(T).Name;
            }

            return tableNameAttribute.Name;
        }

    }
}
