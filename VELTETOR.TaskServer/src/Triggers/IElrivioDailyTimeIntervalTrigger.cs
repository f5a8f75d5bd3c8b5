using System;
using System.Collections.Generic;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// Interface for creating a daily time interval trigger.
/// </summary>
public interface IElrivioDailyTimeIntervalTrigger : IElrivioTrigger
{
    /// <summary>
    /// Get or set the repeat count of the trigger. If set to -1 the trigger will repeat indefinitely.
    /// </summary>
    int RepeatCount { get; }

    /// <summary>
    /// Get or set the interval unit type of the trigger (minute, second, hour, ...).
    /// </summary>
    IntervalUnitType RepeatIntervalUnit { get; }

    /// <summary>
    /// Get or set the interval of the repeated triggering.
    /// </summary>
    int RepeatInterval { get; }

    /// <summary>
    /// Get or set the time of day to start firing at.
    /// </summary>
    /// <remarks>
    /// This must be a specific "time" of day with the date set to <see cref="DateTime.MinValue" />.
    /// </remarks>
    TimeSpan StartTimeOfDay { get; }

    /// <summary>
    /// Get or set the time of day to stop firing at. This must be after <see cref="StartTimeOfDay"/>.
    /// </summary>
    /// <remarks>
    /// This must be a specific "time" of day with the date set to <see cref="DateTime.MinValue" />.
    /// </remarks>
    TimeSpan EndTimeOfDay { get; }

    /// <summary>
    /// Get or set the days of week to allow the trigger to fire 
    /// on. If nothing is set, or an empty collection is provided
    /// as the value, the trigger will assume all days of the week.
    /// </summary>
    IReadOnlyCollection<DayOfWeek> DaysOfWeek { get; set; }

    /// <summary>
    /// Get or set the time zone of the trigger.
    /// </summary>
    TimeZoneInfo TimeZone { get; }
}
