/*
 * Persists ComboGroupEntity rows through the inherited RepoBase operations alone, with no queries
 * of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.OrmLite;
using ServiceStack.Data;
using Sentry;

namespace Selroro.Server.Persistence.Implementation
{
    public class ComboGroupRepo : RepoBase<ComboGroupEntity>
    {
        public ComboGroupRepo() : base(true)
        {
        }
    }
}
