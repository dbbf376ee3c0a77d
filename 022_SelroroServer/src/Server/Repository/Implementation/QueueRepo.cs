using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class QueueRepo : RepoBase<QueueEntity>
    {
    
        public QueueRepo() : base(true) { }
    }
}
