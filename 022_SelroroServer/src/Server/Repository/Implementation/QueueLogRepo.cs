/*
 * Binds the generic RepoBase operations to QueueLogEntity and adds nothing else.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class QueueLogRepo : RepoBase<QueueLogEntity>
    {
        public QueueLogRepo() : base(true) { }
    }
}
