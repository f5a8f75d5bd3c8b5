using System;
using System.Collections.Generic;
using VELTETOR.TaskServer.Jobs;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// A concrete class that is used to describe a minimum trigger.
/// </summary>
public class ElrivioTrigger : IElrivioTrigger
{
    /// <summary>
    /// Get or set the name of the trigger.
    /// </summary>
    public string TriggerName { get; set; } = string.Empty;

    /// <summary>
    /// Get or set the trigger group.
    /// </summary>
    public string TriggerGroup { get; set; } = string.Empty;

    /// <summary>
    /// Get or set the job that should be triggered.
    /// </summary>
    public IElrivioJobDetail? Job { get; set; }

    /// <summary>
    /// Get or set the optional description of the trigger.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Get or set the optional calendar name of the trigger.
    /// </summary>
    public string CalendarName { get; set; } = string.Empty;

    /// <summary>
    /// Get the custom job data map of the trigger.
    /// </summary>
    public Dictionary<string, string> JobDataMap { get; }

    /// <summary>
    /// Get or set the optional end time of the trigger.
    /// </summary>
    public DateTimeOffset? EndTimeUtc { get; set; }

    /// <summary>
    /// Get or set the time of the trigger execution start time.
    /// </summary>
    public DateTimeOffset StartTimeUtc { get; set; }

    /// <summary>
    /// Get or set the trigger priority.
    /// </summary>
    public int Priority { get; set; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ElrivioTrigger()
    {
        // JobDataMap has no setter, so this is the only place the map is created; the job
        // constructor chains through this() so a trigger always starts with an empty, non-null
        // map.
        JobDataMap = [];
    }

    /// <summary>
    /// Constructor that accepts a job.
    /// </summary>
    /// <param name="job">The job to use with the trigger.</param>
    public ElrivioTrigger(IElrivioJobDetail job) : this()
    {
        // Only the trigger points at the job here; the job's Triggers collection is left
        // unchanged, so callers must add the trigger themselves if both sides should agree.
        Job = job;
    }

    public override string ToString()
    {
        // TriggerGroup starts as an empty string, so "default" appears only when null is assigned
        // explicitly; an empty group prints as empty parentheses.
        return $"{TriggerName} ({TriggerGroup ?? "default"})";
    }
}
