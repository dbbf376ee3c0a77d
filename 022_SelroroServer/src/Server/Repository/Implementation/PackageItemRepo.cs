/*
 * Binds the generic RepoBase operations to PackageItemEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{

    public class PackageItemRepo : RepoBase<PackageItemEntity>
    {
        public PackageItemRepo() : base(true) { }
    }
}
