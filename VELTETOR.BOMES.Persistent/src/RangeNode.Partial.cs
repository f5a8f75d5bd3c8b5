using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using VELTETOR.BOMES.Persistent.FactoryData.Range;
using VELTETOR.Enterprise.BusinessModelling.Attributes;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Represents a data processing node that performs range-based filtering on numeric input values.
/// This is a partial class file for IDE uses.
/// </summary>
/// <remarks>The RangeNode is a processing component within a data pipeline that filters input values based on
/// configurable range criteria. This can be used for tasks such as validation, quality control, or data segregation
/// where only values within a specified range (or outside it) are relevant. The node supports a variety of filter
/// types, including simple comparison filters (such as equals, greater than, less than, between), as well as custom
/// filters that allow for more complex logical operations between two comparison values.</remarks>
public sealed partial class RangeNode
{
    /// <summary>
    /// ImmediatePostData makes the view send edits at once, so appearance rules that depend on this
    /// flag update without a save.
    /// </summary>
    [ImmediatePostData]
    public bool AllowMultipleValues
    {
        get => allowMultipleValues;
        set => SetPropertyValue(AllowMultipleValuesPropertyName, ref allowMultipleValues, value);
    }

    [ImmediatePostData]
    public RangeCustomFilterType CustomFirstFilter
    {
        get => customFirstFilter;
        set => SetPropertyValue(CustomFirstFilterPropertyName, ref customFirstFilter, value);
    }

    /// <summary>
    /// The display format matches the preview format, so the editor and the title show the same
    /// rounding. An empty edit mask leaves input unmasked.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double CustomFirstValue
    {
        get => customFirstValue;
        set => SetPropertyValue(CustomFirstValuePropertyName, ref customFirstValue, value);
    }

    [ImmediatePostData]
    public RangeCustomOperator CustomOperator
    {
        get => customOperator;
        set => SetPropertyValue(CustomOperatorPropertyName, ref customOperator, value);
    }

    [ImmediatePostData]
    public RangeCustomFilterType CustomSecondFilter
    {
        get => customSecondFilter;
        set => SetPropertyValue(CustomSecondFilterPropertyName, ref customSecondFilter, value);
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double CustomSecondValue
    {
        get => customSecondValue;
        set => SetPropertyValue(CustomSecondValuePropertyName, ref customSecondValue, value);
    }

    [ImmediatePostData]
    public RangeForwardMode ForwardMode
    {
        get => forwardMode;
        set => SetPropertyValue(ForwardModePropertyName, ref forwardMode, value);
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double From
    {
        get => from;
        set => SetPropertyValue(FromPropertyName, ref from, value);
    }

    /// <summary>
    /// Changing the filter immediately switches which of Value, From/To or the custom fields the
    /// appearance rules show.
    /// </summary>
    [ImmediatePostData]
    public RangeFilterType RangeFilter
    {
        get => rangeFilter;
        set => SetPropertyValue(RangeFilterPropertyName, ref rangeFilter, value);
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double To
    {
        get => to;
        set => SetPropertyValue(ToPropertyName, ref to, value);
    }

    [ImmediatePostData]
    public RangeTransformation Transformation
    {
        get => transformation;
        set => SetPropertyValue(TransformationPropertyName, ref transformation, value);
    }

    /// <summary>
    /// The field is named _value because the setter's implicit "value" parameter would otherwise
    /// collide with it.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double Value
    {
        get => _value;
        set => SetPropertyValue(ValuePropertyName, ref _value, value);
    }
}
