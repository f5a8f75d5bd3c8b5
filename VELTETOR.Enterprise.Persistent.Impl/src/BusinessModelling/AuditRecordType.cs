/*
 * Kinds of audited change (create, change or delete), stored in one byte with fixed values 0 to 2.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum AuditRecordType : byte
    {
        [ImageName("Enum_AuditRecordType_Create")]
        Create = 0,
        [ImageName("Enum_AuditRecordType_Change")]
        Change = 1,
        [ImageName("Enum_AuditRecordType_Delete")]
        Delete = 2,
    }
}
