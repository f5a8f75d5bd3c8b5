/*
 * Holds per-gauge colour settings: four optional colour ranges plus flags choosing which gauge
 * parts are coloured, and round-trips them through indented JSON with enums written as names.
 * Parse and ToJsonString swallow serialization errors, yielding default options or an empty
 * string. Both colour lookups start from the enabled ranges only and sort them with the same
 * comparer, in opposite directions: GetColorForValue uses the reversed order and returns the first
 * range containing the value, while the scale overload keeps the forward order and collects each
 * non-null GetRange result for the scale bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

public class GaugeColorOptions
{
    public Boolean ColorizeNeedle { get; set; } = true;
    public Boolean ColorizeText { get; set; } = true;
    public Boolean ColorizeRangeBar { get; set; } = true;
    public Boolean ColorizeTickMarks { get; set; } = false;

    public GaugeColorSchema ColorizationSchema { get; set; }
    public GaugeColorRangeBarLocation ColorizationRangeBarLocation { get; set; }

    public GaugeColor Range1 { get; set; } = new (1);
    public GaugeColor Range2 { get; set; } = new (2);
    public GaugeColor Range3 { get; set; } = new (3);
    public GaugeColor Range4 { get; set; } = new (4);

    #region Methods

    /// <summary>
    /// One shared options instance lets System.Text.Json reuse its cached type metadata across
    /// calls instead of rebuilding it each time.
    /// </summary>
    private static JsonSerializerOptions CachedOptions { get; } = new()
    {
        Converters = {
            new HexaColorConverter(true),
            new JsonStringEnumConverter()
        },
        WriteIndented = true
    };

    public String? ToJsonString()
    {
        try
        {
            return JsonSerializer.Serialize(this, CachedOptions);
        }
        catch
        {
            // Any serialization failure is reported as an empty string rather than thrown to the
            // caller.
            return String.Empty;
        }
    }

    public static GaugeColorOptions Parse(String? value)
    {
        try
        {
            // Null, empty or whitespace input gives default options, the same result as malformed
            // JSON reaching the catch below.
            if (String.IsNullOrWhiteSpace(value))
            {
                return new ();
            }

            return JsonSerializer.Deserialize<GaugeColorOptions>(value, CachedOptions)!;
        }
        catch
        {
            return new ();
        }
    }

    /// <summary>
    /// Yields enabled ranges in the fixed order 1 to 4, skipping any range that is null, for
    /// example when the parsed JSON held null for it.
    /// </summary>
    private IEnumerable<GaugeColor> GetRanges()
    {
        if (Range1?.IsEnabled == true)
        {
            yield return Range1;
        }
        if (Range2?.IsEnabled == true)
        {
            yield return Range2;
        }
        if (Range3?.IsEnabled == true)
        {
            yield return Range3;
        }
        if (Range4?.IsEnabled == true)
        {
            yield return Range4;
        }
    }

    internal Color GetColorForValue(Single actualValue, Color defaultColor)
    {
        var ranges = GetRanges()
            .ToList();

        // Sorted with the comparer reversed, so the first match wins: range filters are tried
        // before one-sided ones; among greater-than filters the larger Value, among less-than
        // filters the smaller Value, then the higher Priority, is tried first.
        ranges.Sort(new ColorComparer(true));

        // For example, with enabled greater-than ranges at 50 and 80, the one at 80 is tested
        // first; if nothing matches, including when no range is enabled, the caller's default
        // colour is returned.
        foreach (var range in ranges)
        {
            if (range.IsInRange(actualValue))
            {
                return range.Color;
            }
        }
        return defaultColor;
    }

    internal List<ColorRange> GetRanges(Single scaleMinValue, Single scaleMaxValue)
    {
        var colorRanges = new List<ColorRange>();

        var ranges = GetRanges()
            .ToList();
        // Forward order puts one-sided filters before range filters, greater-than filters from
        // smaller to larger Value, and less-than filters from larger to smaller Value.
        ranges.Sort(new ColorComparer(false));

        foreach (var range1 in ranges)
        {
            var range = range1.GetRange(scaleMinValue, scaleMaxValue);
            // Ranges for which GetRange returns null are left out, so the list can be shorter than
            // the enabled ranges or empty.
            if (range != null)
            {
                colorRanges.Add(range);
            }
        }
        return colorRanges;
    }

    private sealed class ColorComparer(Boolean revereted = false) : IComparer<GaugeColor>
    {
        public Boolean Revereted { get; } = revereted;

        public Int32 Compare(GaugeColor? x, GaugeColor? y)
        {
            if (!Revereted)
            {
                return CompareCore(x, y);
            }
            // Negating flips every ordering decision of CompareCore, while ties stay zero.
            return CompareCore(x, y) * -1;
        }

        private Int32 CompareCore(GaugeColor? x, GaugeColor? y)
        {
            Boolean xFilterIsRange = x!.Filter == GaugeColorFilterType.Between || x.Filter == GaugeColorFilterType.ValuesWithinRange;
            Boolean xFilterYsRange = y!.Filter == GaugeColorFilterType.Between || y.Filter == GaugeColorFilterType.ValuesWithinRange;
            if (xFilterIsRange && !xFilterYsRange)
            {
                return 1;
            }
            if (!xFilterIsRange && xFilterYsRange)
            {
                return -1;
            }

            Boolean xFilterIsGreater = x.Filter == GaugeColorFilterType.GreaterThan || x.Filter == GaugeColorFilterType.GreaterThanOrEqualTo;
            Boolean xFilterYsGreater = y.Filter == GaugeColorFilterType.GreaterThan || y.Filter == GaugeColorFilterType.GreaterThanOrEqualTo;
            if (xFilterIsGreater && xFilterYsGreater)
            {
                if (x.Value == y.Value)
                {
                    return x.Priority.CompareTo(y.Priority);
                }
                return x.Value.CompareTo(y.Value);
            }

            Boolean xFilterIsLess = x.Filter == GaugeColorFilterType.LessThan || x.Filter == GaugeColorFilterType.LessThanOrEqualTo;
            Boolean xFilterYsLess = y.Filter == GaugeColorFilterType.LessThan || y.Filter == GaugeColorFilterType.LessThanOrEqualTo;

            if (xFilterIsLess && xFilterYsLess)
            {
                if (x.Value == y.Value)
                {
                    return x.Priority.CompareTo(y.Priority);
                }
                return y.Value.CompareTo(x.Value);
            }

            // A greater-than against a less-than filter, and two range filters, are ordered by
            // Priority alone; List.Sort is not stable, so entries with equal priority may end up
            // in either order.
            return x.Priority.CompareTo(y.Priority);
        }
    }

    #endregion
}
