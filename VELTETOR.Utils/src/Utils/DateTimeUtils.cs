using System.Globalization;

namespace VELTETOR.Utils;

/// <summary>
/// Rounding of dates down to a unit, ISO 8601 weeks and conversions. The results keep the
/// <see cref="DateTimeKind"/> of the input.
/// </summary>
public static class DateTimeUtils
{
    public static DateTime FloorToSecond(this DateTime value)
    {
        return new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);
    }

    public static DateTime FloorToMinute(this DateTime value)
    {
        return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0, value.Kind);
    }

    public static DateTime FloorToHour(this DateTime value)
    {
        return new DateTime(value.Year, value.Month, value.Day, value.Hour, 0, 0, value.Kind);
    }

    public static DateTime FloorToDay(this DateTime value)
    {
        return new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, value.Kind);
    }

    /// <summary>
    /// Start (midnight) of the week containing <paramref name="value"/> that begins on <paramref name="firstDayOfWeek"/>.
    /// </summary>
    public static DateTime FloorToWeek(this DateTime value, DayOfWeek firstDayOfWeek = DayOfWeek.Monday)
    {
        int daysFromWeekStart = ((int)value.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
        return FloorToDay(value).AddDays(-daysFromWeekStart);
    }

    public static DateTime FloorToMonth(this DateTime value)
    {
        return new DateTime(value.Year, value.Month, 1, 0, 0, 0, value.Kind);
    }

    public static DateTime FloorToYear(this DateTime value)
    {
        return new DateTime(value.Year, 1, 1, 0, 0, 0, value.Kind);
    }

    /// <summary>
    /// Start of the next week (Monday). A value on the start of a week moves to the next one only when
    /// <paramref name="alwaysNext"/> is set; the same holds for the month and year below.
    /// </summary>
    public static DateTime CeilingToWeek(this DateTime value, bool alwaysNext = true)
    {
        var floor = FloorToWeek(value);
        return floor == value && !alwaysNext ? value : floor.AddDays(7);
    }

    public static DateTime CeilingToMonth(this DateTime value, bool alwaysNext = true)
    {
        var floor = FloorToMonth(value);
        return floor == value && !alwaysNext ? value : floor.AddMonths(1);
    }

    public static DateTime CeilingToYear(this DateTime value, bool alwaysNext = true)
    {
        var floor = FloorToYear(value);
        return floor == value && !alwaysNext ? value : floor.AddYears(1);
    }

    /// <summary>
    /// The instant of <paramref name="value"/> as local time; null stays null.
    /// </summary>
    public static DateTime? FromDateTimeOffset(DateTimeOffset? value)
    {
        return value?.LocalDateTime;
    }

    /// <summary>
    /// ISO 8601 text without fractions of a second, e.g. "2024-03-01T13:45:10".
    /// </summary>
    public static string ToSimplifiedIsoString(DateTime value)
    {
        return value.ToString("s", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Monday of the ISO 8601 week <paramref name="week"/> of <paramref name="year"/> (week 1 holds the first Thursday of the year).
    /// </summary>
    public static DateTime FirstDateOfWeekISO8601(int year, int week)
    {
        var january4 = new DateTime(year, 1, 4);
        DateTime mondayOfWeek1 = FloorToWeek(january4, DayOfWeek.Monday);
        return mondayOfWeek1.AddDays((week - 1) * 7);
    }

    /// <summary>
    /// ISO 8601 year and week of <paramref name="date"/>; the year is the one the week's Thursday falls in.
    /// </summary>
    public static WeekOfYear GetWeekOfYearNumberISO8601(DateTime date)
    {
        DateTime thursday = FloorToWeek(date, DayOfWeek.Monday).AddDays(3);
        int week = (thursday.DayOfYear - 1) / 7 + 1;
        return new WeekOfYear(thursday.Year, week);
    }
}
