/*
 * Persists InvoiceDeviceLogEntity rows using only the inherited RepoBase operations, with no
 * queries of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.OrmLite;
using ServiceStack.Data;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceDeviceLogRepo : RepoBase<InvoiceDeviceLogEntity>
    {
        public InvoiceDeviceLogRepo() : base(true)
        {
        }
    }
}
