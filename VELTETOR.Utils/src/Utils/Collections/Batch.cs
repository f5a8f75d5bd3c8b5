/*
 * Read-only batch of items that carries its BatchIndex, a last-batch flag, and a Count stored
 * apart from the enumerated items.
 */
namespace VELTETOR.Utils.Collections;

public class Batch<T> : IEnumerable<T>, IReadOnlyCollection<T>
{
    public int Count { get; internal set; }
    public bool IsLast { get; internal set; }
    public int BatchIndex { get; internal set; }
    internal IEnumerable<T> Enumerable { get; set; } = Array.Empty<T>();

    public IEnumerator<T> GetEnumerator() => Enumerable.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Enumerable.GetEnumerator();
}
