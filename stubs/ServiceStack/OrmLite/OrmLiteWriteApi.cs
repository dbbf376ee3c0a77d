// Stand-in for ServiceStack.OrmLite (not served): inserts, updates, deletes, raw SQL and the
// CREATE TABLE written from the mapping attributes.
using System.Data;
using System.Linq.Expressions;
using ServiceStack.DataAnnotations;

namespace ServiceStack.OrmLite
{
    public static class OrmLiteWriteApi
    {
        private static IEnumerable<FieldDefinition> InsertFields(ModelDefinition model) =>
            model.FieldDefinitions.Where(f => !f.IgnoreOnInsert && !(f.IsPrimaryKey && f.AutoIncrement));

        private static long InsertRow<T>(IDbConnection db, T obj, bool selectIdentity)
        {
            var model = ModelDefinition.For(typeof(T));
            var fields = InsertFields(model).ToList();
            var p = fields.Select((f, i) => (Name: "@p" + i, Value: DbValues.ToDb(f.GetValue(obj)))).ToDictionary(x => x.Name, x => x.Value);
            var sql = $"INSERT INTO {DbValues.Quote(model.ModelName)} ({string.Join(",", fields.Select(f => DbValues.Quote(f.FieldName)))}) " +
                      $"VALUES ({string.Join(",", p.Keys)})";
            OrmLiteSql.Execute(db, sql, p);
            if (!selectIdentity && !(model.PrimaryKey?.AutoIncrement ?? false)) return 0;
            var id = Convert.ToInt64(OrmLiteSql.Scalar(db, "SELECT LAST_INSERT_ID()", null));
            if (model.PrimaryKey is { AutoIncrement: true } pk)
                pk.SetValue(obj, DbValues.FromDb(id, pk.FieldType));
            return id;
        }

        public static long Insert<T>(this IDbConnection db, T obj, bool selectIdentity = false) => InsertRow(db, obj, selectIdentity);

        /// <summary>
        /// Completes synchronously and ignores the token, while the real InsertAsync runs the
        /// command asynchronously with cancellation.
        /// </summary>
        public static Task<long> InsertAsync<T>(this IDbConnection db, T obj, bool selectIdentity = false, CancellationToken token = default) =>
            Task.FromResult(InsertRow(db, obj, selectIdentity));

        /// <summary>
        /// Inserts the rows one by one with no transaction, so a failure partway leaves the earlier
        /// rows in place; the real InsertAll wraps the whole batch in one transaction.
        /// </summary>
        public static void InsertAll<T>(this IDbConnection db, IEnumerable<T> objs)
        {
            foreach (var obj in objs) InsertRow(db, obj, false);
        }

        private static int UpdateRow<T>(IDbConnection db, T obj)
        {
            var model = ModelDefinition.For(typeof(T));
            var fields = model.FieldDefinitions.Where(f => !f.IsPrimaryKey && !f.IgnoreOnUpdate).ToList();
            var p = fields.Select((f, i) => (Name: "@p" + i, Value: DbValues.ToDb(f.GetValue(obj)))).ToDictionary(x => x.Name, x => x.Value);
            p["@pk"] = DbValues.ToDb(model.PrimaryKey.GetValue(obj));
            var sets = fields.Select((f, i) => $"{DbValues.Quote(f.FieldName)} = @p{i}");
            return OrmLiteSql.Execute(db, $"UPDATE {DbValues.Quote(model.ModelName)} SET {string.Join(", ", sets)} WHERE {DbValues.Quote(model.PrimaryKey.FieldName)} = @pk", p);
        }

        /// <summary>
        /// The commandFilter is never called here, while the real Update passes the command to it
        /// before execution.
        /// </summary>
        public static int Update<T>(this IDbConnection db, T obj, Action<IDbCommand> commandFilter = null) => UpdateRow(db, obj);

        /// <summary>Inserts a row whose key is new (filling in an auto-increment id) and updates one
        /// that exists; true when it inserted.</summary>
        public static bool Save<T>(this IDbConnection db, T obj, bool references = false)
        {
            var model = ModelDefinition.For(typeof(T));
            var pk = model.PrimaryKey;
            var id = pk.GetValue(obj);
            var isNew = id == null || id.Equals(DbValues.FromDb(null, pk.FieldType));
            if (!isNew)
            {
                var p = new Dictionary<string, object> { ["@pk"] = DbValues.ToDb(id) };
                isNew = Convert.ToInt64(OrmLiteSql.Scalar(db, $"SELECT COUNT(*) FROM {DbValues.Quote(model.ModelName)} WHERE {DbValues.Quote(pk.FieldName)} = @pk", p)) == 0;
            }
            if (isNew) InsertRow(db, obj, true);
            else UpdateRow(db, obj);
            if (references) SaveReferences(db, obj, model);
            return isNew;
        }

