/*
 * Range node settings: filter type, From, To and a single value, two custom filters joined by an
 * operator, plus forward mode and transformation.
 */
using VELTETOR.BOMES.Persistent;

namespace VELTETOR.BOMES.Persistent.FactoryData.Range;

public interface IRangeNode
{
    /// <summary>
    /// These three are read-only, unlike the filter settings below, which are settable.
    /// </summary>
    bool AllowMultipleValues { get; }
    RangeForwardMode ForwardMode { get; }
    RangeTransformation Transformation { get; }
    double CustomFirstValue { get; set; }
    double CustomSecondValue { get; set; }
    double From { get; set; }
    double To { get; set; }
    double Value { get; set; }
    RangeFilterType RangeFilter { get; set; }
    RangeCustomOperator CustomOperator { get; set; }
    RangeCustomFilterType CustomFirstFilter { get; set; }
    RangeCustomFilterType CustomSecondFilter { get; set; }
}
