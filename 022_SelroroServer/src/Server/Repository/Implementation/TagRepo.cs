/*
 * Binds the generic RepoBase operations to TagEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack;


namespace Selroro.Server.Persistence.Implementation
{

    public class TagRepo : RepoBase<TagEntity>
    {
    
        public TagRepo() : base(true) { }
    }
}
