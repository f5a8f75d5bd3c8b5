using System;
using System.Collections.Generic;
using VELTETOR.TaskServer.Triggers;

namespace VELTETOR.TaskServer.Jobs;

/// <summary>
/// A concrete class that is used to describe a job detail.
/// </summary>
public class ElrivioJobDetail : IElrivioJobDetail
{
    /// <summary>
    /// Get or set the name of the job.
    /// </summary>
    public string JobName { get; set; } = string.Empty;

    /// <summary>
    /// Get or set the job group.
    /// </summary>
    public string JobGroup { get; set; } = string.Empty;

    /// <summary>
    /// Get the list of triggers attached to this job.
    /// </summary>
    public ICollection<IElrivioTrigger> Triggers { get; }

    /// <summary>
    /// Get or set the job description.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Get or set the job type.
    /// </summary>
    public Type JobType { get; set; }

    /// <summary>
    /// Get the custom data map for the job.
    /// </summary>
    public Dictionary<string, string> JobDataMap { get; }

    /// <summary>
    /// Get or set whether if the job should be durable.
    /// </summary>
    public bool Durable { get; set; }

    /// <summary>
    /// Get or set whether the job requests recovery on scheduler faults. If it is true and the scheduler
    /// crashes, the job will be re-executed when the scheduler is started.
    /// </summary>
    public bool RequestsRecovery { get; set; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ElrivioJobDetail()
    {
        // Both collections are get-only, so they are created once here and the type constructor
        // chains through this() to share them; callers fill them in place.
        JobDataMap = [];
        // Adding a trigger here does not set that trigger's Job, so both links must be kept in
        // step by the caller.
        Triggers = new List<IElrivioTrigger>();
    }

    /// <summary>
    /// Constructor that accepts a job type.
    /// </summary>
    /// <param name="jobType">The type of the job.</param>
    public ElrivioJobDetail(Type jobType) : this()
    {
        // JobType has no default, so with the parameterless constructor it stays null until it is
        // set.
        JobType = jobType;
    }

    public override string ToString()
    {
        // Because JobGroup defaults to an empty string, "default" is shown only if null was
        // assigned.
        return $"{JobName} ({JobGroup ?? "default"})";
    }
}
