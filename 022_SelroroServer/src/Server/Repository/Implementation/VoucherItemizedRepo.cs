/*
 * Binds the generic RepoBase operations to VoucherItemizedEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{

    public class VoucherItemizedRepo : RepoBase<VoucherItemizedEntity>
    {
        public VoucherItemizedRepo() : base(true) { }
    }
}
