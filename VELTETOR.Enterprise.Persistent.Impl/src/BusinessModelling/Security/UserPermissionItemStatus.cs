/*
 * Three-state permission value: 0 is not applicable, 1 true and 2 false. A default value therefore
 * means neither granted nor denied.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling.Security
{
    public enum UserPermissionItemStatus
    {
        [ImageName("Enum_UserPermissionItemStatus_NotAplicable")]
        NotAplicable = 0,
        [ImageName("Enum_UserPermissionItemStatus_True")]
        True = 1,  
        [ImageName("Enum_UserPermissionItemStatus_False")]
        False = 2,

        /// <summary>
        /// Other names of the values above.
        /// </summary>
        None = NotAplicable,
        Allow = True,
        Deny = False,
    } 
}