        private static void SaveReferences(IDbConnection db, object obj, ModelDefinition model)
        {
            foreach (var reference in model.ReferenceFields)
            {
                var value = reference.GetValue(obj);
                var children = value is System.Collections.IEnumerable e && value is not string ? e.Cast<object>() : value == null ? Enumerable.Empty<object>() : new[] { value };
                foreach (var child in children)
                {
                    var childModel = ModelDefinition.For(child.GetType());
                    var fk = childModel.FieldDefinitions.FirstOrDefault(f => f.ReferencesType == model.ModelType);
                    fk?.SetValue(child, DbValues.FromDb(model.PrimaryKey.GetValue(obj), fk.FieldType));
                    typeof(OrmLiteWriteApi).GetMethod(nameof(Save))!.MakeGenericMethod(child.GetType()).Invoke(null, new[] { db, child, false });
                }
            }
        }

        /// <summary>
        /// Both SaveAsync overloads run Save synchronously and drop the token, unlike the real
        /// asynchronous versions.
        /// </summary>
        public static Task<bool> SaveAsync<T>(this IDbConnection db, T obj, CancellationToken token = default) =>
            Task.FromResult(db.Save(obj));

        public static Task<bool> SaveAsync<T>(this IDbConnection db, T obj, bool references, CancellationToken token = default) =>
            Task.FromResult(db.Save(obj, references));

        /// <summary>Saves each row; the number of rows inserted.</summary>
        public static int SaveAll<T>(this IDbConnection db, IEnumerable<T> objs) => objs.Count(obj => db.Save(obj));

        /// <summary>
        /// The commandFilter is ignored in every UpdateOnly and UpdateAdd overload here, unlike the
        /// real API, which applies it to the command.
        /// </summary>
        public static int UpdateOnly<T>(this IDbConnection db, Expression<Func<T>> updateFields, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null) =>
            SetWhere(db, updateFields, where, false);

        public static int UpdateOnly<T>(this IDbConnection db, T obj, Expression<Func<T, object>> onlyFields, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null)
        {
            var model = ModelDefinition.For(typeof(T));
            var p = new Dictionary<string, object>();
            var writer = new SqlWriter(model, p);
            var sets = writer.Fields(onlyFields).Select(f => $"{DbValues.Quote(f.FieldName)} = {writer.AddParam(f.GetValue(obj))}").ToList();
            var sql = $"UPDATE {DbValues.Quote(model.ModelName)} SET {string.Join(", ", sets)}";
            if (where != null) sql += " WHERE " + writer.Predicate(where);
            return OrmLiteSql.Execute(db, sql, p);
        }

        public static Task<int> UpdateOnlyAsync<T>(this IDbConnection db, T obj, Expression<Func<T, object>> onlyFields, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null, CancellationToken token = default) =>
            Task.FromResult(db.UpdateOnly(obj, onlyFields, where, commandFilter));

        /// <summary>Adds the given amounts to the columns: SET col = col + value.</summary>
        public static int UpdateAdd<T>(this IDbConnection db, Expression<Func<T>> updateFields, Expression<Func<T, bool>> where = null, Action<IDbCommand> commandFilter = null) =>
            SetWhere(db, updateFields, where, true);

        public static int UpdateAdd<T>(this IDbConnection db, Expression<Func<T>> updateFields, SqlExpression<T> q, Action<IDbCommand> commandFilter = null)
        {
            var model = ModelDefinition.For(typeof(T));
            var writer = new SqlWriter(model, q.Params);
            var sets = SqlWriter.Assignments(model, updateFields).Select(a => $"{DbValues.Quote(a.Field.FieldName)} = {DbValues.Quote(a.Field.FieldName)} + {writer.AddParam(a.Value)}");
            var sql = $"UPDATE {DbValues.Quote(model.ModelName)} SET {string.Join(", ", sets)}";
            if (q.WhereSql != null) sql += " WHERE " + q.WhereSql;
            return OrmLiteSql.Execute(db, sql, q.Params);
        }

        private static int SetWhere<T>(IDbConnection db, Expression<Func<T>> updateFields, Expression<Func<T, bool>> where, bool add)
        {
            var model = ModelDefinition.For(typeof(T));
            var p = new Dictionary<string, object>();
            var writer = new SqlWriter(model, p);
            var sets = SqlWriter.Assignments(model, updateFields).Select(a =>
            {
                var col = DbValues.Quote(a.Field.FieldName);
                return add ? $"{col} = {col} + {writer.AddParam(a.Value)}" : $"{col} = {writer.AddParam(a.Value)}";
            }).ToList();
            var sql = $"UPDATE {DbValues.Quote(model.ModelName)} SET {string.Join(", ", sets)}";
            if (where != null) sql += " WHERE " + writer.Predicate(where);
            return OrmLiteSql.Execute(db, sql, p);
        }

        public static int DeleteById<T>(this IDbConnection db, object id)
        {
            var model = ModelDefinition.For(typeof(T));
            return OrmLiteSql.Execute(db, $"DELETE FROM {DbValues.Quote(model.ModelName)} WHERE {DbValues.Quote(model.PrimaryKey.FieldName)} = @id",
                new Dictionary<string, object> { ["@id"] = DbValues.ToDb(id) });
        }

