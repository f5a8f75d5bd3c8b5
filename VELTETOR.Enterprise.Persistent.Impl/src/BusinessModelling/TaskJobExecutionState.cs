using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Outcome of a single job run; the values are persisted.
    /// </summary>
    public enum TaskJobExecutionState : byte
    {
        [ImageName("Enum_TaskJobExecutionState_Started")]
        Started = 0,
        [ImageName("Enum_TaskJobExecutionState_Completed")]
        Completed = 1,
        [ImageName("Enum_TaskJobExecutionState_Failed")]
        Failed = 2,
        /// <summary>
        /// The last member, so it sorts after every known outcome.
        /// </summary>
        [ImageName("Enum_TaskJobExecutionState_Undefined")]
        Undefined = 3,

        /// <summary>
        /// Other names the task server writes: a run without exception, a run with one, and a run
        /// left open when the server stopped (its outcome is unknown).
        /// </summary>
        Success = Completed,
        Error = Failed,
        ServerStopped = Undefined
    }
}
