/*
 * Blocking wrapper for an asynchronous delegate that yields a value; Wait and WaitForValue share
 * one path, and Wait discards the result.
 */
namespace VELTETOR.Utils.Threading;

internal sealed class SynchronousTask<T> : ISynchronousTask<T>, ISynchronousTask
{
    private Func<Task<T>> Func { get; }

    public SynchronousTask(Func<Task<T>> func)
    {
        Func = func;
    }

    public void Wait()
    {
        WaitForValue();
    }

    public T WaitForValue()
    {
        // Task.Run keeps the delegate's continuations off the caller's context, which the blocking
        // Wait below would otherwise hold.
        Task<T> task = Task.Run(Func);
        task.ConfigureAwait(false);
        task.Wait();

        if (task.Status == TaskStatus.RanToCompletion)
        {
            return task.Result;
        }

        throw new InvalidOperationException("Unexpected error has occured", task.Exception);
    }
}
