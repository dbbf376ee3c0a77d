/*
 * Binds the generic RepoBase operations to PackageEntity and adds nothing else.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;


namespace Selroro.Server.Persistence.Implementation
{
    public class PackageRepo : RepoBase<PackageEntity>
    {
        public PackageRepo() : base(true) { }
    }
}
