using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VELTETOR.Utils;

/// <summary>
/// Various static extension methods for the classes and interfaces based mainly
/// on <see cref="Linq"/>.
/// </summary>
public static class LinqExtension
{
    /// <summary>
    /// Takes the next <paramref name="maxCount"/> items from the <paramref name="source"/> enumerator.
    /// </summary>
    /// <typeparam name="T">Type of the enumerator.</typeparam>
    /// <param name="source"><see cref="IEnumerator{T}"/> https://learn.microsoft.com/en-us/dotnet/api/system.collections.generic.ienumerator-1.</param>
    /// <param name="maxCount">Number of items ot take.</param>
    /// <returns>Subset of <paramref name="source"/>.</returns>
    /// <exception cref="ArgumentNullException">If <paramref name="source"/> is null.</exception>
    public static IEnumerable<T> TakeNext<T>(this IEnumerator<T> source, int maxCount)
    {
        // The iterator runs lazily, so this check runs only when the result is first enumerated.
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source), "Argument 'source' must not be null.");
        }

        // The count is checked before MoveNext, so no item past the batch is taken from source.
        while (maxCount-- > 0)
        {
            if (source.MoveNext())
            {
                yield return source.Current;
            }
            else
            {
                yield break;
            }
        }
    }

    /// <summary>
    /// Breaks a <see cref="IEnumerable{T}"/> to batches.
    /// </summary>
    /// <typeparam name="T">Type of the enumerator.</typeparam>
    /// <param name="source"><see cref="IEnumerable{T}"/> https://learn.microsoft.com/en-us/dotnet/api/system.collections.generic.ienumerable-1.</param>
    /// <param name="batchMaxSize">Number of items in one batch.</param>
    /// <returns>Batches from the << <paramref name="source"/>.</returns>
    /// <exception cref="ArgumentNullException">If <paramref name="source"/> is null.</exception>
    public static IEnumerable<IEnumerable<T>> Break<T>(this IEnumerable<T> source, int batchMaxSize)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source), "Argument 'source' must not be null.");
        }

        // Disposed only when enumeration of the batches ends or is stopped.
        using IEnumerator<T> sourceEnum = source.GetEnumerator();
        
        while (true)
        {
            T[] batch = sourceEnum.TakeNext(batchMaxSize).ToArray();
            // An empty batch marks the end of source. A batchMaxSize of zero or less therefore
            // yields no batches at all.
            if (batch.Length == 0)
            {
                break;
            }

            yield return batch;
        }
    }

    /// <summary>
    /// Executes action for each item and its index in the <paramref name="source"/>.
    /// </summary>
    /// <typeparam name="T">Type of the enumerator.</typeparam>
    /// <param name="source"><see cref="IEnumerable{T}"/> https://learn.microsoft.com/en-us/dotnet/api/system.collections.generic.ienumerable-1.</param>
    /// <param name="action">Action to execute to every item of the <paramref name="source"/>.</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="source"/> or <paramref name="action"/> is null.</exception> 
    public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source), "Argument 'source' must not be null.");
        }
        if (action == null)
        {
            throw new ArgumentNullException(nameof(action), "Argument 'action' must not be null.");
        }

        int index = 0;
        foreach (T item in source)
        {
            action(item, index++);
        }
    }

    /// <summary>
    /// Executes action for every item in the <paramref name="source"/>.
    /// </summary>
    /// <typeparam name="TSource">Type of the enumerator.</typeparam>
    /// <param name="source"><see cref="IEnumerable{T}"/> https://learn.microsoft.com/en-us/dotnet/api/system.collections.generic.ienumerable-1.</param>
    /// <param name="action">Action to execute to every item of the <paramref name="source"/>.</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="source"/> or <paramref name="action"/> is null.</exception> 
    public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source), "Argument 'source' must not be null.");
        }
        if (action == null)
        {
            throw new ArgumentNullException(nameof(action), "Argument 'action' must not be null.");
        }

        foreach (TSource item in source)
        {
            action(item);
        }
    }

    /// <summary>
    /// <para>
    /// Executes action for every item in the <paramref name="source"/>.
    /// The source queue does not wait for the action to finish, each action is executed 
    /// immedietly, because action is taken from the queue and dispatched with help of <see cref="ThreadPool"/>.
    /// This methods returns immedietly after all action are dispatched.
    /// </para>
    /// </summary>
    /// <typeparam name="TSource">Type of the enumerator.</typeparam>
    /// <param name="source"><see cref="IEnumerable{T}"/> https://learn.microsoft.com/en-us/dotnet/api/system.collections.generic.ienumerable-1.</param>
    /// <param name="action">Action to execute to every item of the <paramref name="source"/>.</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="source"/> or <paramref name="action"/> is null.</exception> 
    public static void ForEachDispatch<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source), "Argument 'source' must not be null.");
        }
        if (action == null)
        {
            throw new ArgumentNullException(nameof(action), "Argument 'action' must not be null.");
        }

        // Each item gets its own work item, so actions run in parallel in no fixed order.
        // Exceptions thrown by the action are not returned to this caller.
        source.ForEach(item => ThreadPool.QueueUserWorkItem(obj => action(item)));
    }
}
