/*
 * A hosted loop that runs the discount audit and then the GTO upload audit about once a minute,
 * each pass in a new DI scope. The scope is disposed after the pass, along with its scoped
 * services. A failure is sent to Sentry and the loop goes on. When the host stops, the wait ends
 * and so does the loop.
 */
using Microsoft.Extensions.Hosting;
using Selroro.Server.Service.Implementation.Discount;
using Selroro.Server.Service.Implementation.Gto;
using Sentry;

namespace Selroro.Server.Workers;

/// <summary>Runs the periodic audits of Daemon.AggregatedAudit on the services of the current generation.</summary>
public class AuditWorker : BackgroundService
{
    private readonly TimeSpan _timeSpan = TimeSpan.FromMinutes(1);
    private readonly IServiceScopeFactory _scopeFactory;

    public AuditWorker(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                // If the discount audit throws, the GTO audit is skipped for this pass; both run
                // again on the next pass.
                scope.ServiceProvider.GetRequiredService<DiscountService>().AuditWorker();
                scope.ServiceProvider.GetRequiredService<GtoService>().Audit();
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }

            try
            {
                // The minute is counted from the end of a pass, so passes are a minute plus the
                // audits' run time apart.
                await Task.Delay(_timeSpan, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation during the wait means the host is stopping, so the loop ends.
                break;
            }
        }
    }
}
