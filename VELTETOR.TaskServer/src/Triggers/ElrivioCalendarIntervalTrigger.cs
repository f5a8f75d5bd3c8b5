using System;
using VELTETOR.TaskServer.Jobs;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// A concrete class that is used to describe a calendar interval trigger.
/// </summary>
public class ElrivioCalendarIntervalTrigger : ElrivioTrigger, IElrivioCalendarIntervalTrigger
{
    /// <summary>
    /// Get or set the repeat interval unit of the trigger.
    /// </summary>
    public IntervalUnitType RepeatIntervalUnit { get; set; }

    /// <summary>
    /// Get or set the repeat interval of the trigger.
    /// </summary>
    public int RepeatInterval { get; set; }

    /// <summary>
    /// Get or set the time zone of the trigger.
    /// </summary>
    public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Local;

    /// <summary>
    /// Get or set whether daylight-savings rules should be preserved when trigger
    /// misfires (i.e. cross over a daylight-saving time boundary).
    /// </summary>
    /// <remarks>
    /// <para>
    /// If this is set to false, then the trigger will fire at the same time-of-day 
    /// as defined by <see cref="VELTETOR.TaskServer.Triggers.ElrivioTrigger.StartTimeUtc" /> and each subsequent repeating. As a result the job will
    /// fire one hour earlier or later after the daylight-savings change has occurred.
    /// </para>
    /// <para>
    /// If this is set to true and the repeat interval is <see cref="VELTETOR.TaskServer.IntervalUnitType.Second"/> 
    /// (or smaller), then the trigger will fire
    /// one second earlier or later after the daylight-savings change has occurred.
    /// </para>
    /// <para>
    /// If this is set to true and the repeat interval is <see cref="VELTETOR.TaskServer.IntervalUnitType.Minute"/> 
    /// (or larger), then the trigger will fire at the same time virtually every time
    /// a repeating is expected to occur; however, at the moment the time change occurs, the
    /// trigger will fire twice (if time change is "spring forward"), or not at all (if time 
    /// change is "fall back").
    /// </para>
    /// </remarks>
    public bool PreserveHourOfDayAcrossDaylightSavings { get; set; }

    /// <summary>
    /// Get or set whether Skip the triggers misfire instructions should be set.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This flag is available to give you greater control over date-time change edge cases.
    /// If the value of <see cref="VELTETOR.TaskServer.Triggers.IElrivioCalendarIntervalTrigger.PreserveHourOfDayAcrossDaylightSavings"/> is true and <see cref="VELTETOR.TaskServer.Triggers.IElrivioCalendarIntervalTrigger.SkipDayIfHourDoesNotExist"/> is also set to true, the implementor of this abstraction should skip firing the trigger for the day.
    /// </para>
    /// <para>
    /// Why two difference properties? <see cref="VELTETOR.TaskServer.Triggers.ElrivioCalendarIntervalTrigger.PreserveHourOfDayAcrossDaylightSavings" /> is for trigger-safety.
    /// The implementor of the <see cref="VELTETOR.TaskServer.Triggers.IElrivioCalendarIntervalTrigger"/> interface should impose an execution thresholds that skip the firing
    /// of a trigger if a jobs schedule is too far behind (such as if the scheduler is down for the day because of DST, while other applications are not).
    /// On the contrary, if the scheduler is running, these execution thresholds would most likely cause jobs on a daily-interval to be skipped on the day DST is reset in the fall,
    /// eliminating the desired behavior.
    /// </para>
    /// </remarks>
    public bool SkipDayIfHourDoesNotExist { get; set; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ElrivioCalendarIntervalTrigger()
    {
    }

    /// <summary>
    /// Constructor that accepts a job.
    /// </summary>
    /// <param name="job">The job to use with the trigger.</param>
    public ElrivioCalendarIntervalTrigger(IElrivioJobDetail job) : base(job)
    {
    }
}
