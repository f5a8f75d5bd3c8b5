/*
 * Holds a numeric value with a timestamp and an optional code; double, int, float, decimal, bool
 * and long inputs are all stored as double. Every constructor funnels into Init, which records
 * whether a timestamp was given. UpdateTimestampIfNotSetByConstructor can later replace only a
 * defaulted timestamp. ToSignalValue turns the timestamp and value into a SignalValue and leaves
 * the code out.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class ScriptValue
{
	public ScriptValue(double value)
	{
		Init(value);
	}
	public ScriptValue(double value, DateTime timestamp)
	{
		Init(value, timestamp);
	}
	public ScriptValue(double value, string code)
	{
		Init(value, null, code);
	}
	public ScriptValue(double value, DateTime timestamp, string code)
	{
		Init(value, timestamp, code);
	}
	public ScriptValue(int value)
	{
		Init(value);
	}
	public ScriptValue(int value, DateTime timestamp)
	{
		Init(value, timestamp);
	}
	public ScriptValue(int value, string code)
	{
		Init(value, null, code);
	}
	public ScriptValue(int value, DateTime timestamp, string code)
	{
		Init(value, timestamp, code);
	}
	/// <summary>
	/// Floats go through GetDoubleFromFloat instead of a cast, so the stored double follows the
	/// float's printed digits.
	/// </summary>
	public ScriptValue(float value)
	{
		Init(GetDoubleFromFloat(value));
	}
	public ScriptValue(float value, DateTime timestamp)
	{
		Init(GetDoubleFromFloat(value), timestamp);
	}
	public ScriptValue(float value, string code)
	{
		Init(GetDoubleFromFloat(value), null, code);
	}
	public ScriptValue(float value, DateTime timestamp, string code)
	{
		Init(GetDoubleFromFloat(value), timestamp, code);
	}
	public ScriptValue(decimal value)
	{
		Init(Convert.ToDouble(value));
	}
	public ScriptValue(decimal value, DateTime timestamp)
	{
		Init(Convert.ToDouble(value), timestamp);
	}
	public ScriptValue(decimal value, string code)
	{
		Init(Convert.ToDouble(value), null, code);
	}
	public ScriptValue(decimal value, DateTime timestamp, string code)
	{
		Init(Convert.ToDouble(value), timestamp, code);
	}
	public ScriptValue(bool value)
	{
		Init(Convert.ToDouble(value));
	}
	public ScriptValue(bool value, DateTime timestamp)
	{
		Init(Convert.ToDouble(value), timestamp);
	}
	public ScriptValue(bool value, string code)
	{
		Init(Convert.ToDouble(value), null, code);
	}
	public ScriptValue(bool value, DateTime timestamp, string code)
	{
		Init(Convert.ToDouble(value), timestamp, code);
	}
	public ScriptValue(long value)
	{
		Init(Convert.ToDouble(value));
	}
	public ScriptValue(long value, DateTime timestamp)
	{
		Init(Convert.ToDouble(value), timestamp);
	}
	public ScriptValue(long value, string code)
	{
		Init(Convert.ToDouble(value), null, code);
	}
	public ScriptValue(long value, DateTime timestamp, string code)
	{
		Init(Convert.ToDouble(value), timestamp, code);
	}

	public double Value { get; set; }
	public DateTime Timestamp { get; set; }
	public string? Code { get; set; }

	/// <summary>
	/// True only when a constructor received an explicit timestamp; it guards
	/// UpdateTimestampIfNotSetByConstructor.
	/// </summary>
	private bool TimestampWasSetByConstructor { get; set; }

	private void Init(double value, DateTime? timestamp = null, string? code = null)
	{
		this.Code = code;
		this.Value = value;
		if(timestamp.HasValue)
		{
			TimestampWasSetByConstructor = true;
			this.Timestamp = timestamp.Value;
		}
		else
		{
			// Without an explicit timestamp the current DateTimeProvider time is used.
			this.Timestamp = DateTimeProvider.Now;
		}
	}

	/// <summary>
	/// Parses the float's text form, after StringUtils.CorrectNumberDecimalSeparator, as a double.
	/// Example: a direct cast of 0.1f gives about 0.10000000149, while this path gives 0.1.
	/// </summary>
	public static double GetDoubleFromFloat(float value)
	{
		return double.Parse(StringUtils.CorrectNumberDecimalSeparator(value.ToString()));
	}

	public void UpdateTimestampIfNotSetByConstructor(DateTime newTimestamp)
	{
		if(!TimestampWasSetByConstructor)
		{
			this.Timestamp = newTimestamp;
		}
	}

	public ISignalValue ToSignalValue()
	{
		return new SignalValue(this.Timestamp, this.Value);
	}

	public override string ToString()
	{
		// Timestamp uses the general date/time format, and a missing code prints as "null".
		return $"{this.Value} ({this.Timestamp:G}, Code: {this.Code ?? "null"})";
	}
}
