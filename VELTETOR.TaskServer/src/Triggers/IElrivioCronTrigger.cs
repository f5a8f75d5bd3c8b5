using System;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// Interface for creating a Cron trigger.
/// </summary>
public interface IElrivioCronTrigger : IElrivioTrigger
{
    /// <summary>
    /// Get or set the cron expression of the trigger.
    /// </summary>
    string CronExpression { get; set; }

    /// <summary>
    /// Get or set the time zone of the trigger.
    /// </summary>
    TimeZoneInfo TimeZone { get; set; }
}
