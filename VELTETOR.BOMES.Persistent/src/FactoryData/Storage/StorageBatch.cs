using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage
{
    /// <summary>
    /// A bounded group of values keyed by metric id. Count tracks only values that were newly
    /// added, and the completion source lets callers await the save of this batch.
    /// </summary>
    public class StorageBatch
    {
        private readonly int _capacity;
        private readonly Dictionary<int, MetricBatch> _metrics;
        private MetricBatch? _lastMetricBatch;
        private int _count;

        public int Count => _count;

        public int Capacity => _capacity;

        internal TaskCompletionSource TaskCompletionSource { get; }

        public StorageBatch(int capacity)
        {
            _capacity = capacity;
            _metrics = new Dictionary<int, MetricBatch>(50);
            TaskCompletionSource = new TaskCompletionSource();
        }

        public bool TryAdd(ISignalValue signalValue, int metricId, DateTime dateRecorded)
        {
            if (_count < _capacity)
            {
                // Consecutive values usually belong to the same metric, so the last batch used is
                // checked before the dictionary lookup.
                if (_lastMetricBatch?.MetricId == metricId)
                {
                    // Add may return false, for example for a value replacing an existing one. In
                    // that case the value is still accepted but Count is not raised.
                    if (_lastMetricBatch.Add(ToBatchValue(signalValue, dateRecorded)))
                        _count++;
                    return true;
                }

#if NETFRAMEWORK
                if (!_metrics.TryGetValue(metricId, out MetricBatch? lastBatch))
                    _metrics[metricId] = lastBatch = new MetricBatch(metricId);
#else
                ref MetricBatch? lastBatch = ref CollectionsMarshal.GetValueRefOrAddDefault(_metrics, metricId, out var exists);
                if (!exists)
                    lastBatch = new MetricBatch(metricId);
#endif

                if (lastBatch!.Add(ToBatchValue(signalValue, dateRecorded)))
                    _count++;

                _lastMetricBatch = lastBatch;

                return true;
            }
            else
            {
                // Once the batch is full it only accepts updates to values it already holds. A
                // false result tells the queue to start a new batch.
                if (_lastMetricBatch?.MetricId == metricId)
                {
                    return _lastMetricBatch.TryUpdate(ToBatchValue(signalValue, dateRecorded));
                }

#if NETFRAMEWORK
                if (_metrics.TryGetValue(metricId, out var lastBatch) && lastBatch.TryUpdate(ToBatchValue(signalValue, dateRecorded)))
#else
                ref var lastBatch = ref CollectionsMarshal.GetValueRefOrNullRef(_metrics, metricId);
                if (!Unsafe.IsNullRef(ref lastBatch) && lastBatch.TryUpdate(ToBatchValue(signalValue, dateRecorded)))
#endif
                {
                    _lastMetricBatch = lastBatch;
                    return true;
                }

                return false;
            }
        }

        private BatchValue ToBatchValue(ISignalValue signal, DateTime dateRecorded)
        {
            return new BatchValue(signal.Timestamp, dateRecorded, signal.Value);
        }

        public IEnumerable<MetricBatch> GetMetricBatches()
        {
            return _metrics.Values;
        }
    }
}
