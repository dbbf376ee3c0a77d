// Stand-in for Serilog.Enrichers.AspnetcoreHttpcontext (not served): an enricher that hands each log
// event with the current request's HttpContext to the caller's action.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    public static class AspnetcoreHttpcontextEnricherExtensions
    {
        public static LoggerConfiguration WithAspnetcoreHttpcontext(this LoggerEnrichmentConfiguration enrich, IServiceProvider services, Action<HttpContext, LogEvent> enrichAction) =>
            enrich.With(new HttpContextEnricher(services.GetService<IHttpContextAccessor>(), enrichAction));

        private sealed class HttpContextEnricher : ILogEventEnricher
        {
            private readonly IHttpContextAccessor _accessor;
            private readonly Action<HttpContext, LogEvent> _enrich;

            public HttpContextEnricher(IHttpContextAccessor accessor, Action<HttpContext, LogEvent> enrich)
            {
                _accessor = accessor;
                _enrich = enrich;
            }

            public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory) => _enrich(_accessor?.HttpContext, logEvent);
        }
    }
}
