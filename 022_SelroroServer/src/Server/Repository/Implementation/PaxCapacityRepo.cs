/*
 * Binds the generic RepoBase operations to PaxCapacityEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class PaxCapacityRepo : RepoBase<PaxCapacityEntity>
    {
        public PaxCapacityRepo() : base(true) { }
    }
}
