/*
 * Blocks the calling thread until an asynchronous delegate finishes, starting it with Task.Run so
 * its awaits resume on the thread pool rather than on the blocked caller's context.
 */
namespace VELTETOR.Utils.Threading;

internal sealed class SynchronousTask : ISynchronousTask
{
    private Func<Task> Func { get; }

    public SynchronousTask(Func<Task> func)
    {
        Func = func;
    }

    public void Wait()
    {
        Task task = Task.Run(Func);
        task.ConfigureAwait(false);
        task.Wait();

        if (task.Status != TaskStatus.RanToCompletion)
        {
            throw new InvalidOperationException("Unexpected error has occured", task.Exception);
        }
    }
}
