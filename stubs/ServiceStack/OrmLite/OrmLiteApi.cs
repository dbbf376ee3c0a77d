// Stand-in for ServiceStack.OrmLite (not served): the connection factory, the MySQL dialect and the
// IDbConnection extension methods that the project calls, on MySqlConnector.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using MySqlConnector;
using ServiceStack.Data;
using ServiceStack.Text;

namespace ServiceStack.OrmLite
{
    public interface IOrmLiteDialectProvider
    {
        IStringSerializer StringSerializer { get; set; }
    }

    public class MySqlDialectProvider : IOrmLiteDialectProvider
    {
        public IStringSerializer StringSerializer { get; set; } = new ServiceStack.Serialization.JsonDataContractSerializer();
    }

    public static class MySqlDialect
    {
        public static IOrmLiteDialectProvider Provider { get; } = new MySqlDialectProvider();
    }

    public class OrmLiteConnectionFactory : IDbConnectionFactory
    {
        public string ConnectionString { get; }
        public IOrmLiteDialectProvider DialectProvider { get; }

        public OrmLiteConnectionFactory(string connectionString, IOrmLiteDialectProvider dialectProvider)
        {
            ConnectionString = connectionString;
            DialectProvider = dialectProvider;
        }

        /// <summary>
        /// Returns a bare MySqlConnection, unlike the real OrmLite factory, which hands back an
        /// OrmLiteConnection wrapping the ADO.NET connection together with the dialect provider.
        /// </summary>
        public IDbConnection CreateDbConnection() => new MySqlConnection(ConnectionString);

        public IDbConnection OpenDbConnection()
        {
            var db = CreateDbConnection();
            db.Open();
            return db;
        }
    }

    public static class OrmLiteConnectionFactoryExtensions
    {
        public static IDbConnection Open(this IDbConnectionFactory factory) => factory.OpenDbConnection();

        public static async Task<IDbConnection> OpenAsync(this IDbConnectionFactory factory, CancellationToken token = default)
        {
            var db = (DbConnection)factory.CreateDbConnection();
            await db.OpenAsync(token);
            return db;
        }
    }

    /// <summary>Runs SQL and maps rows to objects by column name or [Alias].</summary>
    internal static class OrmLiteSql
    {
        public static Dictionary<string, object> Params(object anon, ref string sql)
        {
            var result = new Dictionary<string, object>();
            if (anon == null) return result;
            if (anon is IDictionary<string, object> dict)
            {
                foreach (var kv in dict) result["@" + kv.Key.TrimStart('@')] = DbValues.ToDb(kv.Value);
                return result;
            }
            foreach (var p in anon.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = p.GetValue(anon);
                if (ModelDefinition.IsList(value))
                {
                    // an IN list: @ids becomes @ids0,@ids1,...
                    var items = ((IEnumerable)value).Cast<object>().ToList();
                    var names = items.Select((v, i) => "@" + p.Name + i).ToList();
                    for (var i = 0; i < items.Count; i++) result[names[i]] = DbValues.ToDb(items[i]);
                    sql = Regex.Replace(sql, "@" + p.Name + @"\b", names.Count == 0 ? "NULL" : string.Join(",", names));
                    continue;
                }
                result["@" + p.Name] = DbValues.ToDb(value);
            }
            return result;
        }

        public static DbCommand Command(IDbConnection db, string sql, Dictionary<string, object> parameters)
        {
            var cmd = ((DbConnection)db).CreateCommand();
            cmd.CommandText = sql;
            if (parameters != null)
                foreach (var kv in parameters)
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = kv.Key;
                    p.Value = kv.Value ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            return cmd;
        }

        public static List<T> Map<T>(DbDataReader reader)
        {
            var list = new List<T>();
            var type = typeof(T);
            if (ModelDefinition.IsScalar(type))
            {
                while (reader.Read()) list.Add((T)DbValues.FromDb(reader.GetValue(0), type));
                return list;
            }
            var model = ModelDefinition.For(type);
            var fields = Enumerable.Range(0, reader.FieldCount).Select(i => model.GetField(reader.GetName(i))).ToArray();
            while (reader.Read())
            {
                var row = Activator.CreateInstance<T>();
                for (var i = 0; i < fields.Length; i++)
                    if (fields[i] != null)
                        fields[i].SetValue(row, DbValues.FromDb(reader.GetValue(i), fields[i].FieldType));
                list.Add(row);
            }
            return list;
        }

