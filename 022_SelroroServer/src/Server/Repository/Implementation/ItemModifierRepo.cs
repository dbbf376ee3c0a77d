/*
 * Binds the generic RepoBase operations to ItemModifierEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    
    public class ItemModifierRepo : RepoBase<ItemModifierEntity>
    {
        public ItemModifierRepo() : base(true) { }
    }
}
