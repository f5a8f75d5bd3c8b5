/*
 * Filters signal values against the range condition configured on an IRangeNode and pushes matches
 * to the outputs. In multiple-value mode each value is tested by IsInRange and all matches are
 * forwarded together as they are. In single-value mode exactly one value is tested, passed through
 * a Transformation that may turn it into a digital 1 or 0 or drop it, and may be suppressed when
 * the range state has not changed. LastState carries that state between calls, so results depend
 * on earlier pushes made on the same instance.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.FactoryData.Range;

public class RangeNodeExecutor : ProcessingNodeExecutor
{
	#region Properties

	public IRangeNode Node { get; }

	/// <summary>
	/// Set only in single-value mode, after every push, whether or not a value was forwarded.
	/// </summary>
	public RangeNodeState LastState { get; private set; }

	#endregion

	#region Construction

	public RangeNodeExecutor(IRangeNode node)
	{
		Node = node;
	}

	#endregion

	#region Public methods

	public Task PushAsync(PushContext context, IOutputPusher output, CancellationToken cancellationToken = default)
	{
		return PushAsync(context.Values, context.Diagnostics, output, cancellationToken);
	}
	
	/// <summary>
	/// An empty list returns at once and leaves LastState unchanged.
	/// </summary>
	public async Task PushAsync(SortedList<DateTime, ISignalValue> values, IBoardDiagnostics diagnostics,
		IOutputPusher output,
		CancellationToken cancellationToken = default)
	{
		if (values.Count > 0)
		{
			if (diagnostics.IsDiagnosticEnabled)
			{
				diagnostics.WriteInfo("Filtering ... ");
				diagnostics.WriteEmptyLine();
			}

			// This branch ignores ForwardMode and Transformation and never updates LastState.
			if (Node.AllowMultipleValues)
			{
				// filter values of the list
				var result = new SortedList<DateTime, ISignalValue>(values.Count);

				foreach (var value in values.Values)
				{
					if (IsInRange(value.Value))
					{
						// Keys come from each value's Timestamp rather than the input key;
						// SortedList.Add throws if two matching values share a timestamp.
						result.Add(value.Timestamp, value);
					}
				}

				if (result.Count == 0)
				{
					if (diagnostics.IsDiagnosticEnabled)
					{
						diagnostics.WriteInfo("No value is matching the specified range.");
					}
				}
				else
				{
					await output.PushValuesToAllOutputsAsync(result, diagnostics, cancellationToken).ConfigureAwait(false);
				}
			}
			else
			{
				// More than one value without AllowMultipleValues is an error rather than a silent
				// pick of the first.
				if (values.Count > 1)
				{
					throw new BomesManagedException(
						$"Only one input value can be filtered! To allow multiple values check the Allow Multiple Input Values property in the Range Node. Value count: {values.Count}");
				}

				var value = values.Values.First();

				ISignalValue? valueToForward = null;
				var state = IsInRange(value.Value) ? RangeNodeState.InRange : RangeNodeState.OutsideRange;

				if (Node.ForwardMode == RangeForwardMode.OnRangeChange)
				{
					// Forwarding happens only when the state differs from the previous push. For
					// example, after a push that left InRange, a further in-range value is
					// suppressed while an out-of-range one is forwarded.
					if (state != LastState)
					{
						valueToForward = Transform(value, Node.Transformation, state);
					}
					else
					{
						if (diagnostics.IsDiagnosticEnabled)
						{
							var message = "Forward Mode is 'on range change'. Range was not changed, value will not be forwarded.";
							diagnostics.WriteInfo(message);
						}
					}
				}
				else
				{
					valueToForward = Transform(value, Node.Transformation, state);
				}

				// Recorded even when the transformation dropped the value, so a change is reported
				// only once.
				LastState = state;

				if (valueToForward != null)
				{
					// The single value is wrapped into a one-entry sorted list because outputs
					// take a SortedList.
					await output.PushValuesToAllOutputsAsync(valueToForward.ToEnumerable(false).ToSortedList(), diagnostics, cancellationToken)
						.ConfigureAwait(false);
				}
				else
				{
					if (diagnostics.IsDiagnosticEnabled)
					{
						diagnostics.WriteInfo("No value is matching the specified range.");
					}
				}
			}
		}
	}

	/// <summary>
	/// A null result means the value is dropped, and the caller then logs that nothing matched.
	/// </summary>
	private static ISignalValue? Transform(ISignalValue source, RangeTransformation trasformation, RangeNodeState state)
	{
		return trasformation switch
		{
			RangeTransformation.None => TransformToNone(source, state),
			RangeTransformation.Digital => TransformToDigital(source, state),
			RangeTransformation.DigitalInRange => TransformToDigitalInRange(source, state),
			RangeTransformation.DigitalOutsideRange => TransformToDigitalOutsideRange(source, state),
			_ => throw ElrivioNotSupportedException.Create(trasformation)
		};
	}

	/// <summary>
	/// The value is passed through unchanged only when it is in range.
	/// </summary>
	private static ISignalValue? TransformToNone(ISignalValue source, RangeNodeState state)
	{
		if (state == RangeNodeState.InRange)
		{
			return source;
		}
        
		return null;
	}

	/// <summary>
	/// The source timestamp is kept and the value becomes 1 in range or 0 outside, e.g. 42 in range
	/// gives 1.
	/// </summary>
	private static SignalValue? TransformToDigital(ISignalValue source, RangeNodeState state)
	{
		if (state == RangeNodeState.InRange)
		{
			return new SignalValue(source.Timestamp, 1);
		}
		else if (state == RangeNodeState.OutsideRange)
		{
			return new SignalValue(source.Timestamp, 0);
		}
		else
		{
			throw ElrivioNotSupportedException.Create(state);
		}
	}

	/// <summary>
	/// Only in-range values produce output, always as 1; out-of-range values are dropped.
	/// </summary>
	private static SignalValue? TransformToDigitalInRange(ISignalValue source, RangeNodeState state)
	{
		if (state == RangeNodeState.InRange)
		{
			return new SignalValue(source.Timestamp, 1);
		}
		
		return null;
	}

	/// <summary>
	/// Only out-of-range values produce output, always as 0; in-range values are dropped.
	/// </summary>
	private static SignalValue? TransformToDigitalOutsideRange(ISignalValue source, RangeNodeState state)
	{
		if (state == RangeNodeState.OutsideRange)
		{
			return new SignalValue(source.Timestamp, 0);
		}
		
		return null;
	}

	/// <summary>
	/// Between includes both ends while ValuesWithinRange excludes To. With From 0 and To 10, the
	/// value 10 passes Between but fails ValuesWithinRange. Equality uses exact double comparison.
	/// </summary>
	public bool IsInRange(double value)
	{
		return Node.RangeFilter switch
		{
			RangeFilterType.Equals => value == Node.Value,
			RangeFilterType.DoesNotEqual => !(value == Node.Value),
			RangeFilterType.Between => value >= Node.From && value <= Node.To,
			RangeFilterType.ValuesWithinRange => value >= Node.From && value < Node.To,
			RangeFilterType.GreaterThan => value > Node.Value,
			RangeFilterType.GreaterThanOrEqualTo => value >= Node.Value,
			RangeFilterType.LessThan => value < Node.Value,
			RangeFilterType.LessThanOrEqualTo => value <= Node.Value,
			RangeFilterType.Custom => IsInCustomRange(value),
			_ => throw ElrivioNotSupportedException.Create(Node.RangeFilter)
		};
	}

	/// <summary>
	/// Both comparisons are always evaluated and then combined. For example, GreaterThan 0 And
	/// LessThan 5 accepts 3 but rejects 7, while the same pair with Or accepts every value.
	/// </summary>
	private bool IsInCustomRange(double value)
	{
		var calculateCustomFirstValue = CalculateCustomInRange(value, Node.CustomFirstValue, Node.CustomFirstFilter);
		var calculateCustomSecondValue = CalculateCustomInRange(value, Node.CustomSecondValue, Node.CustomSecondFilter);

		return Node.CustomOperator switch
		{
			RangeCustomOperator.And => calculateCustomFirstValue && calculateCustomSecondValue,
			RangeCustomOperator.Or => calculateCustomFirstValue || calculateCustomSecondValue,
			_ => throw ElrivioNotSupportedException.Create(Node.CustomOperator)
		};
	}

	/// <summary>
	/// Compares the value against one custom threshold; an unknown filter type throws.
	/// </summary>
	private bool CalculateCustomInRange(double value, double customFilterValue, RangeCustomFilterType filterType)
	{
		return filterType switch
		{
			RangeCustomFilterType.Equals => value == customFilterValue,
			RangeCustomFilterType.DoesNotEqual => value != customFilterValue,
			RangeCustomFilterType.GreaterThan => value > customFilterValue,
			RangeCustomFilterType.GreaterThanOrEqualTo => value >= customFilterValue,
			RangeCustomFilterType.LessThan => value < customFilterValue,
			RangeCustomFilterType.LessThanOrEqualTo => value <= customFilterValue,
			_ => throw ElrivioNotSupportedException.Create(filterType)
		};
	}

	#endregion
}
