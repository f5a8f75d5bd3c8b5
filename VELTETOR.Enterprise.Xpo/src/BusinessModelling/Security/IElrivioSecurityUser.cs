using DevExpress.ExpressApp.Security;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling.Security
{
    /// <summary>
    /// Identity contract used by the security layer. The default members let implementers skip
    /// impersonation and layout reset.
    /// </summary>
    public interface IElrivioSecurityUser : ISecurityUser
    {
        int Id { get; }

        Guid Guid { get; }

        Guid? NotificationRecipientGuid { get; }

        bool NotificationAboutMyChangesEnabled { get; }

        SecurityAccountType AccountType { get; }

        ElrivioLanguage Language { get; }

        ElrivioRegionalFormat RegionalFormat { get; }
        string Name { get; }

#if NETFRAMEWORK
        // .NET Framework has no default interface members: implementers supply these.
        bool ResetLayoutOnStartup { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        UserImpersonation GetCurrentImpersonation();

        [EditorBrowsable(EditorBrowsableState.Never)]
        void SetCurrentUserImpersonation(UserImpersonation impersonation);
#else
        /// <summary>
        /// Default implementation, so no layout reset at startup unless an implementer overrides
        /// it.
        /// </summary>
        public bool ResetLayoutOnStartup => false;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UserImpersonation GetCurrentImpersonation()
        {
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetCurrentUserImpersonation(UserImpersonation impersonation)
        {

        }
#endif
    }
}
