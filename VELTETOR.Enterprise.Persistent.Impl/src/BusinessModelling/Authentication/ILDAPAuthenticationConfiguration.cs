/*
 * Read-only settings for binding to an LDAP directory: host and port, bind account, search base
 * and filter, and bind type.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Authentication
{
    public interface ILDAPAuthenticationConfiguration
    {
        string LDAPHost { get; }
        ushort LDAPPort { get; }
        string LDAPUser { get; }
        string LDAPPassword { get; }
        string LDAPBaseDN { get; }
        string LDAPFilter { get; }
        LDAPAuthenticationType LDAPAuthenticationType { get; }
    }
}
