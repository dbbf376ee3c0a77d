/*
 * Returns the device audit entries held in AppState's shared concurrent bag on GET.
 */
using System.Collections.Concurrent;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller {
    public class AuditController : BaseController
    {
        public ConcurrentBag<DeviceAudit> get()
        {
            return AppState.audits;
        }
    }
}
