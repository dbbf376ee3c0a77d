/*
 * An in-memory first-in, first-out queue of async work items. Producers add delegates, and
 * QueuedHostedService takes them out one at a time to run them.
 */
using System.Threading.Channels;

namespace Selroro.Server.Workers;

public class BackgroundTaskQueue : IBackgroundTaskQueue
{
    /// <summary>
    /// A static handle for code outside DI; it is null until something assigns it.
    /// </summary>
    public static IBackgroundTaskQueue queue { get; set; }

    private readonly Channel<Func<CancellationToken, Task>> _channel = Channel.CreateUnbounded<Func<CancellationToken, Task>>();

    public void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem)
    {
        ArgumentNullException.ThrowIfNull(workItem);
        // The channel is unbounded, so a write is never refused for lack of room.
        _channel.Writer.TryWrite(workItem);
    }

    public async Task<Func<CancellationToken, Task>> DequeueAsync(CancellationToken cancellationToken)
    {
        // Waits until an item is available; cancelling the token throws
        // OperationCanceledException.
        return await _channel.Reader.ReadAsync(cancellationToken);
    }
}
