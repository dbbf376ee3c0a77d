/*
 * Binds the generic RepoBase operations to SectionEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
   
    public class SectionRepo : RepoBase<SectionEntity>
    {
        public SectionRepo() : base(true) { }
    }
}
