namespace VELTETOR.Utils;

/// <summary>
/// Process-wide random numbers, safe to use from several threads.
/// </summary>
public static class RandomProvider
{
    private static readonly Random _random = new();
    private static readonly object _lock = new();

    /// <summary>
    /// A random number from <paramref name="minValue"/> (inclusive) to <paramref name="maxValue"/> (exclusive).
    /// </summary>
    public static int Next(int minValue, int maxValue)
    {
        lock (_lock)
        {
            return _random.Next(minValue, maxValue);
        }
    }
}
