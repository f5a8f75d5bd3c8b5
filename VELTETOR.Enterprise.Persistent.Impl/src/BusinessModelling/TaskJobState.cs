using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Whether a job is scheduled and whether it is running right now.
    /// </summary>
    public enum TaskJobState : byte
    {
        /// <summary>
        /// Zero, so a new record starts out unscheduled.
        /// </summary>
        [ImageName("Enum_TaskJobState_NotScheduled")]
        NotScheduled = 0,
        [ImageName("Enum_TaskJobState_Idle")]
        Idle = 1,
        [ImageName("Enum_TaskJobState_Running")]
        Running = 2,

        /// <summary>
        /// The last run failed; the job stays scheduled for its next execution.
        /// </summary>
        Error = 3,

        /// <summary>
        /// The task server stopped: the job has no next execution.
        /// </summary>
        Stopped = NotScheduled
    }
}