        /// <summary>
        /// Completes synchronously and ignores the token, unlike the real DeleteByIdAsync.
        /// </summary>
        public static Task<int> DeleteByIdAsync<T>(this IDbConnection db, object id, CancellationToken token = default) =>
            Task.FromResult(db.DeleteById<T>(id));

        public static int Delete<T>(this IDbConnection db, Expression<Func<T, bool>> where)
        {
            var p = new Dictionary<string, object>();
            return OrmLiteSql.Execute(db, $"DELETE FROM {OrmLiteSql.Table<T>()} WHERE {OrmLiteSql.Where(where, p)}", p);
        }

        public static Task<int> DeleteAllAsync<T>(this IDbConnection db, CancellationToken token = default) =>
            OrmLiteSql.ExecuteAsync(db, $"DELETE FROM {OrmLiteSql.Table<T>()}", null, token);

        public static int ExecuteSql(this IDbConnection db, string sql, object dbParams = null)
        {
            var p = OrmLiteSql.Params(dbParams, ref sql);
            return OrmLiteSql.Execute(db, sql, p);
        }

        public static Task<int> ExecuteSqlAsync(this IDbConnection db, string sql, CancellationToken token = default) =>
            OrmLiteSql.ExecuteAsync(db, sql, null, token);

        public static Task<int> ExecuteSqlAsync(this IDbConnection db, string sql, object dbParams, CancellationToken token = default)
        {
            var p = OrmLiteSql.Params(dbParams, ref sql);
            return OrmLiteSql.ExecuteAsync(db, sql, p, token);
        }

        public static bool TableExists<T>(this IDbConnection db) =>
            Convert.ToInt64(OrmLiteSql.Scalar(db, "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @t",
                new Dictionary<string, object> { ["@t"] = ModelDefinition.For(typeof(T)).ModelName })) > 0;

        /// <summary>CREATE TABLE IF NOT EXISTS, written from the mapping attributes; true when it created the table.</summary>
        public static bool CreateTableIfNotExists<T>(this IDbConnection db)
        {
            if (db.TableExists<T>()) return false;
            var model = ModelDefinition.For(typeof(T));
            var lines = model.FieldDefinitions.Select(ColumnDefinition).ToList();
            if (model.PrimaryKey != null) lines.Add($"PRIMARY KEY ({DbValues.Quote(model.PrimaryKey.FieldName)})");
            lines.AddRange(model.FieldDefinitions.Where(f => f.IsIndexed && !f.IsPrimaryKey)
                .Select(f => $"INDEX {DbValues.Quote("idx_" + model.ModelName + "_" + f.FieldName)} ({DbValues.Quote(f.FieldName)}{(IsText(f) ? "(191)" : "")})"));
            OrmLiteSql.Execute(db, $"CREATE TABLE IF NOT EXISTS {DbValues.Quote(model.ModelName)} (\n  {string.Join(",\n  ", lines)}\n) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", null);
            return true;
        }

        private static bool IsText(FieldDefinition f) => f.CustomFieldDefinition == null && SqlType(f).Contains("TEXT");

        private static string ColumnDefinition(FieldDefinition f)
        {
            var t = Nullable.GetUnderlyingType(f.FieldType) ?? f.FieldType;
            var nullable = f.IsPrimaryKey ? false : !f.FieldType.IsValueType || Nullable.GetUnderlyingType(f.FieldType) != null;
            var sql = $"{DbValues.Quote(f.FieldName)} {f.CustomFieldDefinition ?? SqlType(f)}";
            sql += nullable ? " NULL" : " NOT NULL";
            if (f.AutoIncrement) sql += " AUTO_INCREMENT";
            if (f.Default != null) sql += " DEFAULT " + f.Default.IntValue;
            return sql;
        }

        private static string SqlType(FieldDefinition f)
        {
            var t = Nullable.GetUnderlyingType(f.FieldType) ?? f.FieldType;
            if (t.IsEnum) return "INT";
            if (t == typeof(bool)) return "TINYINT(1)";
            if (t == typeof(byte) || t == typeof(sbyte)) return "TINYINT";
            if (t == typeof(short) || t == typeof(ushort)) return "SMALLINT";
            if (t == typeof(int) || t == typeof(uint)) return "INT";
            if (t == typeof(long) || t == typeof(ulong)) return "BIGINT";
            if (t == typeof(float)) return "FLOAT";
            if (t == typeof(double)) return "DOUBLE";
            if (t == typeof(decimal)) return f.DecimalLength != null ? $"DECIMAL({f.DecimalLength.Precision},{f.DecimalLength.Scale})" : "DECIMAL(38,6)";
            if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) return "DATETIME(6)";
            if (t == typeof(TimeSpan)) return "TIME(6)";
            if (t == typeof(Guid)) return "CHAR(36)";
            if (t == typeof(byte[])) return "LONGBLOB";
            if (t == typeof(string))
                return f.StringLength is { } len && len != StringLengthAttribute.MaxText
                    ? $"VARCHAR({len})" : f.IsPrimaryKey || f.IsIndexed ? "VARCHAR(255)" : f.StringLength != null ? "LONGTEXT" : "TEXT";
            return "LONGTEXT";
        }
    }
}
