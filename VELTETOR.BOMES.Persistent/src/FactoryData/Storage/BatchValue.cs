/*
 * Immutable carrier for one metric reading: the time it applies to, when it was recorded, and its
 * numeric value.
 */
using System;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage;

public readonly struct BatchValue
{
	public DateTime Timestamp { get; }
	public DateTime DateRecorded { get; }
	public double Value { get; }

	public BatchValue(DateTime timestamp, DateTime dateRecorded, double value)
	{
		Timestamp = timestamp;
		DateRecorded = dateRecorded;
		Value = value;
	}
}
