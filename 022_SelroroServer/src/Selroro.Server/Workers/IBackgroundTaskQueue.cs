/*
 * The queue contract: add an async work item that takes a cancellation token, and await the next
 * item.
 */
namespace Selroro.Server.Workers;

public interface IBackgroundTaskQueue
{
    void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem);

    Task<Func<CancellationToken, Task>> DequeueAsync(CancellationToken cancellationToken);
}
