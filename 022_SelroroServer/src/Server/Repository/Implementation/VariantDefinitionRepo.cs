/*
 * Gives RepoBase access to VariantDefinitionEntity rows and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class VariantDefinitionRepo : RepoBase<VariantDefinitionEntity>
    {
        public VariantDefinitionRepo() : base(true) { }
    }
}
