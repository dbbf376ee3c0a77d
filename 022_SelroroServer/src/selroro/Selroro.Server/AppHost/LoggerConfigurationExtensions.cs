/*
 * Serilog enrichers that stamp every log event with whether the process runs as a Windows service
 * and with the POS unique code.
 */
using Microsoft.Extensions.Hosting.WindowsServices;
using Serilog;

namespace Selroro.Server.AppHost
{
    /// <summary>Properties that tell which installation a log event comes from.</summary>
    public static class LoggerConfigurationExtensions
    {
        /// <summary>
        /// IsWindowsService is called once, when the configuration is built, and that single value
        /// is attached to every event.
        /// </summary>
        public static LoggerConfiguration TagForWindowsService(this LoggerConfiguration configuration) =>
            configuration.Enrich.WithProperty("WindowsService", WindowsServiceHelpers.IsWindowsService());

        /// <summary>
        /// A null code is logged as an empty string, so the property has a string value on every
        /// event.
        /// </summary>
        public static LoggerConfiguration TagForPOSUniqueCode(this LoggerConfiguration configuration, string posUniqueCode) =>
            configuration.Enrich.WithProperty("POSUniqueCode", posUniqueCode ?? string.Empty);
    }
}
