using System.Collections.Concurrent;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Model.Device;

namespace Selroro.Server.Controller {
    public class AuditController : BaseController
    {
        public ConcurrentBag<DeviceAudit> get()
        {
            return AppState.audits;
        }
    }
}
