/*
 * Three default permission policies in one byte: deny all, read only for all, and allow all, as
 * values 0 to 2.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioPermissionPolicy : byte
    {
        /// <summary>
        /// Zero, so an unset ElrivioPermissionPolicy field reads as DenyAllByDefault.
        /// </summary>
        [ImageName("Enum_ElrivioPermissionPolicy_DenyAllByDefault")]
        DenyAllByDefault = 0,
        [ImageName("Enum_ElrivioPermissionPolicy_ReadOnlyAllByDefault")]
        ReadOnlyAllByDefault = 1,
        [ImageName("Enum_ElrivioPermissionPolicy_AllowAllByDefault")]
        AllowAllByDefault = 2,
    }
}
