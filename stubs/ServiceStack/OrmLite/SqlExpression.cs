// Stand-in for ServiceStack.OrmLite (not served): a SELECT built from predicates, raw filter
// fragments, ordering and paging.
using System.Data;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace ServiceStack.OrmLite
{
    public class SqlExpression<T>
    {
        private static readonly Regex Tail = new(@"\b(ORDER\s+BY|GROUP\s+BY|LIMIT)\b", RegexOptions.IgnoreCase);

        internal ModelDefinition Model { get; } = ModelDefinition.For(typeof(T));
        internal Dictionary<string, object> Params { get; } = new();
        private string _where;
        private string _tail;
        private string _orderBy;
        private int? _skip, _rows;
        private string _select = "*";

        /// <summary>
        /// Clears any earlier condition, so a second Where replaces the first, whereas the real
        /// SqlExpression's Where appends with AND just like And.
        /// </summary>
        public SqlExpression<T> Where(Expression<Func<T, bool>> predicate)
        {
            _where = null;
            return And(predicate);
        }

        public SqlExpression<T> Where(string sqlFilter, params object[] filterParams)
        {
            _where = null;
            return And(sqlFilter, filterParams);
        }

        public SqlExpression<T> And(Expression<Func<T, bool>> predicate) =>
            Append("AND", new SqlWriter(Model, Params).Predicate(predicate));

        public SqlExpression<T> Or(Expression<Func<T, bool>> predicate) =>
            Append("OR", new SqlWriter(Model, Params).Predicate(predicate));

        /// <summary>A raw fragment; {0}, {1} ... take the arguments as SQL literals. A trailing
        /// ORDER BY / LIMIT in the fragment goes to the end of the statement.</summary>
        public SqlExpression<T> And(string sqlFilter, params object[] filterParams) => Append("AND", Fragment(sqlFilter, filterParams));

        public SqlExpression<T> Or(string sqlFilter, params object[] filterParams) => Append("OR", Fragment(sqlFilter, filterParams));

        private string Fragment(string sqlFilter, object[] filterParams)
        {
            if (filterParams is { Length: > 0 })
                sqlFilter = string.Format(sqlFilter, filterParams.Select(DbValues.Literal).ToArray());
            var m = Tail.Match(sqlFilter);
            if (!m.Success) return sqlFilter;
            _tail = sqlFilter.Substring(m.Index);
            return sqlFilter.Substring(0, m.Index);
        }

        private SqlExpression<T> Append(string op, string condition)
        {
            if (string.IsNullOrWhiteSpace(condition)) return this;
            _where = _where == null ? $"({condition})" : $"{_where} {op} ({condition})";
            return this;
        }

        public SqlExpression<T> OrderBy(Expression<Func<T, object>> keySelector) => OrderBy(Columns(keySelector));

        public SqlExpression<T> OrderBy(string orderBy)
        {
            _orderBy = orderBy;
            return this;
        }

        public SqlExpression<T> OrderByDescending(Expression<Func<T, object>> keySelector) => OrderByDescending(Columns(keySelector));

        public SqlExpression<T> OrderByDescending(string orderBy)
        {
            _orderBy = string.Join(", ", orderBy.Split(',').Select(c => c.Trim() + " DESC"));
            return this;
        }

        private string Columns(Expression<Func<T, object>> selector) =>
            string.Join(", ", new SqlWriter(Model, Params).Fields(selector).Select(f => DbValues.Quote(f.FieldName)));

        public SqlExpression<T> Limit(int skip, int rows)
        {
            _skip = skip;
            _rows = rows;
            return this;
        }

        public SqlExpression<T> Limit(int rows)
        {
            _skip = null;
            _rows = rows;
            return this;
        }

        public SqlExpression<T> SelectDistinct(string fields)
        {
            _select = "DISTINCT " + fields;
            return this;
        }

        internal string WhereSql => _where;

        public int? Offset => _skip;

        public string ToSelectStatement()
        {
            var sql = $"SELECT {_select} FROM {DbValues.Quote(Model.ModelName)}";
            if (_where != null) sql += " WHERE " + _where;
            if (_tail != null) sql += " " + _tail;
            if (_orderBy != null) sql += " ORDER BY " + _orderBy;
            if (_rows != null) sql += _skip != null ? $" LIMIT {_skip},{_rows}" : $" LIMIT {_rows}";
            return sql;
        }

        public string ToCountStatement() =>
            $"SELECT COUNT(*) FROM {DbValues.Quote(Model.ModelName)}" + (_where != null ? " WHERE " + _where : "");
    }

    public static class OrmLiteReadExpressionsApi
    {
        public static SqlExpression<T> From<T>(this IDbConnection dbConn) => new SqlExpression<T>();
    }
}
