/*
 * Configures NLog in code so messages at Trace and above go to a colored console and a dated log
 * file. Init must run first, because _logger stays null until then.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Selroro.Bot.Core.Logging
{
    public class Log
    {
        public Log()
        {
        }
        public static Logger _logger { get; set; }

        public static void Init()
        {
            var config = new LoggingConfiguration();

            var consoleTarget = new ColoredConsoleTarget();

            config.AddTarget("console", consoleTarget);

            consoleTarget.Layout = @"${date:format=HH\:mm\:ss} ${logger} ${message}";

            var rule1 = new LoggingRule("*", LogLevel.Trace, consoleTarget);

            var fileTarget = new FileTarget();

            // ${shortdate} inserts the date as yyyy-MM-dd, so a new file starts each day.
            fileTarget.FileName = g._loggerfile + @"_${shortdate}.logs";

            fileTarget.Layout = @"${date:format=HH\:mm\:ss} ${logger} ${message}";

            config.AddTarget("File", fileTarget);

            var rule2 = new LoggingRule("*", LogLevel.Trace, fileTarget);
            config.LoggingRules.Add(rule1);
            config.LoggingRules.Add(rule2);

            LogManager.Configuration = config;
            // The logger is named after Log, so ${logger} shows that name whichever class writes.
            _logger = LogManager.GetCurrentClassLogger();
        }
    }
}
