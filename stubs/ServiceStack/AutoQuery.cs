// Stand-in for ServiceStack's AutoQuery (ServiceStack is not served): query DTOs (QueryDb<T>) that
// the host answers from the database. A request's parameters that name a column of the queried table
// filter on it (column = value); the DTO's Skip and Take page the rows, ordered by the primary key.
// The SQL is built and run through the OrmLite stand-in.
using System.Data;
using System.Runtime.CompilerServices;
using ServiceStack.Data;
using ServiceStack.OrmLite;

namespace ServiceStack
{
    public interface IQuery
    {
        int? Skip { get; set; }

        int? Take { get; set; }
    }

    public interface IQueryDb<From> : IQuery
    {
    }

    public interface IQueryDb<From, Into> : IQuery
    {
    }

    public abstract class QueryDb<T> : IQueryDb<T>
    {
        public virtual int? Skip { get; set; }

        public virtual int? Take { get; set; }
    }

    public class QueryResponse<T>
    {
        public int Offset { get; set; }

        public int Total { get; set; }

        public List<T> Results { get; set; }
    }

    public interface IAutoQueryDb
    {
        IDbConnection GetDb(IQuery dto, IRequest req = null);

        SqlExpression<From> CreateQuery<From>(IQueryDb<From> dto, Dictionary<string, string> dynamicParams, IRequest req = null, IDbConnection db = null);

        SqlExpression<From> CreateQuery<From, Into>(IQueryDb<From, Into> dto, Dictionary<string, string> dynamicParams, IRequest req = null, IDbConnection db = null);

        Task<QueryResponse<From>> ExecuteAsync<From>(IQueryDb<From> model, SqlExpression<From> query, IDbConnection db = null);

        Task<QueryResponse<Into>> ExecuteAsync<From, Into>(IQueryDb<From, Into> model, SqlExpression<From> query, IDbConnection db = null);
    }

    /// <summary>The service that answers a query DTO; the AutoQueryFeature's AutoQueryServiceBaseType may name a subclass.</summary>
    public abstract class AutoQueryServiceBase : Service
    {
        public IAutoQueryDb AutoQuery { get; set; }

        public virtual async Task<object> ExecAsync<From>(IQueryDb<From> dto)
        {
            using var db = AutoQuery.GetDb(dto, Request);
            var q = AutoQuery.CreateQuery(dto, Request.GetRequestParams(), Request, db);
            return await AutoQuery.ExecuteAsync(dto, q, db);
        }

        public virtual async Task<object> ExecAsync<From, Into>(IQueryDb<From, Into> dto)
        {
            using var db = AutoQuery.GetDb(dto, Request);
            var q = AutoQuery.CreateQuery(dto, Request.GetRequestParams(), Request, db);
            return await AutoQuery.ExecuteAsync(dto, q, db);
        }
    }

    public class AutoQueryDb : IAutoQueryDb
    {
        private readonly IDbConnectionFactory _dbFactory;

        public AutoQueryDb(IDbConnectionFactory dbFactory) => _dbFactory = dbFactory;

        public IDbConnection GetDb(IQuery dto, IRequest req = null) => _dbFactory.OpenDbConnection();

        public SqlExpression<From> CreateQuery<From>(IQueryDb<From> dto, Dictionary<string, string> dynamicParams, IRequest req = null, IDbConnection db = null) =>
            Create<From>(dto, dynamicParams);

        public SqlExpression<From> CreateQuery<From, Into>(IQueryDb<From, Into> dto, Dictionary<string, string> dynamicParams, IRequest req = null, IDbConnection db = null) =>
            Create<From>(dto, dynamicParams);

