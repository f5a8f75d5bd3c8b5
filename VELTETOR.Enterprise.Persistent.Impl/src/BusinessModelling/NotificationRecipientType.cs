/*
 * Whether a notification recipient is a single entity or a group, stored as a byte with Entity as
 * zero.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum NotificationRecipientType : byte
    {
        [ImageName("Enum_NotificationRecipientType_Entity")]
        Entity = 0,
        [ImageName("Enum_NotificationRecipientType_Group")]
        Group = 1,
    }
}
