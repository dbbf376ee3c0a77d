/*
 * Contract for running an async task on one parameter and returning its result, which may be null.
 */
namespace Selroro.Server.Workers;

public interface ISingleTaskProcessor
{
    Task<TResult?> ProcessTaskAsync<TParam, TResult>(Func<TParam, Task<TResult?>> task, TParam param);
}
