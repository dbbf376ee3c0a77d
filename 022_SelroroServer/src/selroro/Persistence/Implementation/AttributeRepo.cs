/*
 * Gives AttributeEntity the shared RepoBase operations and adds nothing else.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class AttributeRepo : RepoBase<AttributeEntity>
    {
        public AttributeRepo() : base(true)
        {
        }
    }
}
