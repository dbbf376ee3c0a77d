/*
 * Builds the server's NLog setup: a console, two rolling log files and an in-memory buffer, each
 * with its own layout, bound to loggers by name pattern and level range. The getter constructs a
 * new LoggingConfiguration on every read, so each access returns an independent object.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Selroro.Server
{
    public class ConfigNLog
    {

        public LoggingConfiguration Config
        {
            get
            {
                var config = new NLog.Config.LoggingConfiguration();

                var closeFormatLayout = new NLog.Layouts.SimpleLayout("[${longdate}][${level}][${logger}]: ${message} ${exception:format=tostring}");
                var error = new NLog.Layouts.SimpleLayout("[${longdate}][${Level}][${logger}]: ${message} ${exception:format=tostring}");
                // The three layouts differ only in whether they include the level; the console and
                // the database file omit it.
                var only = new NLog.Layouts.SimpleLayout("[${longdate}][${logger}]: ${message} ${exception:format=tostring}");

                var logconsole = new NLog.Targets.ConsoleTarget("logconsole");
                var logfile = new NLog.Targets.FileTarget();
                var logToscreen = new NLog.Targets.MemoryTarget("logMemory");
                var logsqlFile = new NLog.Targets.FileTarget();
                var errFile = new NLog.Targets.FileTarget();

                logconsole.Layout = only;

                logfile.FileName = "C://Program Files (x86)//Selroro//Logs//public//${machinename}-${processname}.log";
                logfile.Layout = closeFormatLayout;
                logfile.AutoFlush = true;
                // The live log file is wiped at each process start, so earlier entries remain only
                // if they were archived.
                logfile.DeleteOldFileOnStartup = true;
                // NLog replaces the {####} placeholder with the dd-MM-yyyy date and a sequence
                // number, as set by the DateAndSequence mode below.
                logfile.ArchiveFileName = @"C:/Program Files (x86)/Selroro/Logs/public/archives/${machinename}-${processname}.{####}.log";
                logfile.ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.DateAndSequence;
                logfile.ArchiveDateFormat = "dd-MM-yyyy";
                // 10485760 bytes is 10 MiB (10 × 1024 × 1024). The file rolls over when it passes
                // this size or when the day changes, and at most 100 archives are kept.
                logfile.ArchiveAboveSize = 10485760;
                logfile.OpenFileCacheTimeout = 10;
                // With KeepFileOpen false the file is reopened for writes, and AutoFlush writes
                // each entry out at once.
                logfile.KeepFileOpen = false;
                logfile.MaxArchiveFiles = 100;
                logfile.ArchiveEvery = FileArchivePeriod.Day;

               
                // Same rolling settings as the public log, written under the Database folder.
                logsqlFile.FileName = "C://Program Files (x86)//Selroro//Logs//Database//${machinename}-${processname}.log";
                logsqlFile.Layout = only;
                logsqlFile.AutoFlush = true;
                logsqlFile.DeleteOldFileOnStartup = true;
                logsqlFile.ArchiveFileName = @"C:/Program Files (x86)/Selroro/Logs/Database/archives/${machinename}-${processname}.{####}.log";
                logsqlFile.ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.DateAndSequence;
                logsqlFile.ArchiveDateFormat = "dd-MM-yyyy";
                logsqlFile.ArchiveAboveSize = 10485760;
                logsqlFile.OpenFileCacheTimeout = 10;
                logsqlFile.KeepFileOpen = false;
                logsqlFile.MaxArchiveFiles = 100;
                logsqlFile.ArchiveEvery = FileArchivePeriod.Day;

                logToscreen.Layout = error;

                // The last argument is a logger-name pattern, so only Fatal events from a logger
                // named ErrorLog are kept in memory.
                config.AddRule(LogLevel.Fatal, LogLevel.Fatal, logToscreen, "ErrorLog");
                // Loggers named FileLog send every level, Trace through Fatal, to the public log
                // file.
                config.AddRule(NLog.LogLevel.Trace, NLog.LogLevel.Fatal, logfile, "FileLog");
                // With no name pattern this rule matches every logger and sends Debug and above to
                // the console.
                config.AddRule(LogLevel.Debug, LogLevel.Fatal, logconsole);
                // Applies only to loggers named DatabaseFileLog and writes to the database log
                // file.
                config.AddRule(LogLevel.Debug, LogLevel.Trace, logsqlFile, "DatabaseFileLog");

                return config;
            }
        }
    }
}
