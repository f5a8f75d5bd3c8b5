/*
 * Extension methods that compare and merge IDateTimeInterval values by their From and To ends.
 * IsWithin tests one instant with both ends inclusive. Contains and IsContainedByInterval test
 * whether one interval nests in another. Extend widens an interval in place to cover another.
 */
namespace VELTETOR.Utils.Intervals
{
  public static class DateTimeIntervalExtension
  {
    public static bool IsWithin(this IDateTimeInterval interval, DateTime date)
    {
      return (date >= interval.From && date <= interval.To);
    }

    /// <summary>
    /// Returns true if this interval contains the specified interval, i.e.
    /// d1From ----------------- d1To
    ///     d2From --------- d2To
    /// Returns false if the intervals are disjuncted.
    /// </summary>
    public static bool Contains(this IDateTimeInterval thisInterval, IDateTimeInterval interval)
    {
      // The default makes the lower end inclusive and the upper end exclusive. With this 1–10 and
      // other 1–5 the result is true; with other 1–10 it is false, because 10 > 10 fails.
      return thisInterval.Contains(interval, true, false);
    }

    public static bool Contains(this IDateTimeInterval thisInterval, IDateTimeInterval interval, bool includeLowerBound, bool includeUpperBound)
    {
      // Each end is compared inclusively only when its bound flag is set.
      if ((includeLowerBound ? thisInterval.From <= interval.From : thisInterval.From < interval.From)
        && (includeUpperBound ? thisInterval.To >= interval.To : thisInterval.To > interval.To)) return true;
      else return false;
    }

    public static bool IsContainedByInterval(this IDateTimeInterval thisInterval, IDateTimeInterval interval)
    {
      // The arguments are swapped, so the same default bounds apply with the roles reversed.
      return interval.Contains(thisInterval);
    }

    public static void Extend(this IDateTimeInterval interval, IDateTimeInterval other)
    {
      // Defaults to includeGap true, so disjoint intervals are merged across the gap between them.
      Extend(interval, other, true);
    }

    public static void Extend(this IDateTimeInterval interval, IDateTimeInterval other, bool includeGap)
    {
      if (includeGap == false)
      {
        // Only a strict gap throws, so touching intervals pass: this 1–5 with other 5–8 is
        // accepted.
        if (interval.From > other.To || interval.To < other.From)
        {
          throw new ArgumentOutOfRangeException(paramName: nameof(interval), "Cannot extend interval. Intervals have a time interval between them. Use the includeGap = true parameter.");
        }
      }

      // Only From and To of interval change, and it never gets narrower. For example, this 3–6
      // with other 1–4 goes to the second branch, where From becomes 1 and To stays 6.
      if (interval.From < other.From)
      {
        if (interval.To < other.To)
        {
          interval.To = other.To;
        }
      }
      else if (interval.From > other.From)
      {
        interval.From = other.From;

        if (interval.To < other.To)
        {
          interval.To = other.To;
        }

      }
      else if (interval.To < other.To)
      {
        interval.To = other.To;
      }
    }
  }
}
