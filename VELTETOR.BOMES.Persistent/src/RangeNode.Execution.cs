/*
 * Adds the execution, preview, JSON and connection-rule parts of RangeNode. Pushes go to a
 * RangeNodeExecutor that is created on first use and kept for the node's lifetime.
 * RecalculatePreview builds a readable filter expression from the settings, stores it in a private
 * field, exposes it through Preview and uses it as the node's title. Construction, loading and
 * changes to the members in VersionChangingMembers trigger it. JSON export and import add the nine
 * filter settings under their property-name keys on top of the base data.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Range;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using System.Text.Json.Nodes;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Represents a data processing node that performs range-based filtering on numeric input values.
/// </summary>
/// <remarks>The RangeNode is a processing component within a data pipeline that filters input values based on
/// configurable range criteria. This can be used for tasks such as validation, quality control, or data segregation
/// where only values within a specified range (or outside it) are relevant. The node supports a variety of filter
/// types, including simple comparison filters (such as equals, greater than, less than, between), as well as custom
/// filters that allow for more complex logical operations between two comparison values.</remarks>
public sealed partial class RangeNode
{
    /// <summary>
    /// Not persisted and hidden from the UI; it is only refreshed when RecalculatePreview runs.
    /// </summary>
    [NonPersistent]
    [Browsable(false)]
    public string Preview => preview;

    private RangeNodeExecutor? Executor { get; set; }

    /// <inheritdoc />
    protected override Task PushCoreAsync(PushContext context, CancellationToken cancellationToken = default)
    {
        // One executor is created per node instance and reused on later pushes, so any state it
        // holds carries over between them.
        Executor ??= new RangeNodeExecutor(this);

        // The cast throws InvalidCastException if NodeRunner does not implement IOutputPusher.
        return Executor.PushAsync(context, (IOutputPusher)NodeRunner, cancellationToken);
    }

    internal void RecalculatePreview()
    {
        var previewNew = CalculatePreviewCore();
        this.preview = previewNew;

        // The title comes from Preview through ComposeTitleCore, so Title is the property
        // announced as changed.
        this.RaisePropertyChangedEvent(nameof(Title));
    }

    private string CalculatePreviewCore()
    {
        // Numbers use "#,0.##", so 1234.567 shows as "1,234.57" under a culture with those
        // separators. Between includes both ends, while ValuesWithinRange excludes To. An unmapped
        // filter value throws.
        return RangeFilter switch
        {
            RangeFilterType.Equals => $"Value = {Value:#,0.##}",                            // ==
            RangeFilterType.DoesNotEqual => $"Value ≠ {Value:#,0.##}",                      // !=
            RangeFilterType.Between => $"Value ≥ {From:#,0.##} and Value ≤ {To:#,0.##}",    // >= and <=
            RangeFilterType.ValuesWithinRange => $"Value ≥ {From:#,0.##} and Value < {To:#,0.##}",  // >= and <
            RangeFilterType.GreaterThan => $"Value > {Value:#,0.##}",                       // >
            RangeFilterType.GreaterThanOrEqualTo => $"Value ≥ {Value:#,0.##}",              // >=
            RangeFilterType.LessThan => $"Value < {Value:#,0.##}",                          // <
            RangeFilterType.LessThanOrEqualTo => $"Value ≤ {Value:#,0.##}",                 // <=
            RangeFilterType.Custom => CalculateCustomPreview(),
            _ => throw ElrivioNotSupportedException.Create(RangeFilter)
        };
    }

    private string CalculateCustomPreview()
    {
        // Each half uses the same symbols as the single-value filters.
        var firstExpression = CalculateCustomPreviewCore(CustomFirstValue, CustomFirstFilter);
        var secondExpression = CalculateCustomPreviewCore(CustomSecondValue, CustomSecondFilter);

        // With GreaterThan 10 and LessThan 20, this yields "Value > 10 {op} Value < 20", where
        // {op} is the operator's enum name in lower case.
        return $"{firstExpression} {CustomOperator.ToString().ToLowerInvariant()} {secondExpression}";
    }

    private string CalculateCustomPreviewCore(double customFilterValue, RangeCustomFilterType filterType)
    {
        return filterType switch
        {
            RangeCustomFilterType.Equals => $"Value = {customFilterValue:#,0.##}",                           // ==
            RangeCustomFilterType.DoesNotEqual => $"Value ≠ {customFilterValue:#,0.##}",                     // !=
            RangeCustomFilterType.GreaterThan => $"Value > {customFilterValue:#,0.##}",                      // >
            RangeCustomFilterType.GreaterThanOrEqualTo => $"Value ≥ {customFilterValue:#,0.##}",             // >=
            RangeCustomFilterType.LessThan => $"Value < {customFilterValue:#,0.##}",                         // <
            RangeCustomFilterType.LessThanOrEqualTo => $"Value ≤ {customFilterValue:#,0.##}",                // <=
            _ => throw ElrivioNotSupportedException.Create(filterType)
        };
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        // Every key must be present: a missing key gives a null node, and GetValue on null throws.
        // Each setter raises a change, so the preview is rebuilt as the values arrive.
        // AllowMultipleValues, ForwardMode and Transformation are not read.
        CustomFirstValue = jsonNode[CustomFirstValuePropertyName].GetValue<double>();
        CustomSecondValue = jsonNode[CustomSecondValuePropertyName].GetValue<double>();
        From = jsonNode[FromPropertyName].GetValue<double>();
        To = jsonNode[ToPropertyName].GetValue<double>();
        Value = jsonNode[ValuePropertyName].GetValue<double>();
        // Enums are stored by name, matching the ToString calls in ToJsonObject.
        RangeFilter = DefaultConverter.ToEnum<RangeFilterType>(jsonNode[RangeFilterPropertyName].GetValue<string>());
        CustomOperator = DefaultConverter.ToEnum<RangeCustomOperator>(jsonNode[CustomOperatorPropertyName].GetValue<string>());
        CustomFirstFilter = DefaultConverter.ToEnum<RangeCustomFilterType>(jsonNode[CustomFirstFilterPropertyName].GetValue<string>());
        CustomSecondFilter = DefaultConverter.ToEnum<RangeCustomFilterType>(jsonNode[CustomSecondFilterPropertyName].GetValue<string>());
    }

    public override JsonObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();

        // These keys and formats must stay in step with LoadFromJsonNode.
        jsonObject[CustomFirstValuePropertyName] = CustomFirstValue;
        jsonObject[CustomSecondValuePropertyName] = CustomSecondValue;
        jsonObject[FromPropertyName] = From;
        jsonObject[ToPropertyName] = To;
        jsonObject[ValuePropertyName] = Value;
        jsonObject[RangeFilterPropertyName] = RangeFilter.ToString();
        jsonObject[CustomOperatorPropertyName] = CustomOperator.ToString();
        jsonObject[CustomFirstFilterPropertyName] = CustomFirstFilter.ToString();
        jsonObject[CustomSecondFilterPropertyName] = CustomSecondFilter.ToString();

        return jsonObject;
    }

    protected override string ComposeTitleCore()
    {
        return Preview;
    }

    #region IProcessingNodeRuleSet members

    /// <summary>
    /// The four direction flags are forwarded to RangeNodeDetail.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => RangeNodeDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => RangeNodeDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => RangeNodeDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => RangeNodeDetail.CanPushToTargetNode;

    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;

    /// <summary>
    /// At least one connection is required on each side, and the upper bound of 255 is the largest
    /// value a byte can hold.
    /// </summary>
    byte IProcessingNodeRuleSet.MinInputCount => 1;
    byte IProcessingNodeRuleSet.MaxInputCount => 255;

    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    byte IProcessingNodeRuleSet.MaxOutputCount => 255;

    #endregion
}
