/*
 * Bit flags matching the Active Directory userAccountControl attribute. A value read from the
 * directory is tested flag by flag with a bitwise AND or HasFlag. For example, 0x0202 is
 * NORMAL_ACCOUNT plus ACCOUNTDISABLE, which is a disabled normal account.
 */
using System;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling.General;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP
{
    [Flags]
    public enum LDAPUserAccountControl : long
    {
        SCRIPT = 0x0001,
        ACCOUNTDISABLE = 0x0002,

        /// <summary>
        /// Bit 0x0004 has no member, so if it is set in a read value it shows up only as an unnamed
        /// remainder.
        /// </summary>
        HOMEDIR_REQUIRED = 0x0008,
        LOCKOUT = 0x0010,
        PASSWD_NOTREQD = 0x0020,
        PASSWD_CANT_CHANGE = 0x0040,
        ENCRYPTED_TEXT_PWD_ALLOWED = 0x0080,

        TEMP_DUPLICATE_ACCOUNT = 0x0100,
        NORMAL_ACCOUNT = 0x0200,
        INTERDOMAIN_TRUST_ACCOUNT = 0x0800,

        WORKSTATION_TRUST_ACCOUNT = 0x1000,
        SERVER_TRUST_ACCOUNT = 0x2000,
        /// <summary>
        /// The values jump from 0x2000 to 0x10000, so bits 0x4000 and 0x8000 have no name here.
        /// </summary>
        DONT_EXPIRE_PASSWORD = 0x10000,
        MNS_LOGON_ACCOUNT = 0x20000,
        SMARTCARD_REQUIRED = 0x40000,
        TRUSTED_FOR_DELEGATION = 0x80000,
        NOT_DELEGATED = 0x100000,
        USE_DES_KEY_ONLY = 0x200000,
        DONT_REQ_PREAUTH = 0x400000,
        PASSWORD_EXPIRED = 0x800000,
        TRUSTED_TO_AUTH_FOR_DELEGATION = 0x1000000,
        PARTIAL_SECRETS_ACCOUNT = 0x04000000
    }
}
