/*
 * Whether a task job is triggered by a cron expression or by a simple repeat, stored as a byte
 * with Cron as zero.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum TaskJobTriggerType : byte
    {
        [ImageName("Enum_TaskJobTriggerType_Cron")]
        Cron,
        [ImageName("Enum_TaskJobTriggerType_Simple")]
        Simple
    }
}
