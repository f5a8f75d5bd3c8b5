namespace VELTETOR.Utils.Converters;

/// <summary>
/// Unit of the plain number that a <see cref="TimeSpanConverter"/> converts from and to; the other
/// spellings share the values of <see cref="Seconds"/> and <see cref="Hours"/>.
/// </summary>
public enum TimeSpanUnit
{
    Seconds = 0,
    Second = Seconds,

    Minutes = 1,

    Hours = 2,
    Hour = Hours,
    H = Hours,
    _1_Hour = Hours,

    Day = 3,
    Milisecond = 4,
    Ticks = 5,
}
