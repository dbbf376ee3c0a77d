/*
 * Starts the server as a generic host that can run as a Windows service and serves HTTP through
 * the Startup class. Main installs a bootstrap Serilog logger, builds and runs the host from
 * CreateHostBuilder, logs any escaping exception as fatal and flushes logs on exit.
 * CreateHostBuilder replaces that logger with one read from configuration and tagged with the
 * configured POS code, and under a service it roots content at the executable's folder.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Serilog;
using Selroro.Server.AppHost;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Logging;
using ServiceStack;
using Selroro.Server.Domain;


namespace Selroro.Server
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // This bootstrap logger records messages until the host's logger replaces it, and it
            // drops HttpClient processor events below Information.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Override("System.Net.Http.HttpClient.Processor", Serilog.Events.LogEventLevel.Information)
                .Enrich.FromLogContext()
                .WriteTo.Sentry(o =>
                {
                    
                })
                .CreateBootstrapLogger();

            try
            {
                Log.Information("Starting web host");
                // Empty-string arguments are removed before the host sees them, so ["",
                // "--urls=x"] becomes ["--urls=x"].
                CreateHostBuilder(args.Where(s => s != "").ToArray()).Build().Run();
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Host terminated unexpectedly");
            }
            finally
            {
                Log.CloseAndFlush();
                // Runs after the flush, so the process blocks until a line arrives on standard
                // input whether the host stopped normally or failed.
                Console.ReadLine();
            }
        }
        
        private static IHostBuilder CreateHostBuilder(string[] args)
        {
            Selroro.License.Core.Model.SignedLicenseModel signedLicense = LicenseHelper.LoadSignedLicense(false);
            var host = Host.CreateDefaultBuilder(args)
                .UseWindowsService()
                .UseSerilog((context, services, configuration) => 
                {
                    configuration
                        .TagForWindowsService()
                        .TagForPOSUniqueCode(context.Configuration["posuniquecode"])
                        .Enrich.WithAspnetcoreHttpcontext(services, (hc, le) => 
                        {
                            // Added only if absent, so events that already carry a LoggerName keep
                            // their own value.
                            le.AddPropertyIfAbsent(new Serilog.Events.LogEventProperty("LoggerName", new Serilog.Events.ScalarValue("MainLogger")));
                        })
                        .ReadFrom.Configuration(context.Configuration);
                    
                }
                    , preserveStaticLogger: false, writeToProviders: false)
                .ConfigureServices((context, services) =>
                {
                });
            // A service's working directory need not be its executable's folder, so the content
            // root is taken from the main module's path.
            if (WindowsServiceHelpers.IsWindowsService())
            {
                using (var process = Process.GetCurrentProcess())
                {
                    var fullPath = process.MainModule?.FileName;
                    var pathToContentRoot = Path.GetDirectoryName(fullPath);
                    host.UseContentRoot(pathToContentRoot);
                }
            }

            host = host.ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                });

            return host;
        }
    }
}
