/*
 * Pushes what PrinterService.Read returns as a "Printer" message.
 */
using Selroro.Server.Service.Implementation.Printer;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushPrinter(PrinterService printerService)
    {
        Push("Printer", printerService.Read());
    }
}
