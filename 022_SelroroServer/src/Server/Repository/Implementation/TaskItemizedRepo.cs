/*
 * Binds the generic RepoBase operations to TaskItemizedEntity and adds no members of its own.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Persistence.Implementation
{
    
    public class TaskItemizedRepo : RepoBase<TaskItemizedEntity>
    {
        public TaskItemizedRepo() : base(true) { }
    }
}
