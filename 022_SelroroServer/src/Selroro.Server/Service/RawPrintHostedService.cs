using System.IO;
using Microsoft.Extensions.Hosting;
using Selroro.Server.Global;
using Selroro.Server.Service.Implementation.Printer;
using Sentry;

namespace Selroro.Server.Service;

/// <summary>
/// Prints the labels that KitchenService leaves in the zebra temp folder ("{printer_name}.{time}.ZPL"):
/// each file goes raw to the printer its name begins with, then is deleted.
/// </summary>
public class RawPrintHostedService : BackgroundService
{
    private readonly RawPrinterHelper _rawPrinterHelper = new RawPrinterHelper();

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            PrintSpooled();
            await Task.Delay(TimeSpan.FromSeconds(1), stoppingToken);
        }
    }

    public void PrintSpooled()
    {
        var folder = Path.GetDirectoryName(Location.TempPrintZebra("x"));
        if (!Directory.Exists(folder)) return;

        foreach (var file in Directory.GetFiles(folder, "*.ZPL").OrderBy(x => x))
        {
            try
            {
                var name = Path.GetFileNameWithoutExtension(file);
                var printerName = Path.GetFileNameWithoutExtension(name);
                _rawPrinterHelper.SendBytesToPrinter(printerName, File.ReadAllBytes(file));
                File.Delete(file);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }
    }
}
