/*
 * Buffers metric values for saving as a FIFO queue of fixed-size StorageBatch objects. Add fills
 * the newest batch and starts another when it refuses a value. It returns the completion source of
 * the batch holding the last value. GetBatchToSave hands out the oldest batch. The total number of
 * counted values is capped at queueBatchCapacity × batchCapacity.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage
{
    public class StorageQueue
    {
        private readonly Queue<StorageBatch> _queue;
        private StorageBatch? _lastBatch = null;
        private readonly int _batchCapacity;
        private readonly int _maxCapacity;

        /// <summary>
        /// With the defaults the cap is 100 × 5000 = 500000 values.
        /// </summary>
        public StorageQueue(int queueBatchCapacity = 100, int batchCapacity = 5000)
        {
            _batchCapacity = batchCapacity;
            _queue = new Queue<StorageBatch>(queueBatchCapacity);
            _maxCapacity = queueBatchCapacity * batchCapacity;
        }

        private void CreateNewBatch()
        {
            _lastBatch = new StorageBatch(_batchCapacity);
            _queue.Enqueue(_lastBatch);
        }

        private void ThrowExceptionIfNotEnoughSpace(SortedList<DateTime, ISignalValue> list)
        {
            // Counts full batches at their capacity plus the current batch's count. With 3 batches
            // of capacity 5000 and 1200 in the last one, this gives 2 × 5000 + 1200 = 11200.
            var oldCapacity = (_queue.Count == 0) ? 0 : (_queue.Count - 1) * _lastBatch.Capacity;
            if (_lastBatch != null)
                oldCapacity += _lastBatch.Count;

            // The check covers the whole list at once, so a list is either accepted in full or
            // rejected before any value is added.
            if (_maxCapacity < oldCapacity + list.Count)
            {
                throw new BomesManagedException(
                    message: $"Queue for saving metric values has reached its maximum capacity. " +
                             $"Current capacity limit is {_maxCapacity}. " +
                             $"Unable to add more metric values. "
                );
            }
        }

        internal TaskCompletionSource Add(SortedList<DateTime, ISignalValue> list, int metricId, DateTime dateRecorded)
        {
            ThrowExceptionIfNotEnoughSpace(list);

            if (_lastBatch == null)
            {
                CreateNewBatch();
            }

            foreach (var signal in list.Values)
            {
                // A full batch refuses new values, and the value then goes into a fresh batch.
                if (!_lastBatch.TryAdd(signal, metricId, dateRecorded))
                {
                    CreateNewBatch();
                    _lastBatch.TryAdd(signal, metricId, dateRecorded);
                }
            }

            // If the values span several batches, the caller receives the completion source of the
            // last one, which holds the final value.
            return _lastBatch.TaskCompletionSource;
        }

        public StorageBatch? GetBatchToSave()
        {
            if (_queue.Count > 0)
            {
                var batch = _queue.Dequeue();
                // Clearing the last batch when it is handed out makes the next Add start a new
                // batch rather than write into one being saved.
                if (batch == _lastBatch)
                {
                    _lastBatch = null;
                }

                return batch;
            }
            else
            {
                return null;
            }
        }
    }
}
