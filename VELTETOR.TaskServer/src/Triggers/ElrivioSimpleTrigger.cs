using System;
using VELTETOR.TaskServer.Jobs;

namespace VELTETOR.TaskServer.Triggers;

/// <summary>
/// A concrete class that is used to describe a simple trigger.
/// </summary>
public class ElrivioSimpleTrigger : ElrivioTrigger, IElrivioSimpleTrigger
{
    /// <summary>
    /// Get or set the repeat count of the trigger. If set to -1 the trigger will repeat indefinitely.
    /// </summary>
    public int RepeatCount { get; set; }

    /// <summary>
    /// Get or set the repeat interval of the trigger.
    /// The value is interpreted as hours, minutes, seconds and milliseconds.
    /// </summary>
    public TimeSpan RepeatInterval { get; set; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ElrivioSimpleTrigger()
    {
    }

    /// <summary>
    /// Constructor that accepts a job.
    /// </summary>
    /// <param name="job">The job to use with the trigger.</param>
    public ElrivioSimpleTrigger(IElrivioJobDetail job) : base(job)
    {
    }
}
