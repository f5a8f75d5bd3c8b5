/*
 * A processing node that forwards only those incoming signal values whose change against a
 * reference value meets configured rules. FilterType chooses between any change and a comparison
 * operator, and FilterComparisonMode chooses whether the reference follows every input or only
 * passed values. FilterDifferenceMode chooses between absolute and percentage change,
 * FilterChangeMode limits the direction, Difference is the threshold and StartValue is the
 * optional first reference. PushCoreAsync runs each value through IsChange, which keeps the
 * in-memory ReferenceValue, while HasChangedByPercentage and Compare test the change; passing
 * values go to all outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise.Xpo;

using Microsoft.Extensions.Logging;

namespace VELTETOR.BOMES.Persistent;

[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed partial class FilterNode :
	ProcessingNode,
	IProcessingNodeRuleSet
{
	/// <exclude/>
	public const string DifferencePropertyName = "Difference";

	/// <exclude/>
	public const string FilterChangeModePropertyName = "FilterChangeMode";

	/// <exclude/>
	public const string FilterComparisonModePropertyName = "FilterComparisonMode";

	/// <exclude/>
	public const string FilterDifferenceModePropertyName = "FilterDifferenceMode";

	/// <exclude/>
	public const string FilterTypePropertyName = "FilterType";

	/// <exclude/>
	public const string StartValuePropertyName = "StartValue";

	[ModelDefault("EditMask", "")]
	[ModelDefault("DisplayFormat", "#,0.##")]
	public double Difference
	{
		get => this.difference;
		set => SetPropertyValue(DifferencePropertyName, ref this.difference, value);
	}
	private double difference;

	[ImmediatePostData]
	public FilterChangeMode FilterChangeMode
	{
		get => this.filterChangeMode;
		set => SetPropertyValue<FilterChangeMode>(FilterChangeModePropertyName, ref this.filterChangeMode, value);
	}
	private FilterChangeMode filterChangeMode;

	[ImmediatePostData]
	public FilterComparisonMode FilterComparisonMode
	{
		get => this.filterComparisonMode;
		set => SetPropertyValue<FilterComparisonMode>(FilterComparisonModePropertyName, ref filterComparisonMode, value);
	}
	private FilterComparisonMode filterComparisonMode;

	[ImmediatePostData]
	public FilterDifferenceMode FilterDifferenceMode
	{
		get => filterDifferenceMode;
		set => SetPropertyValue<FilterDifferenceMode>(FilterDifferenceModePropertyName, ref filterDifferenceMode, value);
	}
	private FilterDifferenceMode filterDifferenceMode;

	[ImmediatePostData]
	public FilterType FilterType
	{
		get => this.filterType;
		set => SetPropertyValue<FilterType>(FilterTypePropertyName, ref this.filterType, value);
	}
	private FilterType filterType;

	[ModelDefault("EditMask", "")]
	[ModelDefault("DisplayFormat", "#,0.##")]
	public double? StartValue
	{
		get => this.startValue;
		set => SetPropertyValue(StartValuePropertyName, ref this.startValue, value);
	}
	private double? startValue;

	/// <summary>
	/// For example, ChangeIsGreaterThan, LastOutput, Percentage and Difference 5 give "Last Output
	/// change &gt; 5%"; any comparison mode other than LastInput is shown as Last Output.
	/// </summary>
	protected override string ComposeTitleCore()
	{
		if (this.FilterType is FilterType.Any)
		{
			return "Any Change";
		}

		var mode = this.FilterComparisonMode is FilterComparisonMode.LastInput
			? "Last Input"
			: "Last Output";
		var operatorString = GetOperatorString(this.FilterType);
		var percentSign = this.FilterDifferenceMode is FilterDifferenceMode.Percentage
			? "%"
			: "";
		return $"{mode} change {operatorString} {this.Difference}{percentSign}";
	}

	/// <summary>
	/// Any has no operator and throws here, but ComposeTitleCore returns before calling this method
	/// for Any.
	/// </summary>
	private static string GetOperatorString(FilterType filterType)
	{
		return filterType switch
		{
			FilterType.ChangeIsGreaterOrEqualTo => ">=",
			FilterType.ChangeIsGreaterThan => ">",
			FilterType.ChangeIsLowerOrEqualTo => "<=",
			FilterType.ChangeIsLowerThan => "<",
			_ => throw new ArgumentOutOfRangeException(paramName: nameof(filterType), $"Not expected direction value: {filterType}"),
		};
	}

	/// <summary>
	/// Only Difference and StartValue are added to the base object; this override does not write
	/// the four mode settings.
	/// </summary>
	public override JsonObject ToJsonObject()
	{
		var result = base.ToJsonObject();

		result[DifferencePropertyName] = this.Difference;
		result[StartValuePropertyName] = this.StartValue;

		return result;
	}

	public override void LoadFromJsonNode(JsonNode? jsonNode)
	{
		base.LoadFromJsonNode(jsonNode);

		// jsonNode must not be null; a missing Difference becomes 0 and a missing StartValue stays
		// null.
		this.Difference = jsonNode![DifferencePropertyName]?.GetValue<double>() ?? 0;
		this.StartValue = jsonNode[StartValuePropertyName]?.GetValue<double?>();
	}

	private double? LastInput { get; set; }

	private double? LastOutput { get; set; }

	/// <summary>
	/// Only IsChange sets this value, and it is neither registered in RegisterEntity nor written to
	/// JSON, so it starts as null on each instance.
	/// </summary>
	private double? ReferenceValue { get; set; }

	protected override async Task PushCoreAsync(PushContext context, CancellationToken cancellationToken = default)
	{
		// Values are keyed by timestamp so that outputs receive them in time order; two passing
		// values with equal timestamps make Add throw ArgumentException.
		var newValues = new SortedList<DateTime, ISignalValue>();
		var values = context.Request.Values;
		// An empty request pushes nothing, but a non-empty request whose values all fail still
		// pushes an empty list.
		if (values.Count == 0)
		{
			return;
		}

		foreach (var value in values)
		{
			var signalValue = value.Value;
			if (this.IsChange(signalValue.Value))
			{
				newValues.Add(signalValue.Timestamp, signalValue);
			}
		}

		await this.NodeRunner.PushValuesToAllOutputsAsync(newValues, context.Diagnostics, cancellationToken)
			.ConfigureAwait(continueOnCapturedContext: false);
	}

	/// <summary>
	/// Trace with StartValue 100, Percentage, FilterChangeMode Any, ChangeIsGreaterOrEqualTo,
	/// Difference 5 and LastOutput: 103 gives 3% and fails, so the reference stays 100; 106 gives
	/// 6% and passes, which moves the reference to 106.
	/// </summary>
	private bool IsChange(double value)
	{
		if (this.ReferenceValue is null)
		{
			if (this.StartValue is { } startValue)
			{
				this.ReferenceValue = startValue;
			}
			else
			{
				// Without a start value, the first value seeds the reference and always passes.
				this.ReferenceValue = value;
				return true;
			}
		}

		var referenceValue = this.ReferenceValue.Value;

		if (this.FilterType is FilterType.Any ||
			this.FilterComparisonMode is FilterComparisonMode.LastInput)
		{
			// The reference is updated before the test, so the next value is compared with this
			// one whether or not this one passes.
			this.ReferenceValue = value;
		}

		var changeMeetsCondition = this.HasChangedByPercentage(referenceValue, value);

		if (changeMeetsCondition && this.FilterComparisonMode is FilterComparisonMode.LastOutput)
		{
			this.ReferenceValue = value;
		}

		return changeMeetsCondition;
	}

	public bool HasChangedByPercentage(double firstValue, double secondValue)
	{
		if (this.FilterType is FilterType.Any)
		{
			return firstValue != secondValue;
		}

		// A percentage of a zero base is undefined, so only the new value's sign against
		// FilterChangeMode decides, and Difference and the operator are ignored.
		if (firstValue == 0 && this.FilterDifferenceMode is FilterDifferenceMode.Percentage)
		{
			var resultIfFirstValueIsZero = this.FilterChangeMode switch
			{
				FilterChangeMode.Any => secondValue != 0,
				FilterChangeMode.IncreaseOnly => secondValue > 0,
				FilterChangeMode.DecreaseOnly => secondValue < 0,
				_ => throw new NotSupportedException($"Item {this.FilterChangeMode} of the {FilterChangeModePropertyName} enum " +
					$"is not supported")
			};
			return resultIfFirstValueIsZero;
		}

		double percentageChanged;
		var rawDifference = secondValue - firstValue;
		if (this.FilterDifferenceMode is FilterDifferenceMode.Absolute)
		{
			percentageChanged = Math.Abs(rawDifference);
		}
		else if (this.FilterDifferenceMode is FilterDifferenceMode.Percentage)
		{
			// The result is signed and divided by the base, so a negative base flips its sign;
			// direction is therefore checked on rawDifference, and the size is taken with
			// Math.Abs.
			percentageChanged = rawDifference / firstValue * 100;
		}
		else
		{
			throw new NotSupportedException("FilterDifferenceMode=" + this.FilterDifferenceMode);
		}

		// For example, 50 to 45 in Percentage mode gives rawDifference -5 and -10%; IncreaseOnly
		// rejects it here, while DecreaseOnly with ChangeIsLowerThan and Difference 20 compares 10
		// < 20 and passes.
		if ((this.FilterChangeMode is FilterChangeMode.IncreaseOnly && rawDifference < 0) ||
			(this.FilterChangeMode is FilterChangeMode.DecreaseOnly && rawDifference > 0))
		{
			return false;
		}

		return this.Compare(Math.Abs(percentageChanged), this.Difference);
	}

	private bool Compare(double change, double difference)
	{
		// HasChangedByPercentage returns before calling Compare when FilterType is Any.
		if (this.FilterType == FilterType.Any)
		{
			throw new NotSupportedException("FilterType." + this.FilterType + " should be never used here.");
		}

		if (this.FilterType == FilterType.ChangeIsGreaterOrEqualTo)
		{
			return change >= difference;
		}

		if (this.FilterType == FilterType.ChangeIsGreaterThan)
		{
			return change > difference;
		}

		if (this.FilterType == FilterType.ChangeIsLowerOrEqualTo)
		{
			return change <= difference;
		}

		if (this.FilterType == FilterType.ChangeIsLowerThan)
		{
			return change < difference;
		}

		throw new NotSupportedException(this.FilterType.ToString());
	}

	/// <summary>
	/// A change to any of the six filter settings hands this node to
	/// TryRegisterMonitoringBoardVersioning; other property changes are ignored here.
	/// </summary>
	partial void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
	{
		if (propertyName is DifferencePropertyName
			or StartValuePropertyName
			or FilterChangeModePropertyName
			or FilterComparisonModePropertyName
			or FilterDifferenceModePropertyName
			or FilterTypePropertyName)
		{
			FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
		}
	}

	/// <summary>
	/// Push and pull permissions come from ProcessingNodeSetup.FilterNodeDetail, while the members
	/// below allow 1 to 255 inputs and outputs and require no pullable input.
	/// </summary>
	bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.FilterNodeDetail.CanPullFromSourceNode;

	bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.FilterNodeDetail.CanSourcePushToThisNode;

	bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.FilterNodeDetail.CanTargetPullFromThisNode;

	bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.FilterNodeDetail.CanPushToTargetNode;

	bool IProcessingNodeRuleSet.IsPullableInputRequired => false;

	byte IProcessingNodeRuleSet.MinInputCount => 1;

	byte IProcessingNodeRuleSet.MaxInputCount => byte.MaxValue;

	byte IProcessingNodeRuleSet.MinOutputCount => 1;

	byte IProcessingNodeRuleSet.MaxOutputCount => byte.MaxValue;
}
