/*
 * Binds the generic RepoBase operations to TaskEntity and adds nothing else.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Persistence.Implementation
{
    
    public class TaskRepo : RepoBase<TaskEntity>
    {
        public TaskRepo() : base(true) { }
    }
}
