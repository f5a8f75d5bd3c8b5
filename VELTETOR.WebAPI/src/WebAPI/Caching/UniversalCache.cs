/*
 * Keyed cache of arbitrary values where each entry carries its own lifetime, defaulting to three
 * minutes. GetOrCreateValue returns the unexpired value for a key or, on a miss, calls the
 * supplied initializer, stores its result and reads it back. Expired entries are dropped when they
 * are looked up. GetCacheItem exposes the wrapper so callers can inspect its expiry.
 */
using System;
using System.Collections.Concurrent;

namespace VELTETOR.WebAPI.Caching;

public sealed class UniversalCache
{
    /// <summary>
    /// Fallback lifetime when a caller passes no duration.
    /// </summary>
    private static readonly TimeSpan CacheExpirationDuration = TimeSpan.FromMinutes(3);
    private static readonly object lockWriteObject = new();
    private static readonly object lockGetObject = new();
    private readonly ConcurrentDictionary<string, ApiCacheItem> _cache = new();

    private void RemoveValueInternal(string propertyName) => this._cache.Remove(propertyName, out _);

    private object? GetValueInternal(string propertyName) => this.GetCacheItemInternal(propertyName)?.Value;

    private ApiCacheItem? GetCacheItemInternal(string propertyName)
    {
        if (this._cache.TryGetValue(propertyName, out var cachedItem))
        {
            if (!cachedItem.IsExpired)
                return cachedItem;
            else
            {
                // remove
                this.RemoveValueInternal(propertyName);
                return null;
            }

        }
        else
        {
            return null;
        }
    }

    private void SetValue<TCachedType>(string key, TCachedType propertyValue, TimeSpan? cacheExpirationDuration = default)
    {
        lock (lockWriteObject)
            this._cache[key] = new ApiCacheItem(propertyValue!, cacheExpirationDuration ?? CacheExpirationDuration);
    }

    public ApiCacheItem? GetCacheItem(string key)
    {
        lock (lockGetObject)
        {
            return this.GetCacheItemInternal(key);
        }
    }

    /// <summary>
    /// A null result from the initializer is stored but reads back as null, so the initializer runs
    /// again on the next call; the final cast returns the value as TCachedType.
    /// </summary>
    public TCachedType GetOrCreateValue<TCachedType>(string key, Func<TCachedType> valueInitializer, TimeSpan? cacheExpirationDuration = default)
    {
        lock (lockGetObject)
        {
            var valueObject = this.GetValueInternal(key);
            if (valueObject == null)
            {
                this.SetValue(key, valueInitializer(), cacheExpirationDuration);
                valueObject = this.GetValueInternal(key);
            }
            return (TCachedType)valueObject!;
        }
    }

    public void Reset()
    {
        lock (lockWriteObject)
            this._cache.Clear();
    }
}
