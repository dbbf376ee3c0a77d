/*
 * Queues three work items on a BackgroundTaskQueue before starting QueuedHostedService, waits for
 * the last item to signal, then stops the worker. The test checks that items run in queue order
 * and that the throwing second item does not stop the third.
 */
using Selroro.Server.Workers;
using Xunit;

namespace Selroro.Tests.Workers
{
    /// <summary>Background work queued on BackgroundTaskQueue and run by QueuedHostedService.</summary>
    public class QueuedHostedServiceTests
    {
        [Fact]
        public async Task Queued_work_runs_in_order_and_a_failing_item_does_not_stop_the_worker()
        {
            var queue = new BackgroundTaskQueue();
            var worker = new QueuedHostedService(queue);
            var ran = new List<int>();
            var done = new TaskCompletionSource();

            queue.QueueBackgroundWorkItem(_ => { ran.Add(1); return Task.CompletedTask; });
            queue.QueueBackgroundWorkItem(_ => throw new InvalidOperationException());
            // The last item completes done, and the wait is capped at 10 s so that a stalled
            // worker fails the test instead of hanging it.
            queue.QueueBackgroundWorkItem(async token => { await Task.Delay(10, token); ran.Add(3); done.SetResult(); });

            await worker.StartAsync(CancellationToken.None);
            await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
            await worker.StopAsync(CancellationToken.None);

            // Only 1 and 3 are recorded, because item 2 throws before adding anything.
            Assert.Equal(new[] { 1, 3 }, ran);
        }
    }
}
