/*
 * Edits a watcher list that is stored as one string. ShortGuidHashSetValueConverter turns the
 * string into a Guid set, the set is changed, and it is turned back into a string. Each method
 * parses afresh and returns a new string, so callers must store the result. Because a set is used,
 * adding a Guid already present or removing one that is absent leaves the contents unchanged.
 */
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.NotificationManagement.Watchers;

internal static class WatchersHelper
{
    internal static string AddWatcher(string watcherRecipients, Guid watcherGuid)
    {
        var watchers = ShortGuidHashSetValueConverter.ConvertStringToHashSet(watcherRecipients);
        watchers.Add(watcherGuid);
        return ShortGuidHashSetValueConverter.ConvertHashSetToString(watchers);
    }

    internal static string AddWatchers(string watcherRecipients, IEnumerable<Guid> watcherGuids)
    {
        var watchers = ShortGuidHashSetValueConverter.ConvertStringToHashSet(watcherRecipients);
        // A null sequence adds nothing, yet the value is still round-tripped and returned.
        if (watcherGuids != null)
        {
            watchers.AddRange(watcherGuids);
        }
        return ShortGuidHashSetValueConverter.ConvertHashSetToString(watchers);
    }

    /// <summary>
    /// Changes made to the returned set do not reach the stored string until it is converted back.
    /// </summary>
    internal static HashSet<Guid> GetWatchers(string watcherRecipients)
    {
        return ShortGuidHashSetValueConverter.ConvertStringToHashSet(watcherRecipients);
    }

    internal static string RemoveWatcher(string watcherRecipients, Guid watcherGuid)
    {
        var watchers = ShortGuidHashSetValueConverter.ConvertStringToHashSet(watcherRecipients);
        watchers.Remove(watcherGuid);
        return ShortGuidHashSetValueConverter.ConvertHashSetToString(watchers);
    }

    internal static string RemoveWatchers(string watcherRecipients, IEnumerable<Guid> watcherGuids)
    {
        var watchers = ShortGuidHashSetValueConverter.ConvertStringToHashSet(watcherRecipients);
        // A null sequence removes nothing; the value still passes through the round trip.
        if (watcherGuids != null)
        {
            foreach (var watcherGuid in watcherGuids)
            {
                watchers.Remove(watcherGuid);
            }
        }
        return ShortGuidHashSetValueConverter.ConvertHashSetToString(watchers);
    }
}
