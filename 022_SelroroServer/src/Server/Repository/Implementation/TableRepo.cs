/*
 * Binds the generic RepoBase operations to TableEntity and adds nothing else.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Persistence.Implementation
{
    public class TableRepo : RepoBase<TableEntity>
    {
        public TableRepo() : base(true) { }
    }
}
