// Stand-in for Sentry.Serilog (not served): a Serilog sink that hands error events to the Sentry SDK
// (which sends nothing while no DSN is set).
using Sentry;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    public class SentrySerilogOptions
    {
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }

    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration sinkConfiguration, Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure?.Invoke(options);
            return sinkConfiguration.Sink(new SentrySink(options));
        }

        private sealed class SentrySink : ILogEventSink
        {
            private readonly SentrySerilogOptions _options;

            public SentrySink(SentrySerilogOptions options) { _options = options; }

            public void Emit(LogEvent logEvent)
            {
                if (logEvent.Level < _options.MinimumEventLevel) return;
                if (logEvent.Exception != null) SentrySdk.CaptureException(logEvent.Exception);
                else SentrySdk.CaptureMessage(logEvent.RenderMessage(), SentryLevel.Error);
            }
        }
    }
}
