/*
 * Builds each AutoQuery query from the request parameters. For single-type requests based on
 * QueryBase that set a limit, it narrows the query to one page before running it.
 */
using ServiceStack;
using ServiceStack.OrmLite;

namespace Selroro.Server.Query;

public abstract class MyAutoQueryServiceBase : AutoQueryServiceBase
{
    public override async Task<object> ExecAsync<From>(IQueryDb<From> dto)
    {
        using var db = AutoQuery!.GetDb(dto, base.Request);

        var q = AutoQuery.CreateQuery(dto, base.Request.GetRequestParams(), base.Request, db);
        // Page counts from zero and defaults to 0, so page 2 with limit 10 skips 20 rows. If no
        // limit is given, page is ignored.
        if (dto is Abstract.QueryBase<From> { limit: int limit } p) q.Limit((p.page ?? 0) * limit, limit);
        var response = await AutoQuery.ExecuteAsync(dto, q, db).ConfigAwait();

        return response;
    }
    public override async Task<object> ExecAsync<From, Into>(IQueryDb<From, Into> dto)
    {
        using var db = AutoQuery!.GetDb(dto, base.Request);

        var q = AutoQuery.CreateQuery(dto, base.Request.GetRequestParams(), base.Request, db);
        var response = await AutoQuery.ExecuteAsync(dto, q, db).ConfigAwait();

        return response;
    }
}
