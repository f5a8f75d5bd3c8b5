using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace VELTETOR.Utils
{
    /// <summary>
    /// Provides utility methods for working with tasks and exception handling.
    /// </summary>
    public static class TaskUtilsInterop
    {
        /// <summary>
        /// Wraps the specified task, rethrowing any exception as an AggregateException.
        /// </summary>
        /// <remarks>This method preserves the original exception's stack trace by capturing it with
        /// ExceptionDispatchInfo. If the underlying task is canceled, the corresponding cancellation exception is
        /// rethrown as-is.</remarks>
        /// <param name="source">The task to monitor for exceptions. Cannot be null.</param>
        /// <returns>A task that represents the completion of the specified task. If the source task faults, the returned task
        /// also faults with the task's AggregateException.</returns>
        /// <exception cref="OperationCanceledException">Thrown if the source task is canceled.</exception>
        public static async Task WithAggregateException(this Task source)
        {
            // Awaiting unwraps a faulted task to its first inner exception, so the catch below
            // rethrows the task's whole AggregateException instead.
            try
            {
                // The continuation does not need the caller's context, which also avoids deadlocks
                // when callers block on the result.
                await source.ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (OperationCanceledException) when (source.IsCanceled)
            {
                // A canceled source is rethrown as the cancellation exception itself, not wrapped.
                throw;
            }
            catch
            {
                // Exception is null when the source did not fault, so the caught exception is
                // rethrown unchanged.
                if (source.Exception == null)
                {
                    throw;
                }
                // Capture keeps the original stack trace on the rethrown AggregateException.
                ExceptionDispatchInfo.Capture(source.Exception).Throw();
            }
        }
    }
}
