/*
 * A hosted loop that takes work items from the background task queue and runs each to completion
 * before it takes the next, so items run one at a time in queue order. A failing item is reported
 * to Sentry and does not stop the loop.
 */
using Microsoft.Extensions.Hosting;
using Sentry;

namespace Selroro.Server.Workers;

public class QueuedHostedService : BackgroundService
{
    private readonly IBackgroundTaskQueue _taskQueue;

    public QueuedHostedService(IBackgroundTaskQueue taskQueue)
    {
        _taskQueue = taskQueue;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            Func<CancellationToken, Task> workItem;
            try
            {
                workItem = await _taskQueue.DequeueAsync(stoppingToken);
            }
            catch (OperationCanceledException)
            {
                // If the host stops while the loop waits for an item, the loop ends and runs no
                // more of the queued items.
                break;
            }

            try
            {
                // The host's stopping token is passed on, so an item can end early during
                // shutdown.
                await workItem(stoppingToken);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }
    }
}