        private static SqlExpression<From> Create<From>(IQuery dto, Dictionary<string, string> dynamicParams)
        {
            var q = new SqlExpression<From>();
            var dtoProperties = dto.GetType().GetProperties().Select(p => p.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var (name, value) in dynamicParams)
            {
                var field = q.Model.GetField(name);
                // A parameter that names a property of the DTO never becomes a filter here.
                // ServiceStack's AutoQuery filters on a typed DTO property that matches a column,
                // and it also reads implicit conventions such as GreaterThan or Contains. This
                // stub only writes column = value for a parameter that names a column and no DTO
                // property.
                if (field == null || dtoProperties.Contains(name)) continue;
                var param = new SqlWriter(q.Model, q.Params).AddParam(DbValues.FromDb(value, field.FieldType));
                q.And($"{DbValues.Quote(field.FieldName)} = {param}");
            }
            if (q.Model.PrimaryKey != null) q.OrderBy(DbValues.Quote(q.Model.PrimaryKey.FieldName));
            if (dto.Skip != null || dto.Take != null) q.Limit(dto.Skip ?? 0, dto.Take ?? int.MaxValue);
            return q;
        }

        public async Task<QueryResponse<From>> ExecuteAsync<From>(IQueryDb<From> model, SqlExpression<From> query, IDbConnection db = null) =>
            await Execute<From, From>(query, db);

        public async Task<QueryResponse<Into>> ExecuteAsync<From, Into>(IQueryDb<From, Into> model, SqlExpression<From> query, IDbConnection db = null) =>
            await Execute<From, Into>(query, db);

        private async Task<QueryResponse<Into>> Execute<From, Into>(SqlExpression<From> query, IDbConnection db)
        {
            using var own = db == null ? _dbFactory.OpenDbConnection() : null;
            db ??= own;
            return new QueryResponse<Into>
            {
                Offset = query.Offset ?? 0,
                Total = (int)db.Count(query),
                Results = await OrmLiteSql.QueryAsync<Into>(db, query.ToSelectStatement(), query.Params, default)
            };
        }
    }

    /// <summary>Serves the [Route] query DTOs of the app host's assembly.</summary>
    public class AutoQueryFeature : IPlugin
    {
        public Type AutoQueryServiceBaseType { get; set; } = typeof(AutoQueryServiceBase);

        public void Register(AppHostBase appHost)
        {
            var serviceType = ServiceTypes.Concrete(AutoQueryServiceBaseType);
            var execAsync = typeof(AutoQueryServiceBase).GetMethods().Single(m => m.Name == nameof(AutoQueryServiceBase.ExecAsync) && m.GetGenericArguments().Length == 1);
            var execIntoAsync = typeof(AutoQueryServiceBase).GetMethods().Single(m => m.Name == nameof(AutoQueryServiceBase.ExecAsync) && m.GetGenericArguments().Length == 2);
            foreach (var dtoType in appHost.GetType().Assembly.GetTypes().Where(t => !t.IsAbstract))
            {
                var query = dtoType.GetInterfaces().FirstOrDefault(i => i.IsGenericType
                    && (i.GetGenericTypeDefinition() == typeof(IQueryDb<>) || i.GetGenericTypeDefinition() == typeof(IQueryDb<,>)));
                if (query == null) continue;
                var exec = (query.GetGenericArguments().Length == 1 ? execAsync : execIntoAsync).MakeGenericMethod(query.GetGenericArguments());
                foreach (RouteAttribute route in dtoType.GetCustomAttributes(typeof(RouteAttribute), true))
                    appHost.AddRoute(route.Path, dtoType, async (dto, request) =>
                    {
                        var service = (AutoQueryServiceBase)Activator.CreateInstance(serviceType);
                        service.Request = request;
                        service.AutoQuery = new AutoQueryDb(appHost.Container.Resolve<IDbConnectionFactory>());
                        return await (Task<object>)exec.Invoke(service, new[] { dto });
                    });
            }
        }
    }

    public static class TaskExtensions
    {
        public static ConfiguredTaskAwaitable<T> ConfigAwait<T>(this Task<T> task) => task.ConfigureAwait(false);
    }
}
