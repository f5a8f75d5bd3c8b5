/*
 * Pairs the original user with the user being impersonated; both are set once in the constructor,
 * with no null checks, and are read-only afterward.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Security
{
    public class UserImpersonation
    {
        public SecurityUserInMemory UserToImpersonate
        {
            get;
        }

        public SecurityUserInMemory OriginalUser
        {
            get;
        }

        public UserImpersonation(SecurityUserInMemory originalUser, SecurityUserInMemory userToImpersonate)
        {
            OriginalUser = originalUser;
            UserToImpersonate = userToImpersonate;
        }
    }
}
