/*
 * Comparison kinds for choosing a gauge color, from equality and ranges to greater or less than.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    public enum GaugeColorFilterType
    {
        Equals,
        DoesNotEqual,
        Between,
        ValuesWithinRange,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo
    }
}
