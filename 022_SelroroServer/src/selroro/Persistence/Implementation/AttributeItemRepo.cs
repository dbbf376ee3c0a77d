/*
 * Gives AttributeItemEntity the shared RepoBase persistence operations, with no queries of its
 * own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class AttributeItemRepo : RepoBase<AttributeItemEntity>
    {
        public AttributeItemRepo() : base(true)
        {
        }
    }
}
