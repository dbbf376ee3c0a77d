// Stand-in for ServiceStack.OrmLite (not served): values to and from MySQL, and predicates
// (Expression<Func<T,bool>>) written as MySQL WHERE clauses with parameters.
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace ServiceStack.OrmLite
{
    internal static class DbValues
    {
        public static string Quote(string name) => "`" + name.Replace("`", "``") + "`";

        public static object ToDb(object value)
        {
            if (value == null) return DBNull.Value;
            var t = value.GetType();
            // Enums go to the database as their integer value in this stub, whereas OrmLite by
            // default stores an enum as its name as text and stores the number only for enums
            // marked [EnumAsInt]; FromDb here reads both forms back.
            if (t.IsEnum) return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (ModelDefinition.IsScalar(t)) return value;
            return MySqlDialect.Provider.StringSerializer.SerializeToString(value);
        }

        public static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value) && t != typeof(object)) return value;
            if (t == typeof(object)) return value;
            if (t.IsEnum)
                return value is string s ? System.Enum.Parse(t, s, true) : System.Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (t == typeof(bool)) return value is string b ? b == "1" || b.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            if (t == typeof(Guid)) return value is byte[] g ? new Guid(g) : Guid.Parse(value.ToString());
            if (t == typeof(string)) return value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (t == typeof(TimeSpan)) return value is TimeSpan ts ? ts : TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (t == typeof(DateTimeOffset)) return new DateTimeOffset(Convert.ToDateTime(value, CultureInfo.InvariantCulture));
            if (!ModelDefinition.IsScalar(t))
            {
                var text = value is byte[] raw ? Encoding.UTF8.GetString(raw) : value.ToString();
                return string.IsNullOrEmpty(text) ? null : MySqlDialect.Provider.StringSerializer.DeserializeFromString(text, type);
            }
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        /// <summary>A value written into SQL text, as OrmLite does with the {0} arguments of a filter.</summary>
        public static string Literal(object value)
        {
            value = ToDb(value);
            return value switch
            {
                DBNull => "NULL",
                bool b => b ? "1" : "0",
                string s => "'" + s.Replace("\\", "\\\\").Replace("'", "''") + "'",
                DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'",
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => "'" + value.ToString().Replace("'", "''") + "'"
            };
        }
    }

    /// <summary>Turns a predicate or a column selector into SQL; values become parameters.</summary>
    internal class SqlWriter
    {
        private readonly ModelDefinition _model;
        public Dictionary<string, object> Params { get; }

        public SqlWriter(ModelDefinition model, Dictionary<string, object> parameters)
        {
            _model = model;
            Params = parameters;
        }

        public string AddParam(object value)
        {
            var name = "@p" + Params.Count;
            Params[name] = DbValues.ToDb(value);
            return name;
        }

        public string Predicate(LambdaExpression lambda) => Bool(lambda.Body);

        /// <summary>Column names of a selector such as x => x.id or x => new { x.a, x.b }.</summary>
        public List<FieldDefinition> Fields(LambdaExpression lambda)
        {
            var body = StripConvert(lambda.Body);
            var members = body is NewExpression n ? n.Arguments.Select(StripConvert) : body is MemberInitExpression mi
                ? mi.Bindings.OfType<MemberAssignment>().Select(b => StripConvert(b.Expression)) : new[] { body };
            return members.OfType<MemberExpression>().Select(m => Column(m)).Where(f => f != null).ToList();
        }

        private static Expression StripConvert(Expression e)
        {
            while (e is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked || u.NodeType == ExpressionType.TypeAs || u.NodeType == ExpressionType.Quote))
                e = u.Operand;
            return e;
        }

        private FieldDefinition Column(MemberExpression m)
        {
            if (m == null || StripConvert(m.Expression) is not ParameterExpression) return null;
            return _model.GetField(m.Member.Name);
        }

        private static bool UsesParameter(Expression e)
        {
            var finder = new ParameterFinder();
            finder.Visit(e);
            return finder.Found;
        }

        private static object Evaluate(Expression e) =>
            Expression.Lambda(Expression.Convert(e, typeof(object))).Compile(true).DynamicInvoke();

        /// <summary>An expression used as a condition.</summary>
        private string Bool(Expression e)
        {
            e = StripConvert(e);
            if (!UsesParameter(e)) return Evaluate(e) is true ? "1=1" : "1=0";
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso: return $"({Bool(((BinaryExpression)e).Left)} AND {Bool(((BinaryExpression)e).Right)})";
                case ExpressionType.OrElse: return $"({Bool(((BinaryExpression)e).Left)} OR {Bool(((BinaryExpression)e).Right)})";
                case ExpressionType.Not: return $"NOT ({Bool(((UnaryExpression)e).Operand)})";
                case ExpressionType.MemberAccess: return $"{Value(e)} = 1";
                default: return Value(e);
            }
        }

        private string Value(Expression e)
        {
            e = StripConvert(e);
            if (!UsesParameter(e)) return AddParam(Evaluate(e));
            switch (e)
            {
                case MemberExpression m when Column(m) is { } f:
                    return DbValues.Quote(f.FieldName);
                case BinaryExpression b:
                    return Binary(b);
                case MethodCallExpression call:
                    return Call(call);
                case UnaryExpression { NodeType: ExpressionType.Not } not:
                    return $"NOT ({Bool(not.Operand)})";
                case ConditionalExpression c:
                    return $"(CASE WHEN {Bool(c.Test)} THEN {Value(c.IfTrue)} ELSE {Value(c.IfFalse)} END)";
            }
            throw new NotSupportedException("OrmLite stand-in cannot write SQL for: " + e);
        }

        private string Binary(BinaryExpression b)
        {
            if (b.NodeType is ExpressionType.AndAlso or ExpressionType.OrElse) return Bool(b);
            var leftNull = IsNull(b.Left);
            var rightNull = IsNull(b.Right);
            if (b.NodeType is ExpressionType.Equal or ExpressionType.NotEqual && (leftNull || rightNull))
            {
                var side = Value(leftNull ? b.Right : b.Left);
                return $"{side} IS {(b.NodeType == ExpressionType.Equal ? "" : "NOT ")}NULL";
            }
            var op = b.NodeType switch
            {
                ExpressionType.Equal => "=", ExpressionType.NotEqual => "<>",
                ExpressionType.GreaterThan => ">", ExpressionType.GreaterThanOrEqual => ">=",
                ExpressionType.LessThan => "<", ExpressionType.LessThanOrEqual => "<=",
                ExpressionType.Add or ExpressionType.AddChecked => "+", ExpressionType.Subtract or ExpressionType.SubtractChecked => "-",
                ExpressionType.Multiply or ExpressionType.MultiplyChecked => "*", ExpressionType.Divide => "/",
                ExpressionType.Modulo => "%", ExpressionType.And => "AND", ExpressionType.Or => "OR",
                _ => throw new NotSupportedException("OrmLite stand-in cannot write SQL for: " + b)
            };
            if (b.Method?.Name == "Concat") return $"CONCAT({Value(b.Left)}, {Value(b.Right)})";
            return $"({Value(b.Left)} {op} {Value(b.Right)})";
        }

        private static bool IsNull(Expression e)
        {
            e = StripConvert(e);
            return !UsesParameter(e) && Evaluate(e) == null;
        }

        private string Call(MethodCallExpression call)
        {
            var name = call.Method.Name;
            // list.Contains(x.col) and Enumerable.Contains(list, x.col): an IN list
            if (name == "Contains" && (call.Method.IsStatic ? call.Arguments.Count == 2 : call.Object?.Type != typeof(string)))
            {
                var list = call.Method.IsStatic ? call.Arguments[0] : call.Object;
                var item = call.Method.IsStatic ? call.Arguments[1] : call.Arguments[0];
                var values = ((IEnumerable)Evaluate(list) ?? Array.Empty<object>()).Cast<object>().ToList();
                return values.Count == 0 ? "1=0" : $"{Value(item)} IN ({string.Join(",", values.Select(AddParam))})";
            }
            if (call.Object?.Type == typeof(string) && call.Arguments.Count >= 1 && name is "Contains" or "StartsWith" or "EndsWith")
            {
                var text = Evaluate(call.Arguments[0])?.ToString() ?? "";
                var pattern = (name == "StartsWith" ? "" : "%") + text.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + (name == "EndsWith" ? "" : "%");
                return $"{Value(call.Object)} LIKE {AddParam(pattern)}";
            }
            if (name == "Equals" && call.Object != null && call.Arguments.Count == 1)
                return $"({Value(call.Object)} = {Value(call.Arguments[0])})";
            if (name == "IsNullOrEmpty" && call.Method.DeclaringType == typeof(string))
            {
                var v = Value(call.Arguments[0]);
                return $"({v} IS NULL OR {v} = '')";
            }
            if (name is "ToUpper" or "ToLower" && call.Object != null)
                return $"{(name == "ToUpper" ? "UPPER" : "LOWER")}({Value(call.Object)})";
            if (name == "Trim" && call.Object != null && call.Arguments.Count == 0)
                return $"TRIM({Value(call.Object)})";
            throw new NotSupportedException("OrmLite stand-in cannot write SQL for: " + call);
        }

        private class ParameterFinder : ExpressionVisitor
        {
            public bool Found;

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = true;
                return node;
            }

            protected override Expression VisitLambda<TDelegate>(Expression<TDelegate> node) => node;
        }

        /// <summary>The column assignments of () => new T { a = 1, b = x }.</summary>
        public static List<(FieldDefinition Field, object Value)> Assignments(ModelDefinition model, LambdaExpression init)
        {
            var body = StripConvert(init.Body) as MemberInitExpression
                       ?? throw new NotSupportedException("OrmLite stand-in expects () => new T { ... }: " + init);
            return body.Bindings.OfType<MemberAssignment>()
                .Select(b => (model.GetField(b.Member.Name), Evaluate(b.Expression)))
                .Where(a => a.Item1 != null)
                .ToList();
        }
    }
}
