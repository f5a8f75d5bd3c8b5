using System;
using VELTETOR.TaskServer.Jobs;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// A concrete class that is used to describe a cron trigger.
/// </summary>
public class ElrivioCronTrigger : ElrivioTrigger, IElrivioCronTrigger
{
    /// <summary>
    /// Get or set the cron expression of the trigger.
    /// </summary>
    public string CronExpression { get; set; } = string.Empty;

    /// <summary>
    /// Get or set the time zone of the trigger.
    /// </summary>
    public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Local;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ElrivioCronTrigger()
    {
    }

    /// <summary>
    /// Constructor that accepts a job.
    /// </summary>
    /// <param name="job">The job to use with the trigger.</param>
    public ElrivioCronTrigger(IElrivioJobDetail job) : base(job)
    {
    }
}
