/*
 * Manages the watchers of an object, which are held as one string in WatcherRecipients. Each
 * method passes that string to WatchersHelper, either to parse it or to build a changed copy, and
 * writes the result back to the property.
 */
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.NotificationManagement.Watchers;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise
{
    public static class WatchersSupportedExtension
    {
        public static void ClearWatchers(this IWatchersSupported obj)
        {
            // Clearing writes an empty string, not null.
            obj.WatcherRecipients = string.Empty;
        }

        /// <summary>
        /// Returns a set parsed from the string; editing it does not change WatcherRecipients, so
        /// use the Add and Remove methods instead.
        /// </summary>
        public static HashSet<Guid> GetWatchers(this IWatchersSupported obj)
        {
            return WatchersHelper.GetWatchers(obj.WatcherRecipients);
        }

        public static void AddWatcher(this IWatchersSupported obj, Guid watcherGuid)
        {
            obj.WatcherRecipients = WatchersHelper.AddWatcher(obj.WatcherRecipients, watcherGuid);
        }

        public static void AddWatchers(this IWatchersSupported obj, IEnumerable<Guid> watcherGuids)
        {
            obj.WatcherRecipients = WatchersHelper.AddWatchers(obj.WatcherRecipients, watcherGuids);
        }

        public static void RemoveWatcher(this IWatchersSupported obj, Guid watcherGuid)
        {
            obj.WatcherRecipients = WatchersHelper.RemoveWatcher(obj.WatcherRecipients, watcherGuid);
        }

        public static void RemoveWatchers(this IWatchersSupported obj, IEnumerable<Guid> watcherGuids)
        {
            obj.WatcherRecipients = WatchersHelper.RemoveWatchers(obj.WatcherRecipients, watcherGuids);
        }
    }
}
