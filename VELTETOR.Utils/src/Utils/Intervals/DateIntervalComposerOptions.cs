/*
 * Holds the display settings DateIntervalComposer reads, plus helpers that turn dates into text
 * with them. Every format call goes through GetCultureInfo, which prefers the assigned CultureInfo
 * and otherwise uses the current culture. DateTimeToString shows a missing date as InfiniteSymbol
 * and appends the time only when needed. DateToString may remove the current year from the text.
 */
using System.Globalization;

namespace VELTETOR.Utils.Intervals
{
  public class DateIntervalComposerOptions
  {
    /// <summary>
    /// "d" and "t" are the .NET standard short date and short time patterns, so the exact output
    /// depends on the culture.
    /// </summary>
    public string DateFormatString { get; set; } = "d";
    public string TimeFormatString { get; set; } = "t";
    public string FromPrefix { get; set; } = "";
    public string ToPrefix { get; set; } = " - ";
    public string ZeroIntervalSuffix { get; set; } = " (=)";
    public string InfiniteSymbol { get; set; } = "∞";

    public bool IncludeMidnightTime { get; set; }
    public CultureInfo? CultureInfo { get; set; }

    /// <summary>
    /// Allows or disallows an output of an "empty" interval, i.e. to == from (caused by "no time distance between the boundaries")
    /// </summary>
    public bool AllowZeroInterval { get; set; } = true;

    public bool AllowShrinkToYear { get; set; } = true;

    /// <summary>
    /// Year will not be included in the output, if it equals the current year
    /// </summary>
    public bool StripYearIfCurrent { get; set; } = true;

    public DateIntervalComposerOptions()
    {

    }

    internal string DateToString(DateTime date)
    {
      string output = date.ToString(this.DateFormatString, this.GetCultureInfo());

      if (StripYearIfCurrent)
      {
        // The comparison uses the local clock at call time, so the same date renders differently
        // once the year changes.
        if (date.Year == DateTime.Now.Year)
        {
          output = DateIntervalComposerOptions.StripYearFromDate(output, date.Year);
        }
      }

      return output;
    }

    internal string TimeToString(DateTime date)
    {
      return date.ToString(this.TimeFormatString, this.GetCultureInfo());
    }

    internal string DateTimeToString(DateTime? date)
    {
      if (date != null)
      {
        string time = string.Empty;
        // A time of exactly 00:00:00 counts as no time, so it is omitted unless
        // IncludeMidnightTime is true.
        if (date.Value.TimeOfDay != TimeSpan.Zero || this.IncludeMidnightTime == true)
        {
          time = " " + date.Value.ToString(this.TimeFormatString, this.GetCultureInfo());
        }

        return DateToString(date.Value) + time;
      }
      else
      {
        return InfiniteSymbol;
      }
    }

    internal CultureInfo GetCultureInfo()
    {
      if (CultureInfo != null) return CultureInfo;
      return CultureInfo.CurrentCulture;
    }

    /// <summary>
    /// First removes the year digits, with the count argument 5. Then it replaces double spaces
    /// with single ones, with count 2, and trims the ends. Only whitespace is trimmed, so
    /// separators next to the removed year stay.
    /// </summary>
    internal static string StripYearFromDate(string date, int year)
    {
      return StringUtils
        .ReplaceRecursively(StringUtils.ReplaceRecursively(date, year.ToString(), string.Empty, 5), "  ", " ", 2)
          .Trim();
    }
  }
}
