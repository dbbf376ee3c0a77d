/*
 * Runs existence checks, loads and selects for T against a connection opened by DbConnection(),
 * disposing it when each call returns. When _stores is true the query runs as given. Otherwise
 * every method first restricts rows to those whose EntityBase store_id equals _store_id, then ANDs
 * on the caller's condition.
 */
using System.Linq.Expressions;
using Selroro.Server.Domain.Abstract;
using Selroro.Core.Common;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Abstract;

public abstract partial class RepoBase<T> : IRepo<T>
    where T : class, new()
{
    public async Task<bool> Exists(string query, CancellationToken cancellationToken)
    {
        using var db = await DbConnection().OpenAsync(cancellationToken);
        if (_stores) return await db.ExistsAsync<T>((object)query, cancellationToken);

        // The store filter is built first and the caller's SQL fragment is ANDed onto it, so the
        // fragment can only narrow rows already scoped to _store_id.
        var qry = db.From<T>().Where(x => ((EntityBase)(object)x).store_id == _store_id).And(query);
        return await db.ExistsAsync<T>(qry, cancellationToken);
    }

    public async Task<bool> Exists(Expression<Func<T, bool>> expression, CancellationToken cancellationToken)
    {
        using var db = await DbConnection().OpenAsync(cancellationToken);
        if (_stores) return await db.ExistsAsync<T>(expression, cancellationToken);

        var qry = db.From<T>().Where(x => ((EntityBase)(object)x).store_id == _store_id).And(expression);
        return await db.ExistsAsync<T>(qry, cancellationToken);
    }

    public async Task<List<T>> Load(CancellationToken token, Expression<Func<T, bool>> predicate,
        params string[] include)
    {
        var results = new List<T>();
        using var db = await DbConnection().OpenAsync(token);
        if (_stores) results = await db.LoadSelectAsync(predicate, null, token);
        else
        {
            var qry = db.From<T>().Where(x => ((EntityBase)(object)x).store_id == _store_id);
            // include names the references LoadSelectAsync loads along with each matching row.
            results = await db.LoadSelectAsync(qry.And(predicate), include, token);
        }

        return results;
    }

    public async Task<List<T>> Select(CancellationToken cancellationToken = default)
    {
        using var db = await DbConnection().OpenAsync(cancellationToken);

        if (_stores) return await db.SelectAsync<T>(cancellationToken);

        var qry = db.From<T>().Where(x => ((EntityBase)(object)x).store_id == _store_id);
        return await db.SelectAsync(qry, cancellationToken);
    }

    public async Task<T> Select(int id, CancellationToken cancellationToken = default)
    {
        using var db = await DbConnection().OpenAsync(cancellationToken);
        List<T> results;

        if (_stores)
            results = await db.SelectAsync<T>($"id = {id}", cancellationToken);
        else
        {
            var qry = db.From<T>().Where(x => ((EntityBase)(object)x).store_id == _store_id);
            // This branch takes the key column name from ReadTablePrimaryId<T>() rather than the
            // fixed "id" used in the branch above.
            results = await db.SelectAsync(qry.And($"{ReadTablePrimaryId<T>()} = {id}"), cancellationToken);
        }

        // Because T is a class, this yields null when no row matches the id.
        return results.FirstOrDefault();
    }
}
