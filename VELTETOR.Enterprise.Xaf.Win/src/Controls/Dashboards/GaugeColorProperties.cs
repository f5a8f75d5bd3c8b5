/*
 * Defines colouring rules for a gauge. GaugeColor holds one rule: an enabled flag, a filter type,
 * and either a single Value or a From/To pair. IsInRange tests one reading against the rule.
 * GetRange turns the rule into a ColorRange bounded by the scale limits, for painting a band.
 * ColorRange is an immutable from/to/colour triple.
 */
using System.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    internal sealed class ColorRange
    {
        public Color Color { get; }
        public float From { get; }
        public float To { get; }

        /// <summary>
        /// A single point, where From equals To.
        /// </summary>
        public ColorRange(float value, Color color) : this(value, value, color)
        {
        }

        public ColorRange(float from, float to, Color color)
        {
            Color = color;
            From = from;
            To = to;
        }
    }

    public class GaugeColor
    {
        /// <summary>
        /// Only stored here; this class does not compare priorities.
        /// </summary>
        public int Priority { get; set; }
        public bool IsEnabled { get; set; }
        public Color Color { get; set; }
        public float Value { get; set; } = 0;
        public GaugeColorFilterType Filter { get; set; } = GaugeColorFilterType.ValuesWithinRange;
        public float From { get; set; } = 0;
        public float To { get; set; } = 0;

        public GaugeColor()
        {
        }

        public GaugeColor(int priority)
        {
            Priority = priority;
        }

        /// <summary>
        /// A disabled rule never matches. Between excludes its bounds and ValuesWithinRange
        /// includes them: with From 10 and To 20, a value of 10 fails Between but passes
        /// ValuesWithinRange.
        /// </summary>
        public bool IsInRange(float value)
        {
            if (!IsEnabled)
            {
                return false;
            }
            switch (Filter)
            {
                case GaugeColorFilterType.Equals:
                    return value == Value;
                case GaugeColorFilterType.DoesNotEqual:
                    return value != Value;
                case GaugeColorFilterType.Between:
                    return value > From && value < To;
                case GaugeColorFilterType.ValuesWithinRange:
                    return value >= From && value <= To;
                case GaugeColorFilterType.GreaterThan:
                    return value > Value;
                case GaugeColorFilterType.GreaterThanOrEqualTo:
                    return value >= Value;
                case GaugeColorFilterType.LessThan:
                    return value < Value;
                case GaugeColorFilterType.LessThanOrEqualTo:
                    return value <= Value;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null when the rule is disabled, for DoesNotEqual since that is not one band, and
        /// when a threshold lies past the scale end it extends toward. Strict comparisons are drawn
        /// by moving the bound by 0.0001.
        /// </summary>
        internal ColorRange GetRange(float scaleMinValue, float scaleMaxValue)
        {
            if (!IsEnabled)
            {
                return null;
            }
            switch (Filter)
            {
                case GaugeColorFilterType.Equals:
                    return new ColorRange(Value, Color);
                case GaugeColorFilterType.DoesNotEqual:
                    return null;
                case GaugeColorFilterType.Between:
                    // With From 10 and To 20, this gives the band 10.0001 to 19.9999.
                    return new ColorRange(From + 0.0001F, To - 0.0001F, Color);
                case GaugeColorFilterType.ValuesWithinRange:
                    return new ColorRange(From, To, Color);
                case GaugeColorFilterType.GreaterThan:
                    // GreaterThan 50 on a 0–100 scale gives 50.0001 to 100; a Value of 120 gives
                    // no band.
                    if (Value > scaleMaxValue)
                    {
                        return null;
                    }
                    return new ColorRange(Value + 0.0001F, scaleMaxValue, Color);
                case GaugeColorFilterType.GreaterThanOrEqualTo:
                    if (Value > scaleMaxValue)
                    {
                        return null;
                    }
                    return new ColorRange(Value, scaleMaxValue, Color);
                case GaugeColorFilterType.LessThan:
                    if (Value < scaleMinValue)
                    {
                        return null;
                    }
                    // LessThan 30 on a 0–100 scale gives 0 to 29.9999.
                    return new ColorRange(scaleMinValue, Value - 0.0001F, Color);
                case GaugeColorFilterType.LessThanOrEqualTo:
                    if (Value < scaleMinValue)
                    {
                        return null;
                    }
                    return new ColorRange(scaleMinValue, Value, Color);
                default:
                    return null;
            }
        }
    }
}