        public static List<T> Query<T>(IDbConnection db, string sql, Dictionary<string, object> parameters)
        {
            using var cmd = Command(db, sql, parameters);
            using var reader = cmd.ExecuteReader();
            return Map<T>(reader);
        }

        public static async Task<List<T>> QueryAsync<T>(IDbConnection db, string sql, Dictionary<string, object> parameters, CancellationToken token)
        {
            await using var cmd = Command(db, sql, parameters);
            await using var reader = await cmd.ExecuteReaderAsync(token);
            return Map<T>(reader);
        }

        public static int Execute(IDbConnection db, string sql, Dictionary<string, object> parameters)
        {
            using var cmd = Command(db, sql, parameters);
            return cmd.ExecuteNonQuery();
        }

        public static async Task<int> ExecuteAsync(IDbConnection db, string sql, Dictionary<string, object> parameters, CancellationToken token)
        {
            await using var cmd = Command(db, sql, parameters);
            return await cmd.ExecuteNonQueryAsync(token);
        }

        public static object Scalar(IDbConnection db, string sql, Dictionary<string, object> parameters)
        {
            using var cmd = Command(db, sql, parameters);
            return cmd.ExecuteScalar();
        }

        private static readonly Regex Keyword = new(@"^\s*(SELECT|SHOW|WITH|\()", RegexOptions.IgnoreCase);
        private static readonly Regex NoWhere = new(@"^\s*(WHERE|ORDER\s+BY|GROUP\s+BY|LIMIT)\b", RegexOptions.IgnoreCase);

        /// <summary>A filter as OrmLite takes it: a whole SELECT, or what follows WHERE.</summary>
        public static string SelectSql<T>(string sqlFilter)
        {
            if (sqlFilter != null && Keyword.IsMatch(sqlFilter)) return sqlFilter;
            var sql = "SELECT * FROM " + DbValues.Quote(ModelDefinition.For(typeof(T)).ModelName);
            if (string.IsNullOrWhiteSpace(sqlFilter)) return sql;
            return NoWhere.IsMatch(sqlFilter) ? sql + " " + sqlFilter : sql + " WHERE " + sqlFilter;
        }

        public static string Where<T>(Expression<Func<T, bool>> predicate, Dictionary<string, object> parameters) =>
            new SqlWriter(ModelDefinition.For(typeof(T)), parameters).Predicate(predicate);

        public static string Table<T>() => DbValues.Quote(ModelDefinition.For(typeof(T)).ModelName);
    }

    public static class OrmLiteReadApi
    {
        public static List<T> Select<T>(this IDbConnection db) => OrmLiteSql.Query<T>(db, OrmLiteSql.SelectSql<T>(null), null);

        public static List<T> Select<T>(this IDbConnection db, string sqlFilter, object anonParams = null)
        {
            var p = OrmLiteSql.Params(anonParams, ref sqlFilter);
            return OrmLiteSql.Query<T>(db, OrmLiteSql.SelectSql<T>(sqlFilter), p);
        }

        public static List<T> Select<T>(this IDbConnection db, Expression<Func<T, bool>> predicate)
        {
            var p = new Dictionary<string, object>();
            return OrmLiteSql.Query<T>(db, $"SELECT * FROM {OrmLiteSql.Table<T>()} WHERE {OrmLiteSql.Where(predicate, p)}", p);
        }

        public static List<T> Select<T>(this IDbConnection db, SqlExpression<T> expression) =>
            OrmLiteSql.Query<T>(db, expression.ToSelectStatement(), expression.Params);

        public static Task<List<T>> SelectAsync<T>(this IDbConnection db, CancellationToken token = default) =>
            OrmLiteSql.QueryAsync<T>(db, OrmLiteSql.SelectSql<T>(null), null, token);

        public static Task<List<T>> SelectAsync<T>(this IDbConnection db, string sqlFilter, CancellationToken token = default) =>
            SelectAsync<T>(db, sqlFilter, null, token);

        public static Task<List<T>> SelectAsync<T>(this IDbConnection db, string sqlFilter, object anonParams, CancellationToken token = default)
        {
            var p = OrmLiteSql.Params(anonParams, ref sqlFilter);
            return OrmLiteSql.QueryAsync<T>(db, OrmLiteSql.SelectSql<T>(sqlFilter), p, token);
        }

