namespace VELTETOR.Utils;

/// <summary>
/// Segment of a <see cref="TimeSpan"/> to which <see cref="TimeSpanUtils"/> rounds, floors or ceils.
/// </summary>
public enum TimeSpanRoundSegments
{
    None = 0,
    Ticks = 1,
    Seconds = 2,
    Minutes = 3,
    Hours = 4,
    Days = 5,
}
