using System;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// Interface for creating a calendar interval trigger.
/// </summary>
public interface IElrivioCalendarIntervalTrigger : IElrivioTrigger
{
    /// <summary>
    /// Get or set the repeat interval unit of the trigger.
    /// </summary>
    IntervalUnitType RepeatIntervalUnit { get; set; }

    /// <summary>
    /// Get or set the repeat interval of the trigger.
    /// </summary>
    int RepeatInterval { get; set; }

    /// <summary>
    /// Get or set the time zone of the trigger.
    /// </summary>
    TimeZoneInfo TimeZone { get; }

    /// <summary>
    /// Get or set whether daylight-savings rules should be preserved when trigger
    /// misfires (i.e. cross over a daylight-saving time boundary).
    /// </summary>
    /// <remarks>
    /// <para>
    /// If this is set to false, then the trigger will fire at the same time-of-day 
    /// as defined by <see cref="IElrivioTrigger.StartTimeUtc" /> and each subsequent reptition. As a result the job will
    /// fire one hour earlier or later after the daylight-savings change has occurred.
    /// </para>
    /// <para>
    /// If this is set to true and the repeat interval is <see cref="IntervalUnitType.Second"/> 
    /// (or smaller), then the trigger will fire
    /// one second earlier or later after the daylight-savings change has occurred.
    /// </para>
    /// <para>
    /// If this is set to true and the repeat interval is <see cref="IntervalUnitType.Minute"/> 
    /// (or larger), then the trigger will fire at the same time virtually every time
    /// a repetition is expected to occur; however, at the moment the time change occurs, the
    /// trigger will fire twice (if time change is "spring forward"), or not at all (if time 
    /// change is "fall back").
    /// </para>
    /// </remarks>
    bool PreserveHourOfDayAcrossDaylightSavings { get; }

    /// <summary>
    /// Get or set whether Skip the triggers misfire instructions should be set.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This flag is available to give you greater control over date-time change edge cases.
    /// If the value of <see cref="PreserveHourOfDayAcrossDaylightSavings"/> is true and <see cref="SkipDayIfHourDoesNotExist"/> is also set to true, the implementor of this abstraction should skip firing the trigger for the day.
    /// </para>
    /// <para>
    /// Why two difference properties? <see cref="ElrivioCalendarIntervalTrigger.PreserveHourOfDayAcrossDaylightSavings" /> is for trigger-safety.
    /// The implementor of the <see cref="IElrivioCalendarIntervalTrigger"/> interface should impose an execution thresholds that skip the firing
    /// of a trigger if a jobs schedule is too far behind (such as if the scheduler is down for the day because of DST, while other applications are not).
    /// On the contrary, if the scheduler is running, these execution thresholds would most likely cause jobs on a daily-interval to be skipped on the day DST is reset in the fall,
    /// eliminating the desired behavior.
    /// </para>
    /// </remarks>
    bool SkipDayIfHourDoesNotExist { get; }
}