        public static Task<List<T>> SelectAsync<T>(this IDbConnection db, Expression<Func<T, bool>> predicate, CancellationToken token = default)
        {
            var p = new Dictionary<string, object>();
            return OrmLiteSql.QueryAsync<T>(db, $"SELECT * FROM {OrmLiteSql.Table<T>()} WHERE {OrmLiteSql.Where(predicate, p)}", p, token);
        }

        public static Task<List<T>> SelectAsync<T>(this IDbConnection db, SqlExpression<T> expression, CancellationToken token = default) =>
            OrmLiteSql.QueryAsync<T>(db, expression.ToSelectStatement(), expression.Params, token);

        /// <summary>The first row, or the first column of the first row for a scalar T.</summary>
        public static T Single<T>(this IDbConnection db, string sql, object anonParams = null)
        {
            var p = OrmLiteSql.Params(anonParams, ref sql);
            return OrmLiteSql.Query<T>(db, OrmLiteSql.SelectSql<T>(sql), p).FirstOrDefault();
        }

        public static T Single<T>(this IDbConnection db, Expression<Func<T, bool>> predicate) => db.Select(predicate).FirstOrDefault();

        public static async Task<T> SingleAsync<T>(this IDbConnection db, Expression<Func<T, bool>> predicate, CancellationToken token = default) =>
            (await db.SelectAsync(predicate, token)).FirstOrDefault();

        public static async Task<T> SingleByIdAsync<T>(this IDbConnection db, object idValue, CancellationToken token = default)
        {
            var pk = ModelDefinition.For(typeof(T)).PrimaryKey;
            var p = new Dictionary<string, object> { ["@id"] = DbValues.ToDb(idValue) };
            return (await OrmLiteSql.QueryAsync<T>(db, $"SELECT * FROM {OrmLiteSql.Table<T>()} WHERE {DbValues.Quote(pk.FieldName)} = @id", p, token)).FirstOrDefault();
        }

        public static bool Exists<T>(this IDbConnection db, Expression<Func<T, bool>> predicate) => db.Count(predicate) > 0;

        public static bool Exists<T>(this IDbConnection db, SqlExpression<T> expression) => db.Count(expression) > 0;

        /// <summary>A raw filter, or an anonymous object whose members are matched to columns.</summary>
        public static bool Exists<T>(this IDbConnection db, object anonType)
        {
            if (anonType is string filter) return db.Exists<T>(filter, null);
            var model = ModelDefinition.For(typeof(T));
            var p = new Dictionary<string, object>();
            var where = anonType.GetType().GetProperties().Select(prop =>
            {
                var name = "@" + prop.Name;
                p[name] = DbValues.ToDb(prop.GetValue(anonType));
                return $"{DbValues.Quote(model.GetField(prop.Name)?.FieldName ?? prop.Name)} = {name}";
            });
            return Convert.ToInt64(OrmLiteSql.Scalar(db, $"SELECT COUNT(*) FROM {OrmLiteSql.Table<T>()} WHERE {string.Join(" AND ", where)}", p)) > 0;
        }

        public static bool Exists<T>(this IDbConnection db, string sql, object anonParams)
        {
            var p = OrmLiteSql.Params(anonParams, ref sql);
            return OrmLiteSql.Query<T>(db, OrmLiteSql.SelectSql<T>(sql), p).Count > 0;
        }

        public static async Task<bool> ExistsAsync<T>(this IDbConnection db, Expression<Func<T, bool>> predicate, CancellationToken token = default) =>
            (await db.SelectAsync(predicate, token)).Count > 0;

        public static async Task<bool> ExistsAsync<T>(this IDbConnection db, SqlExpression<T> expression, CancellationToken token = default) =>
            (await db.SelectAsync(expression, token)).Count > 0;

        /// <summary>
        /// Runs the synchronous Exists on the calling thread and ignores the token, while the real
        /// async API queries asynchronously and honors cancellation.
        /// </summary>
        public static Task<bool> ExistsAsync<T>(this IDbConnection db, object anonType, CancellationToken token = default) =>
            Task.FromResult(db.Exists<T>(anonType));

        public static long Count<T>(this IDbConnection db) =>
            Convert.ToInt64(OrmLiteSql.Scalar(db, $"SELECT COUNT(*) FROM {OrmLiteSql.Table<T>()}", null));

