/*
 * Saves a metric's values through a storage, then forwards them to outputs. Every overload ends in
 * the sorted-list PushAsync, which stamps all values with one UTC recording time. It saves them
 * through MetricStorage.Instance, or through the storage passed to the second constructor. It then
 * times the save for diagnostics and pushes the values to the given output.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData.Diagnostics;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage
{
    public class SignalStorageExecutor
    {
        private readonly int _metricId;
        /// <summary>
        /// When set, this storage is used instead of the shared MetricStorage.Instance.
        /// </summary>
        private MetricStorage? _customMetricStorage;

        public int MetricId => _metricId;

        public SignalStorageExecutor(int metricId)
        {
            _metricId = metricId;
        }


        /* Metrics storage has been decomposed from BOMESi to OutControllers and we use mocking in the unit tests *
         * Unit tests use this constructor                                                                        */
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SignalStorageExecutor(int metricId, MetricStorage customStorage)
        {
            _metricId = metricId;
            _customMetricStorage = customStorage;
        }


        /// <summary>
        /// Wraps a single value in a one-item list keyed by its timestamp.
        /// </summary>
        public Task PushAsync(DateTime timestamp, double value, IBoardDiagnostics? diagnostics = null, IOutputPusher? output = null,
            CancellationToken cancellationToken = default)
        {
            SortedList<DateTime, ISignalValue> list =
                new SortedList<DateTime, ISignalValue>() { { timestamp, new SignalValue(timestamp, value) }, };

            // A dummy diagnostics object stands in for null, so the later code needs no null
            // checks.
            diagnostics ??= new BoardDiagnosticsDummy();

            return PushAsync(list, diagnostics, output, cancellationToken);
        }


        public Task PushAsync(PushContext context, IOutputPusher? output, CancellationToken cancellationToken = default)
        {
            return PushAsync(context.Values, context.Diagnostics, output, cancellationToken);
        }


        public async Task PushAsync(SortedList<DateTime, ISignalValue> values, IBoardDiagnostics? diagnostics = null,
            IOutputPusher? output = null, CancellationToken cancellationToken = default)
        {
            // An empty list returns at once: nothing is saved, logged or pushed to outputs.
            if (values.Count == 0)
            {
                return;
            }

            diagnostics ??= new BoardDiagnosticsDummy();

            DateTime? saveStart = default, saveEnd = default;
            // All values in this call share this one UTC recording time.
            DateTime dateRecordedTimeZone = DateTimeProvider.UtcNow;

            if (diagnostics.IsDiagnosticEnabled)
            {
                // The start time is taken only when diagnostics are on, so saveStart and saveEnd
                // are read only under the same check.
                saveStart = dateRecordedTimeZone.ToLocalTime();
            }

            if (_customMetricStorage == null)
            {
                await MetricStorage.Instance.SaveAsync(values, _metricId, dateRecordedTimeZone, cancellationToken)
                    .ConfigureAwait(false);
            }
            else
            {
                await _customMetricStorage.SaveAsync(values, _metricId, dateRecordedTimeZone, cancellationToken)
                    .ConfigureAwait(false);
            }

            if (diagnostics.IsDiagnosticEnabled)
            {
                saveEnd = DateTimeProvider.Now;
            }

            if (diagnostics.IsDiagnosticEnabled)
            {
                string elapsedSave = (saveEnd.Value - saveStart.Value).ToTimeSpanExpression();
                diagnostics.WriteInfo($"OK ({elapsedSave})", true);
            }

            // Outputs receive the values only after the save has finished; if the save throws,
            // nothing is pushed.
            if (output != null)
            {
                await output.PushValuesToAllOutputsAsync(values, diagnostics, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
