/*
 * Binds the generic RepoBase operations to VoucherEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    
    public class VoucherRepo : RepoBase<VoucherEntity>
    {
        public VoucherRepo() : base(true) { }
    }
}
