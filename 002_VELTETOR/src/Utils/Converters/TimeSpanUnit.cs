namespace VELTETOR.Utils.Converters;

/// <summary>
/// Unit of the plain number that a <see cref="TimeSpanConverter"/> converts from and to. The converter
/// (and TimeSpanEditorOptionsAttribute) support <see cref="Seconds"/>, <see cref="Minutes"/> and
/// <see cref="Hours"/> (values 0-2); the other spellings share their values.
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
