/*
 * Runs caller-supplied async functions one at a time behind a one-slot semaphore. It is registered
 * as a hosted service whose ExecuteAsync does nothing.
 */
using Microsoft.Extensions.Hosting;

namespace Selroro.Server.Workers;

public class SingleTaskProcessor : BackgroundService, ISingleTaskProcessor
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<SingleTaskProcessor> _logger;

    /// <summary>
    /// Initial count 1: a second caller waits in WaitAsync until the first releases.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);

    public SingleTaskProcessor(IServiceScopeFactory scopeFactory, ILogger<SingleTaskProcessor> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public async Task<TResult?> ProcessTaskAsync<TParam, TResult>(Func<TParam, Task<TResult?>> task, TParam param)
    {
        await _semaphore.WaitAsync();
        try
        {
            // A new scope is created for each call and disposed once the task finishes; it is not
            // passed to the task.
            using var scope = _scopeFactory.CreateScope();
            return await task(param);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occurred while processing task");
            // Rethrows after logging, and the finally block still frees the slot.
            throw;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        return Task.CompletedTask;
    }
}
