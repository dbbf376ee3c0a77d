/*
 * Persists DiscountEntity rows using only the inherited RepoBase operations, adding no queries of
 * its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;


namespace Selroro.Server.Persistence.Implementation
{
    public class DiscountRepo : RepoBase<DiscountEntity>
    {
        public DiscountRepo() : base(true)
        {
        }
    }
}
