/*
 * Persists InvoiceHistoryEntity rows through the inherited RepoBase operations and nothing more.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceHistoryRepo : RepoBase<InvoiceHistoryEntity>
    {
        public InvoiceHistoryRepo() : base(true)
        {
        }
    }
}
