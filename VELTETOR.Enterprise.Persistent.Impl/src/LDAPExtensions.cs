using VELTETOR.Enterprise.BusinessModelling;
using System.DirectoryServices.Protocols;

namespace VELTETOR.Enterprise;
// Keep numbers synchronized for both LDAPAuthenticationType and AuthType
public static class LDAPExtensions {
    public static AuthType ConvertToAuthType(this LDAPAuthenticationType ldapAuthenticationType)
    {   //Both enums has exactly same numerical values
        // A plain cast keeps the number, not the name, so any value added to one enum needs the
        // same number in the other.
        return (AuthType)ldapAuthenticationType;
    }
    public static LDAPAuthenticationType ConvertToLDAPAuthenticationType(this AuthType authType) {
        // Reverse of the cast above; a number missing from LDAPAuthenticationType passes through
        // as an unnamed value.
        return (LDAPAuthenticationType)authType;
    }
}
