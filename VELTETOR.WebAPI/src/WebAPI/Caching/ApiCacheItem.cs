/*
 * Holds a cached value with its creation time and lifetime; it counts as expired once now passes
 * Created plus Expiration, e.g. an entry created at 10:00 with 3 minutes is expired after 10:03.
 */
using System;

namespace VELTETOR.WebAPI.Caching;

public class ApiCacheItem
{
    internal DateTimeOffset Created { get; } = DateTimeOffset.Now;

    public ApiCacheItem(object value, TimeSpan expiresAfter)
    {
        this.Value = value;
        this.Expiration = expiresAfter;
    }

    internal object Value { get; }

    public TimeSpan Expiration { get; }

    public DateTimeOffset ExpiresAfter => Created.Add(Expiration);

    public bool IsExpired => DateTimeOffset.Now > ExpiresAfter;

    public object GetValue() => this.Value;

    public T GetValue<T>() => (T)GetValue();
}
