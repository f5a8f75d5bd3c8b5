/*
 * Collects one metric's values keyed by timestamp, so a repeated timestamp replaces the earlier
 * value, and keeps the latest-timestamped value seen.
 */
using System.Collections.Generic;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage;

public class MetricBatch
{
	public BatchValue LastValue { get; set; }

	public Dictionary<System.DateTime, BatchValue> Values { get; }

	public int MetricId { get; }

	public MetricBatch(int metricId)
	{
		Values = new Dictionary<System.DateTime, BatchValue>(40);
		MetricId = metricId;
	}

	public bool Add(BatchValue value)
	{
		var count = Values.Count;
		Values[value.Timestamp] = value;
		// A default LastValue has Timestamp DateTime.MinValue, so the first Add always sets it.
		if (LastValue.Timestamp <= value.Timestamp) {
			LastValue = value;
		}

		return Values.Count > count;
	}

	internal bool TryUpdate(BatchValue signalValue)
	{
		if (Values.ContainsKey(signalValue.Timestamp)) {
			Add(signalValue);
			return true;
		}

		return false;
	}
}
