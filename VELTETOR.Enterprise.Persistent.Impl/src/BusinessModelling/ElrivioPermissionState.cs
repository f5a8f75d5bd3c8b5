/*
 * Deny or allow as a byte; Deny is 0, so an unset value is Deny.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioPermissionState : byte
    {
        [ImageName("Enum_ElrivioPermissionState_Deny")]
        Deny = 0,
        [ImageName("Enum_ElrivioPermissionState_Allow")]
        Allow = 1,
    }
}
