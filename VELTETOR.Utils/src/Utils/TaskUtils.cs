using System.Runtime.ExceptionServices;
using VELTETOR.Utils.Threading;

namespace VELTETOR.Utils;

public static class TaskUtils
{
    /// <summary>
    /// Wraps the delegate without starting it. The work runs only when Wait is called.
    /// </summary>
    public static ISynchronousTask ToSynchronousTask(this Func<Task> func)
    {
        return new SynchronousTask(func);
    }

    public static ISynchronousTask<T> ToSynchronousTask<T>(this Func<Task<T>> func)
    {
        return new SynchronousTask<T>(func);
    }

    /// <summary>
    /// Converts single OperationCanceledException to a AggregateException similar to what calling Wait() does. Useful
    /// when we need to emulate AggregateException but still want to catch specifically when a task was cancelled.
    /// </summary>
    /// <param name="source">Source task.</param>
    public static async Task WithAggregateException(this Task source)
    {
        try
        {
            // Awaiting rethrows only the first inner exception, and the handlers below then
            // restore the full AggregateException.
            await source.ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (source.IsCanceled)
        {
            throw;
        }
        catch
        {
            // An exception that did not come from the task's own fault, for example because the
            // source task is null, is rethrown unchanged.
            if (source.Exception is not { } ex)
            {
                throw;
            }

            // Rethrows the whole AggregateException and keeps its original stack trace.
            ExceptionDispatchInfo.Capture(ex).Throw();
        }
    }
}
