using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Explicit values are stored; do not renumber them.
    /// </summary>
    public enum NotificationTemplateType : byte
    {
        [ImageName("Enum_NotificationTemplateType_Triggered")]
        Triggered = 0,
        [ImageName("Enum_NotificationTemplateType_Scheduled")]
        Scheduled = 1,
        /// <summary>
        /// Templates of this kind are raised by the system itself, unlike the triggered and
        /// scheduled ones.
        /// </summary>
        [ImageName("Enum_NotificationTemplateType_System")]
        System = 2,
        /// <summary>
        /// Templates of the monitoring boards (BOMES), sent by their notification nodes.
        /// </summary>
        Monitoring = 3
    }
}
