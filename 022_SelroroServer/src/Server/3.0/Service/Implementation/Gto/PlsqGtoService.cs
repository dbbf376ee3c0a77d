using Selroro.Server.Service.Implementation.Invoice;

namespace Selroro.Server.Service.Implementation.Gto
{
    /// <summary>
    /// The Plsq mall's sales file. Its own format is not in the first commit: it writes and uploads the day
    /// summary of JalnebexGtoService.
    /// </summary>
    public class PlsqGtoService : JalnebexGtoService
    {
        public PlsqGtoService(InvoiceService invoiceService) : base(invoiceService)
        {
        }
    }
}
