using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Backed by a byte and numbered from zero in declaration order. Inserting or reordering
    /// members changes the stored values of settings saved earlier.
    /// </summary>
    public enum LDAPAuthenticationType : byte
    {
        /// <summary>
        /// The ImageName attributes name the icon shown for each value.
        /// </summary>
        [ImageName("Enum_LDAPAuthenticationType_Anonymous")]
        Anonymous,
        [ImageName("Enum_LDAPAuthenticationType_Basic")]
        Basic,
        [ImageName("Enum_LDAPAuthenticationType_Negotiate")]
        Negotiate,
        [ImageName("Enum_LDAPAuthenticationType_Ntlm")]
        Ntlm,
        [ImageName("Enum_LDAPAuthenticationType_Digest")]
        Digest,
        [ImageName("Enum_LDAPAuthenticationType_Sicily")]
        Sicily,
        [ImageName("Enum_LDAPAuthenticationType_Dpa")]
        Dpa,
        [ImageName("Enum_LDAPAuthenticationType_Msn")]
        Msn,
        [ImageName("Enum_LDAPAuthenticationType_External")]
        External,
        [ImageName("Enum_LDAPAuthenticationType_Kerberos")]
        Kerberos,

        /// <summary>
        /// No type chosen: anonymous binding, the zero default.
        /// </summary>
        Unspecified = Anonymous,

        /// <summary>
        /// Binding with user name and password, meant for an ldaps:// (SSL) host.
        /// </summary>
        SchemedSslOnly = Basic
    }
}
