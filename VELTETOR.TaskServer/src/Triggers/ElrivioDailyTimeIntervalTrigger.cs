using System;
using System.Collections.Generic;
using VELTETOR.TaskServer.Jobs;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// A concrete class that is used to describe a daily time interval trigger.
/// </summary>
public class ElrivioDailyTimeIntervalTrigger : ElrivioTrigger, IElrivioDailyTimeIntervalTrigger
{
    /// <summary>
    /// Get or set the repeat count of the trigger. If set to -1 the trigger will repeat indefinitely.
    /// </summary>
    public int RepeatCount { get; set; }

    /// <summary>
    /// Get or set the interval unit type of the trigger (minute, second, hour, ...).
    /// </summary>
    public IntervalUnitType RepeatIntervalUnit { get; set; }

    /// <summary>
    /// Get or set the interval of the repeated triggering.
    /// </summary>
    public int RepeatInterval { get; set; }

    /// <summary>
    /// Get or set the time of day to start firing at.
    /// </summary>
    /// <remarks>
    /// This must be a specific "time" of day with the date set to <see cref="DateTime.MinValue" />.
    /// </remarks>
    public TimeSpan StartTimeOfDay { get; set; }

    /// <summary>
    /// Get or set the time of day to stop firing at. This must be after <see cref="VELTETOR.TaskServer.Triggers.ElrivioDailyTimeIntervalTrigger.StartTimeOfDay"/>.
    /// </summary>
    /// <remarks>
    /// This must be a specific "time" of day with the date set to <see cref="DateTime.MinValue" />.
    /// </remarks>
    public TimeSpan EndTimeOfDay { get; set; }

    /// <summary>
    /// Get or set the days of week to allow the trigger to fire 
    /// on. If nothing is set, or an empty collection is provided
    /// as the value, the trigger will assume all days of the week.
    /// </summary>
    public IReadOnlyCollection<DayOfWeek> DaysOfWeek { get; set; } = new List<DayOfWeek>();

    /// <summary>
    /// Get or set the time zone of the trigger.
    /// </summary>
    public TimeZoneInfo TimeZone { get; set; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ElrivioDailyTimeIntervalTrigger()
    {
        // The interface exposes TimeZone without a setter, so each constructor assigns the local
        // zone here; a caller using only the interface cannot change it afterwards. Both
        // constructors must keep this line, or a trigger built through either one would carry a
        // null time zone.
        TimeZone = TimeZoneInfo.Local;
    }

    /// <summary>
    /// Constructor that accepts a job.
    /// </summary>
    /// <param name="job">The job to use with the trigger.</param>
    public ElrivioDailyTimeIntervalTrigger(IElrivioJobDetail job) : base(job)
    {
        // Chaining to the base job constructor does not run the default constructor of this class,
        // so the local time zone has to be assigned again here.
        TimeZone = TimeZoneInfo.Local;
    }
}
