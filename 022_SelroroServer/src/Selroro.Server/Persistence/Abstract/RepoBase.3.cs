/*
 * Reads rows of T through OrmLite, opening a fresh connection per call that the using block
 * disposes when the query finishes. Both overloads either query the whole table or scope the query
 * to the repository's store by adding a store_id condition ahead of the caller's filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Selroro.Server.Domain.Abstract;
using Selroro.Core.Common;
using ServiceStack;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Abstract
{
    public abstract partial class RepoBase<T> : IRepo<T> where T : class, new()
    {
        public async Task<List<T>> ReadAsync(Expression<Func<T, bool>> predicate, bool storesOverride = false,
            CancellationToken cancellationToken = default)
        {
            List<T> result = new List<T>();
            
            using (var connectionFactory = await DbConnection().OpenAsync(cancellationToken))
            {
                // Either flag turns off the store filter, so the predicate runs against rows of
                // every store; otherwise only rows whose store_id equals _store_id can match.
                if (_stores || storesOverride)
                {
                    result = await connectionFactory.SelectAsync(predicate, cancellationToken);
                }
                else
                {
                    result = await connectionFactory.SelectAsync(connectionFactory.From<T>().Where(x => (x as EntityBase).store_id == _store_id)
                        .And(predicate), cancellationToken);
                }
            }

            return result;
        }

        /// <summary>
        /// This overload has no override parameter, so only _stores decides the scope. In the
        /// scoped branch the SQL text is joined with And after the store condition, so it acts as a
        /// WHERE condition.
        /// </summary>
        public async Task<List<T>> ReadAsync(String sql, CancellationToken cancellationToken = default)
        {
            List<T> result = new List<T>();
            using (var connectionFactory = await DbConnection().OpenAsync(cancellationToken))
            {
                if (_stores)
                {
                    result = await connectionFactory.SelectAsync<T>(sql, cancellationToken);
                }
                else
                {
                    result = await connectionFactory.SelectAsync(connectionFactory.From<T>().Where(x => (x as EntityBase).store_id == _store_id)
                        .And(sql), cancellationToken);
                }
            }

            return result;
        }
    }
}
