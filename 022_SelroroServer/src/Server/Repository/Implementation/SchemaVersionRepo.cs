/*
 * Binds the generic RepoBase operations to SchemaVersionEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    
    public class SchemaVersionRepo : RepoBase<SchemaVersionEntity>
    {
        public SchemaVersionRepo() : base(true) { }
    }
}
