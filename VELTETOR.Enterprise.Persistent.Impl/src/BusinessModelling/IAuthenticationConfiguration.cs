/*
 * Authentication settings contract that extends the LDAP configuration with switches for LDAP
 * logon, automatic user creation and user synchronization, LDAP connection and login details, JWT
 * issuer and key settings, and single sign-on in XAF; it also redeclares the LDAP authentication
 * type with new.
 */
using VELTETOR.Enterprise.BusinessModelling.Authentication;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IAuthenticationConfiguration : ILDAPAuthenticationConfiguration
    {
        bool CreateUserAutomaticallyOnLDAPLogon { get; set; }

        bool IsLDAPAuthenticationEnabled { get; set; }

        bool IsLDAPUsersSynchronizationEnabled { get; set; }

        string JwtAutomaticKeyDeletionCriteria { get; set; }

        bool JwtDeleteKeysOnUserPasswordChange { get; set; }

        string JwtIssuer { get; set; }

        string JwtKey { get; set; }

        string LDAPBaseDN { get; set; }

        string LDAPDomainName { get; set; }

        string LDAPFilter { get; set; }

        string LDAPHost { get; set; }

        string LDAPLoginPassword { get; set; }

        string LDAPLoginUser { get; set; }

        /// <summary>
        /// A ushort holds the port, so it is limited to 0 to 65535.
        /// </summary>
        ushort LDAPPort { get; set; }

        /// <summary>
        /// Hides the LDAPAuthenticationType property of the ILDAPAuthenticationConfiguration interface.
        /// </summary>
        new LDAPAuthenticationType LDAPAuthenticationType { get; set; }

        bool UseSSOLogonInXAF { get; set; }
    }
}
