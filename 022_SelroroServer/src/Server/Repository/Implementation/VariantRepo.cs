/*
 * Binds the generic RepoBase operations to VariantEntity and adds nothing else.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Persistence.Implementation
{

    public class VariantRepo : RepoBase<VariantEntity>
    {
        public VariantRepo() : base(true) { }
    }
}
