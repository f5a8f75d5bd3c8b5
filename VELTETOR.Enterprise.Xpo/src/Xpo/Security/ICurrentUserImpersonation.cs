using VELTETOR.Enterprise.BusinessModelling.Security;

namespace VELTETOR.Enterprise.Xpo.Security
{
    /// <summary>
    /// Service to wrap/unwrap security user object for given type.
    /// </summary>
    public interface ICurrentUserImpersonation
    {
        /// <summary>
        /// Impersonate <paramref name="user"/>.
        /// </summary>
        /// <param name="user"><see cref="IElrivioSecurityUser"/> instance to impersonate.</param>
        void Impersonate(IElrivioSecurityUser user);
    }
}
