/*
 * Looks up the storage registered for a metric id in a static dictionary, returning null when none
 * is found.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage
{
    public static class MetricStorageRepository
    {
        public static MetricStorage? GetStorage(IElrivioSession session, int metricId)
        {
            _storages.TryGetValue(metricId, out var storage);
            return storage;
        }

        private static Dictionary<int, MetricStorage> _storages = new Dictionary<int, MetricStorage>(100);
    }
}
