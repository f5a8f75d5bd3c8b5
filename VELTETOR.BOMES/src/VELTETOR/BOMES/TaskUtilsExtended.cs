using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace VELTETOR.BOMES
{
    /// <summary>
    /// Task utils extended.
    /// </summary>
    public static class TaskUtilsExtended
    {
        //---------------------------------------------------------------------------------------
        /// <summary>
        /// Configures the awaiter so that the aggregated exception is wrapping the internal task exception. Per ex: if you are throwing exception SQLException inside 'task' task then when the awaiter awaits this task and exception is thrown 'task' awaiter exception will contain SQLException as InnerException. Simulating behaviour similar to when you call task.Wait() method.
        /// </summary>
        /// <typeparam name="T">Type of original task</typeparam>
        /// <param name="source">The source task to wrap.</param>
        /// <returns>The new Task.</returns>
		public static async Task<T> WithAggregateException<T>(this Task<T> source)
        {
            // Awaiting normally rethrows only the first inner exception; the catch blocks below
            // restore the whole AggregateException instead.
            try
            {
                // ConfigureAwait(false) lets the continuation run without returning to the
                // captured synchronization context.
                return await source.ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (source.IsCanceled)
            {
                // Cancellation is passed through unchanged so callers can still catch
                // OperationCanceledException rather than an aggregate.
                throw;
            }
            catch
            {
                if (source.Exception is null)
                {
                    // No task exception is recorded, so the caught exception is rethrown as it is.
                    throw;
                }

                // Throws the task's AggregateException with its original stack trace; the real
                // error is reachable through InnerException or InnerExceptions.
                ExceptionDispatchInfo.Capture(source.Exception).Throw();
                // Never reached because Throw always throws; it lets the compiler accept that this
                // path returns no value.
                throw;
            }
        }
    }
}
