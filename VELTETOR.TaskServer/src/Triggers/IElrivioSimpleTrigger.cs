using System;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// Interface for creating a simple trigger.
/// </summary>
public interface IElrivioSimpleTrigger : IElrivioTrigger
{
    /// <summary>
    /// Get or set the repeat count of the trigger. If set to -1 the trigger will repeat indefinitely.
    /// </summary>
    int RepeatCount { get; set; }

    /// <summary>
    /// Get or set the repeat interval of the trigger.
    /// The value is interpreted as hours, minutes, seconds and milliseconds.
    /// </summary>
    TimeSpan RepeatInterval { get; set; }
}
