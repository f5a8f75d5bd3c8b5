/*
 * Serves named values from an in-memory dictionary that a subclass fills in LoadCacheData,
 * typically through SetValue. Callers use GetValue, whose key defaults to the calling member's
 * name, so a property getter reads its own entry. A miss or an expired entry triggers Load, which
 * runs LoadCacheData, and then the lookup is retried once; if the entry is still absent the result
 * is null. Load catches any failure, logs it and records it in HasLastLoadFailed and
 * LastLoadException instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using VELTETOR.WebAPI.Abstractions;
using Microsoft.Extensions.Logging;

namespace VELTETOR.WebAPI.Caching;

public abstract class ApiCache : IApiCache
{
    /// <summary>
    /// Both locks are static, so reads and loads are serialized across every ApiCache instance, not
    /// per instance.
    /// </summary>
    private static readonly object lockGetObject = new();
    private static readonly object lockLoadObject = new();


    private readonly ConcurrentDictionary<string, ApiCacheItem> _cache = new();

    public ApiCache(ILogger? logger)
    {
        this.Logger = logger;
    }

    /// <summary>
    /// Lifetime given to each entry at the moment SetValue stores it; subclasses may override it.
    /// </summary>
    protected virtual TimeSpan CacheExpirationDuration => TimeSpan.FromMinutes(3);

    public abstract void LoadCacheData();

    public bool HasLastLoadFailed { get; private set; }

    public Exception? LastLoadException { get; private set; }

    private ILogger? Logger { get; set; }

    public bool HasCachedData(string propertyName)
    {
        // An expired entry counts as absent here but, unlike in GetValueInternal, it is not
        // removed.
        return this._cache.ContainsKey(propertyName) && !this._cache[propertyName].IsExpired;
    }

    public void SetValue(object propertyValue, [CallerMemberName] string propertyName = "")
        => this._cache[propertyName] = new ApiCacheItem(propertyValue, this.CacheExpirationDuration);

    public TPropertyType GetValue<TPropertyType>([CallerMemberName] string propertyName = "")
        => (TPropertyType)this.GetValue(propertyName);

    public object GetValue([CallerMemberName] string propertyName = "")
    {
        lock (lockGetObject)
        {
            var valueObject = this.GetValueInternal(propertyName);
            if (valueObject == null)
            {
                this.Load();
                valueObject = this.GetValueInternal(propertyName);
            }

            return valueObject;
        }
    }

    private object? GetValueInternal([CallerMemberName] string propertyName = "")
    {
        if (this._cache.TryGetValue(propertyName, out var cachedItem))
        {
            if (!cachedItem.IsExpired)
                return cachedItem.GetValue();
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

    private void RemoveValueInternal([CallerMemberName] string propertyName = "") => this._cache.Remove(propertyName, out _);

    public void Load()
    {
        lock (lockLoadObject)
        {
            try
            {
                this.LoadCacheData();
                this.HasLastLoadFailed = false;
            }
            catch (Exception exc)
            {
                this.Logger?.LogError(exc, $"{"Loading data into"} {nameof(ApiCache)} {"failed"}.");
                this.HasLastLoadFailed = true;
                this.LastLoadException = exc;
            }
        }
    }

    public void ResetCache() => this._cache.Clear();
}
