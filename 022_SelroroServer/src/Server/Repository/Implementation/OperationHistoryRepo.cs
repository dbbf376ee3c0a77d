/*
 * Binds the generic RepoBase operations to OperationHistoryEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class OperationHistoryRepo : RepoBase<OperationHistoryEntity>
    {
        public OperationHistoryRepo() : base(true) { }
    }
}
