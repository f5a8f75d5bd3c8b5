/*
 * A timestamped numeric signal reading, with booleans stored as numbers, that renders as text for
 * logs and DotLiquid templates.
 */
using System;
using DotLiquid;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public record SignalValue : ISignalValue, ILiquidizable {
	public SignalValue() { }

	public SignalValue(DateTime timestamp, double value) {
		Timestamp = timestamp;
		Value = value;
	}

	public SignalValue(DateTime timestamp, bool value) {
		Timestamp = timestamp;
		// Booleans map to 1 or 0 so they share the double Value.
		Value = value ? 1 : 0;
	}

	public DateTime Timestamp { get; init; } = DateTime.MinValue;

	public double Value { get; init; }


	public override string ToString() {
		return $"{Value} ({Timestamp:G})";
	}

	/// <summary>
	/// Templates get the ToString text, for example "1 (timestamp)" for a true reading.
	/// </summary>
	public object ToLiquid() => ToString();
}