        public static long Count<T>(this IDbConnection db, Expression<Func<T, bool>> predicate)
        {
            var p = new Dictionary<string, object>();
            return Convert.ToInt64(OrmLiteSql.Scalar(db, $"SELECT COUNT(*) FROM {OrmLiteSql.Table<T>()} WHERE {OrmLiteSql.Where(predicate, p)}", p));
        }

        public static long Count<T>(this IDbConnection db, SqlExpression<T> expression) =>
            Convert.ToInt64(OrmLiteSql.Scalar(db, expression.ToCountStatement(), expression.Params));

        public static async Task<TKey> ScalarAsync<T, TKey>(this IDbConnection db, Expression<Func<T, object>> field, CancellationToken token = default)
        {
            var p = new Dictionary<string, object>();
            var model = ModelDefinition.For(typeof(T));
            var body = field.Body is UnaryExpression u ? u.Operand : field.Body;
            string column;
            if (body is MethodCallExpression { Method.DeclaringType.Name: "Sql" } agg)
                column = $"{agg.Method.Name.ToUpperInvariant()}({string.Join(", ", new SqlWriter(model, p).Fields(Expression.Lambda(agg.Arguments[0], field.Parameters)).Select(f => DbValues.Quote(f.FieldName)))})";
            else
                column = string.Join(", ", new SqlWriter(model, p).Fields(field).Select(f => DbValues.Quote(f.FieldName)));
            return (await OrmLiteSql.QueryAsync<TKey>(db, $"SELECT {column} FROM {OrmLiteSql.Table<T>()}", p, token)).FirstOrDefault();
        }

        /// <summary>Rows with their [Reference] children.</summary>
        public static async Task<List<T>> LoadSelectAsync<T>(this IDbConnection db, Expression<Func<T, bool>> predicate, string[] include = null, CancellationToken token = default)
        {
            var rows = await db.SelectAsync(predicate, token);
            // Each row's references are loaded by synchronous child queries that do not receive
            // the token, unlike the real LoadSelectAsync, which loads them asynchronously.
            foreach (var row in rows) LoadReferences(db, row, include);
            return rows;
        }

        public static async Task<List<T>> LoadSelectAsync<T>(this IDbConnection db, SqlExpression<T> expression, string[] include = null, CancellationToken token = default)
        {
            var rows = await db.SelectAsync(expression, token);
            foreach (var row in rows) LoadReferences(db, row, include);
            return rows;
        }

        internal static void LoadReferences(IDbConnection db, object row, string[] include)
        {
            var model = ModelDefinition.For(row.GetType());
            foreach (var reference in model.ReferenceFields)
            {
                if (include != null && !include.Contains(reference.Name)) continue;
                var isList = reference.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(reference.PropertyType);
                var childType = isList ? reference.PropertyType.GetGenericArguments().First() : reference.PropertyType;
                var child = ModelDefinition.For(childType);
                // the child carries [References(typeof(Parent))], or this row carries the key of the child
                var fk = child.FieldDefinitions.FirstOrDefault(f => f.ReferencesType == model.ModelType)
                         ?? child.GetField(model.ModelType.Name + "Id") ?? child.GetField(model.ModelName + "_id");
                string sql;
                var p = new Dictionary<string, object>();
                if (fk != null)
                {
                    sql = $"SELECT * FROM {DbValues.Quote(child.ModelName)} WHERE {DbValues.Quote(fk.FieldName)} = @id";
                    p["@id"] = DbValues.ToDb(model.PrimaryKey.GetValue(row));
                }
                else
                {
                    var own = model.FieldDefinitions.FirstOrDefault(f => f.ReferencesType == childType)
                              ?? model.GetField(childType.Name + "Id") ?? model.GetField(reference.Name + "_id");
                    if (own == null) continue;
                    sql = $"SELECT * FROM {DbValues.Quote(child.ModelName)} WHERE {DbValues.Quote(child.PrimaryKey.FieldName)} = @id";
                    p["@id"] = DbValues.ToDb(own.GetValue(row));
                }
                var children = (IList)typeof(OrmLiteSql).GetMethod(nameof(OrmLiteSql.Query))!.MakeGenericMethod(childType).Invoke(null, new object[] { db, sql, p });
                if (isList)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(childType));
                    foreach (var c in children) list.Add(c);
                    reference.SetValue(row, list);
                }
                else reference.SetValue(row, children.Count > 0 ? children[0] : null);
            }
        }
    }
}
