namespace VELTETOR.Utils.Threading;

/// <summary>
/// Async work run synchronously; see <see cref="TaskUtils.ToSynchronousTask(Func{Task})"/>.
/// </summary>
public interface ISynchronousTask
{
    /// <summary>
    /// Runs the work and blocks until it finishes.
    /// </summary>
    void Wait();
}

/// <summary>
/// Async work with a result run synchronously; see <see cref="TaskUtils.ToSynchronousTask{T}(Func{Task{T}})"/>.
/// </summary>
public interface ISynchronousTask<T>
{
    /// <summary>
    /// Runs the work, blocks until it finishes and returns its result.
    /// </summary>
    T WaitForValue();
}
