namespace VELTETOR.Enterprise.BusinessModelling.Attributes;

/// <summary>
/// Default durations a null value can be corrected to; each value is its length in seconds.
/// </summary>
public enum NewDateTimePreciseDurationSpan
{
    ThirtySeconds = 30,
    OneMinute = 60,
    FiveMinutes = 300,
    ThirtyMinutes = 1800,
    OneHour = 3600,
    EightHours = 28800,
    OneDay = 86400
}
