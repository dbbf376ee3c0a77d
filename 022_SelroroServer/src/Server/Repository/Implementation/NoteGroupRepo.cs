/*
 * Binds the generic RepoBase operations to NoteGroupEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class NoteGroupRepo : RepoBase<NoteGroupEntity>
    {
        public NoteGroupRepo() : base(true) { }
    }
}
