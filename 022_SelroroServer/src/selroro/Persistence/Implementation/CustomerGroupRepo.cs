/*
 * Persists CustomerGroup models through the inherited RepoBase operations alone, with no queries
 * of its own.
 */
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;

namespace Selroro.Server.Persistence.Implementation
{
    public class CustomerGroupRepo : RepoBase<CustomerGroup>
    {
        public CustomerGroupRepo() : base(true)
        {
        }
    }
}
