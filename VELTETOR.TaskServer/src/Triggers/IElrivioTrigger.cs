using System;
using System.Collections.Generic;
using VELTETOR.TaskServer.Jobs;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// Base interface for all trigger definitions.
/// </summary>
public interface IElrivioTrigger
{
    /// <summary>
    /// Get the name of the trigger.
    /// </summary>
    string TriggerName { get; }

    /// <summary>
    /// Get the trigger group.
    /// </summary>
    string TriggerGroup { get; }

    /// <summary>
    /// Get the job that should be triggered.
    /// </summary>
    IElrivioJobDetail? Job { get; }

    /// <summary>
    /// Get the optional description of the trigger.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Get the optional calendar name of the trigger.
    /// </summary>
    string CalendarName { get; }

    /// <summary>
    /// Get the custom job data map of the trigger.
    /// </summary>
    Dictionary<string, string> JobDataMap { get; }

    /// <summary>
    /// Get the optional end time of the trigger.
    /// </summary>
    DateTimeOffset? EndTimeUtc { get; }

    /// <summary>
    /// Get the time of the trigger execution start time.
    /// </summary>
    DateTimeOffset StartTimeUtc { get; }

    /// <summary>
    /// Get the trigger priority.
    /// </summary>
    int Priority { get; set; }
}
