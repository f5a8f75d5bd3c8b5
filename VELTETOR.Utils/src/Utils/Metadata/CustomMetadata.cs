/*
 * Stores typed values under string keys in a dictionary created on first write, so an instance
 * that was never written holds no dictionary and reports Count 0. Reads are strict about type: a
 * stored value of another type throws rather than being treated as absent.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.Utils.Metadata
{
    public class CustomMetadata
    {
        private Dictionary<string, object> _data;

        public int Count => _data?.Count ?? 0;

        internal void SetValue(string key, object value)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(key, "key");
            if (_data == null)
            {
                _data = new Dictionary<string, object>(5);
            }
            _data[key] = value;
        }

        internal T GetValue<T>(string key, T defaultValue = default, bool addDefaultValueIfNotFound = false)
        {
            T value;
            if (_data != null && _data.TryGetValue(key, out var valueHolder))
            {
                // The is-check fails both for a stored null and for a different type, such as a
                // boxed int 5 read as long, and both throw even though the key exists.
                if (valueHolder is T resultValue)
                {
                    value = resultValue;
                    return value;
                }
                throw new InvalidOperationException($"Unable to execute {nameof(GetValue)}. " +
                    $"Provided key ({key}) does not contain value of {typeof(T).FullName} type. Found object " +
                    $"type: {valueHolder?.GetType().FullName}. Found object: {valueHolder}.");
            }
            // Stores the default through SetValue, so a blank key throws here.
            if (addDefaultValueIfNotFound)
            {
                SetValue(key, defaultValue);
            }
            return defaultValue;
        }

        internal bool HasValue(string key)
        {
            if (_data == null || string.IsNullOrWhiteSpace(key))
            {
                return false;
            }
            return _data.ContainsKey(key);
        }

        internal bool TryGetValue<T>(string key, out T value)
        {
            // Returns false only when the key is blank or absent; a present value of the wrong
            // type still throws.
            if (_data != null && !string.IsNullOrWhiteSpace(key) && _data.TryGetValue(key, out var valueHolder))
            {
                if (valueHolder is T resultValue)
                {
                    value = resultValue;
                    return true;
                }
                throw new InvalidOperationException($"Unable to execute {nameof(TryGetValue)}. " +
                    $"Provided key ({key}) does not contain value of {typeof(T).FullName} type. Found object " +
                    $"type: {valueHolder?.GetType().FullName}. Found object: {valueHolder}.");
            }
            value = default;
            return false;
        }

        internal bool RemoveValue(string key)
        {
            // A null key returns false without reaching Remove.
            return _data != null && key != null && _data.Remove(key);
        }
    }
}
