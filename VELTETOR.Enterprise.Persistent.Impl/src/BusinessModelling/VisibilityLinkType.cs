/*
 * Whether a visibility link targets a user (0) or a role (1), stored as a byte.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{ 
    public enum VisibilityLinkType : byte
    {
        [ImageName("Enum_VisibilityLinkType_User")]
        User = 0,
        [ImageName("Enum_VisibilityLinkType_Role")]
        Role = 1
    }
}
