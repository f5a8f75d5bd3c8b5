using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace VELTETOR.WebAPI.Providers;

/// <summary>
/// Provides a singleton instance for managing API features.
/// This class is thread-safe and uses a lazy initialization pattern.
/// </summary>
public class ApiFeatures
{
    /// <summary>
    /// holds all the features in a concurrent dictionary for thread safety.
    /// </summary>
    private ConcurrentDictionary<string, bool> KeyValueDictionary = new ConcurrentDictionary<string, bool>();

    /// <summary>
    /// private constructor to prevent instantiation from outside.
    /// </summary>
    private ApiFeatures() { }

    /// <summary>
    /// singleton instance of the ApiFeatures class, initialized lazily.
    /// </summary>
    private static readonly Lazy<ApiFeatures> instance = new(() => new ApiFeatures());

    /// <summary>
    /// returns a readonly dictionary of all features.
    /// </summary>
    public static IReadOnlyDictionary<string, bool> Features => new ReadOnlyDictionary<string, bool>(instance.Value.KeyValueDictionary);

    /// <summary>
    /// determines if a feature with the given name exists.
    /// </summary>
    /// <param name="featureName">name of the feature to check.</param>
    /// <returns>true if the feature exists, otherwise false.</returns>
    public static bool HasFeature(string featureName)
    {
        // Lookups are case-sensitive under the default comparer, so "Beta" and "beta" are separate
        // features.
        return instance.Value.KeyValueDictionary.ContainsKey(featureName);
    }

    /// <summary>
    /// sets the enabled state of a feature.
    /// </summary>
    /// <param name="featureName">name of the feature to set.</param>
    /// <param name="isEnabled">state to set for the feature.</param>
    public static void SetFeature(string featureName, bool isEnabled)
    {
        // The indexer adds or overwrites, so registering a name twice keeps the last state and
        // never throws; changes are visible to later requests at once.
        instance.Value.KeyValueDictionary[featureName] = isEnabled;
    }

    /// <summary>
    /// determines if a feature is enabled.
    /// </summary>
    /// <param name="featureName">name of the feature to check.</param>
    /// <returns>true if the feature is enabled, otherwise false.</returns>
    public static bool IsFeatureEnabled(string featureName)
    {
        // Missing names are treated as disabled rather than as an error, matching HasFeature
        // returning false.
        if (instance.Value.KeyValueDictionary.TryGetValue(featureName, out bool enabledState))
        {
            return enabledState;
        }
        // Default to false if the feature is not found
        return false;
    }
}
