using System.Globalization;

namespace VELTETOR.Utils.Intervals
{
  /// <summary>
  /// Turns a pair of nullable dates into display text, using options from
  /// DateIntervalComposerOptions.
  /// </summary>
  public static class DateIntervalComposer
  {
    /// <summary>
    /// Returns an instance of a DateIntervalComposerOptions class with default options.
    /// </summary>
    public static DateIntervalComposerOptions GetDefaultOptions()
    {
      return new DateIntervalComposerOptions();
    }

    /// <summary>
    /// Converts a date to a text representation, i.e. st the first of the boundaries is Null, the string returned will represent ---> [to] else ----> [from]--[to]
    /// </summary>
    /// <param name="from">Source value for the text generation.</param>
    /// <param name="to">Source value for the text generation.</param>
    /// <param name="fromPrefix">Prefix to be prepended to a starting point of a period (i.e. from [-24h/from])</param>
    /// <param name="toPrefix">Prefix to be prepended to an end point of a period (i.e. to [-24h/to])</param>
    /// <param name="zeroIntervalSuffix">Suffix to be appended if the interval is "empty", i.e. from start == end</param>
    /// <param name="infiniteSymbol">Symbol to be used instead of null value in DateTime? i.e. nullable date represented with a symbol that represent [infinity]</param>
    /// <param name="culture">Culture info setting (optional). If not used, the CurrentCulture setting is used.</param>
    /// <exception cref="NotSupportedException"></exception>
    public static string ToString(DateTime? from, DateTime? to, string? dateFormatString = null, string? timeFormatString = null, string? fromPrefix = null, string? toPrefix = null, string? zeroIntervalSuffix = null, string? infiniteSymbol = null, string? culture = null, CultureInfo? cultureInfo = null, bool? allowZeroInterval = null, bool? includeMidnightTime = null, bool? allowShrinkToYear = null, bool? stripYearIfCurrent = null)
    {
      // Both describe the culture, so supplying both would leave it unclear which one wins. The
      // call is rejected instead of picking one.
      if (culture != null && cultureInfo != null)
      {
        throw new NotSupportedException(message: "Optional parameters [culture] and [cultureInfo] can not be provided simultaneously.");
      }
      // Every argument left null keeps the default from a fresh options object. Only supplied
      // values override it.
      var options = GetDefaultOptions();

      if (dateFormatString != null) { options.DateFormatString = dateFormatString; }
      if (timeFormatString != null) { options.TimeFormatString = timeFormatString; }
      if (fromPrefix != null) { options.FromPrefix = fromPrefix; }
      if (toPrefix != null) { options.ToPrefix = toPrefix; }
      if (zeroIntervalSuffix != null) { options.ZeroIntervalSuffix = zeroIntervalSuffix; }
      if (infiniteSymbol != null) { options.InfiniteSymbol = infiniteSymbol; }
      if (cultureInfo != null) { options.CultureInfo = cultureInfo; }
      // CultureInfo.GetCultureInfo throws CultureNotFoundException for an unknown culture name.
      if (culture != null) { options.CultureInfo = CultureInfo.GetCultureInfo(culture); }

      if (allowZeroInterval != null) { options.AllowZeroInterval = allowZeroInterval.Value; }
      if (includeMidnightTime != null) { options.IncludeMidnightTime = includeMidnightTime.Value; }
      if (allowShrinkToYear != null) { options.AllowShrinkToYear = allowShrinkToYear.Value; }
      if (stripYearIfCurrent != null) { options.StripYearIfCurrent = stripYearIfCurrent.Value; }

      return ToString(from, to, options);
    }

    /// <summary>
    /// Creates a string representation of dates.
    /// </summary>
    /// <param name="from">Start of the interval to be composed. </param>
    /// <param name="to">End of the interval to be composed.</param>
    /// <param name="options">Instance of DateIntervalComposerOptions class containing all options for display (to be used).</param>
    public static string ToString(DateTime? from, DateTime? to, DateIntervalComposerOptions options)
    {
      // A null options argument behaves like the default options.
      if (options == null) { options = new DateIntervalComposerOptions(); }

      // These are computed before branching. A missing bound becomes InfiniteSymbol, so with
      // defaults and no start the text is "∞ - " followed by the formatted end.
      var displayFrom = options.DateTimeToString(from);
      var displayTo = options.DateTimeToString(to);

      string result = string.Empty;

      // With both bounds missing, the result is the fixed word "Unlimited". It is not localized
      // and does not use InfiniteSymbol.
      if (!from.HasValue && !to.HasValue)
      {
        result = "Unlimited";
      }
      else if (from.HasValue == true && to.HasValue == false)
      {
        // Only the end is open here: the start keeps FromPrefix and the end shows InfiniteSymbol
        // after ToPrefix.
        result = options.FromPrefix + displayFrom + options.ToPrefix + displayTo;
      }
      else if (from.HasValue == false && to.HasValue == true)
      {
        result = options.FromPrefix + displayFrom + options.ToPrefix + displayTo;
      }
      else if (DateTime.Equals(from.Value, to.Value))
      {
        // Equal bounds throw when AllowZeroInterval is false. Otherwise the single value is shown
        // once with the suffix, for example "<date> (=)" with defaults.
        if (options.AllowZeroInterval == false)
        {
          throw new NotSupportedException("Output empty interval (from and to values are identical) is not allowed. You can change this behavior in Options (DateIntervalComposerOptions class).");
        }
        result = displayFrom + options.ZeroIntervalSuffix;
      }
      else
      {
        var displayDateFrom = options.DateToString(from.Value);
        var displayDateTo = options.DateToString(to.Value);
        var displayTimeFrom = options.TimeToString(from.Value);
        var displayTimeTo = options.TimeToString(to.Value);

        // Both values fall on the same calendar day, so the date is shown once and only the times
        // form the range, as "<date> (<from time> - <to time>)".
        if (from.Value.Date == to.Value.Date)
        {
          result = $"{displayDateFrom} ({options.FromPrefix}{displayTimeFrom}{options.ToPrefix}{displayTimeTo})";
        }
        else
        {
          // Across days, the times are dropped only when both bounds are exactly midnight. One
          // non-midnight bound forces the time onto both sides.
          if (options.IncludeMidnightTime == false)
          {
            // show simple dates only if both dates are at midnight [00:00:00]
            if (from.Value.TimeOfDay == TimeSpan.Zero && to.Value.TimeOfDay == TimeSpan.Zero)
            {
              result = options.FromPrefix + displayDateFrom + options.ToPrefix + displayDateTo;
            }
            else
            {
              result = $"{options.FromPrefix}{displayDateFrom} {displayTimeFrom}{options.ToPrefix}{displayDateTo} {displayTimeTo}";
            }

          }
          else // always display date + time
          {
            result = $"{options.FromPrefix}{displayDateFrom} {displayTimeFrom}{options.ToPrefix}{displayDateTo} {displayTimeTo}";
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Same as ToString with GetDefaultOptions().
    /// </summary>
    public static string ToDefaultString(DateTime? from, DateTime? to)
    {
      var options = DateIntervalComposer.GetDefaultOptions();

      return DateIntervalComposer.ToString(
          from: from,
          to: to,
          options: options
          );
    }
  }
}
