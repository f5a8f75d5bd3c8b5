using System;
using System.Collections.Generic;
using VELTETOR.TaskServer.Triggers;

namespace VELTETOR.TaskServer.Jobs;

/// <summary>
/// Job detail interface. It contains all relevant properties and the triggers registered.
/// </summary>
public interface IElrivioJobDetail
{
    /// <summary>
    /// Get the name of the job.
    /// </summary>
    string JobName { get; }

    /// <summary>
    /// Get the job group.
    /// </summary>
    string JobGroup { get; }

    /// <summary>
    /// Get the list of triggers attached to this job.
    /// </summary>
    ICollection<IElrivioTrigger> Triggers { get; }

    /// <summary>
    /// Get the job description.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Get the type of the job.
    /// </summary>
    Type JobType { get; }

    /// <summary>
    /// Get the custom data map for the job.
    /// </summary>
    Dictionary<string, string> JobDataMap { get; }

    /// <summary>
    /// Check whether if the job is durable.
    /// </summary>
    bool Durable { get; }

    /// <summary>
    /// Check whether if the job requests recovery on scheduler faults. If it is true and the scheduler
    /// crashes, the job will be re-executed when the scheduler is started.
    /// </summary>
    bool RequestsRecovery { get; }
}
