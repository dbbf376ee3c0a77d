using Selroro.Server.Service.Implementation.Invoice;

namespace Selroro.Server.Service.Implementation.Gto
{
    /// <summary>
    /// The Oc mall's sales file. Its own format is not in the first commit: it writes and uploads the day
    /// summary of JalnebexGtoService.
    /// </summary>
    public class OcGtoService : JalnebexGtoService
    {
        public OcGtoService(InvoiceService invoiceService) : base(invoiceService)
        {
        }
    }
}
