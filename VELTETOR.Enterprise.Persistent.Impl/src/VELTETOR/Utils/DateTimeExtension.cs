namespace VELTETOR.Utils;

/// <summary>
/// Rounding of dates up to a unit; the results keep the <see cref="DateTimeKind"/> of the input,
/// like the floor methods of <see cref="DateTimeUtils"/>.
/// </summary>
public static class DateTimeExtension
{
    public static DateTime CeilingToMinute(this DateTime value, bool isCeilingIfOver = true)
    {
        return Ceiling(value, TimeSpan.TicksPerMinute, isCeilingIfOver);
    }

    public static DateTime CeilingToHour(this DateTime value, bool isCeilingIfOver = true)
    {
        return Ceiling(value, TimeSpan.TicksPerHour, isCeilingIfOver);
    }

    public static DateTime CeilingToDay(this DateTime value, bool isCeilingIfOver = true)
    {
        return Ceiling(value, TimeSpan.TicksPerDay, isCeilingIfOver);
    }

    /// <summary>
    /// Up to the next whole unit. With <paramref name="isCeilingIfOver"/> a value already on a
    /// whole unit moves to the next one too (as DateTimeUtils.CeilingToWeek/Month/Year in VELTETOR.Utils); without it, it stays.
    /// </summary>
    private static DateTime Ceiling(DateTime value, long unitTicks, bool isCeilingIfOver)
    {
        var remainder = value.Ticks % unitTicks;
        if (remainder == 0 && !isCeilingIfOver)
        {
            return value;
        }

        return new DateTime(value.Ticks - remainder + unitTicks, value.Kind);
    }
}
