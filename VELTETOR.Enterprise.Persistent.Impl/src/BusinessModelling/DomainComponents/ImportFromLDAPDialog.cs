/*
 * Drives a two-page wizard that reads users from an LDAP directory and maps them onto
 * PermissionPolicyUser records. The first page edits the connection settings. The class also
 * exposes these settings through ILDAPAuthenticationConfiguration, so it can be handed directly to
 * LDAPBrowser; LoadConfigurationProperties can prefill them from a stored configuration.
 * ExecuteNextAction moves to the second page and fills the LDAPUsers binding list, and
 * ExecuteBackAction returns to the first page and empties it.
 * SynchronizeLDAPUsersToPermissionPolicyUsers then finds or creates a user for each listed entry,
 * copies its data, and deactivates every LDAP-flagged user that is no longer listed.
 */
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Authentication;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.DirectoryServices.Protocols;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    /// <summary>
    /// Dialog to import users from LDAP.
    /// Must be not persistent.
    /// </summary>
    [TypeId("f74553b6-9039-4d82-a24c-fe7ab4ab0c2a")]
    [DomainComponent, RemoveXafView(RemoveViewType.All)]
    public class ImportFromLDAPDialog : BaseNonPersistentClass, ILDAPAuthenticationConfiguration
    {

        #region IsFirstPage

        /// <summary>
        /// Tracks which wizard page is shown. Hidden from the UI and starts as true.
        /// </summary>
        [Browsable(false)]
        public bool IsFirstPage
        {
            get
            {
                return isFirstPage;
            }
            set
            {
                SetPropertyValue(nameof(IsFirstPage), ref isFirstPage, value);
            }
        }

        private bool isFirstPage = true;
        #endregion

        #region LDAPHost
        [Size(LDAPHostPropertySize)]
        public string LDAPHost
        {
            get
            {
                return ldapHost;
            }
            set
            {
                SetPropertyValue(nameof(LDAPHost), ref ldapHost, value.TrimToNull());
            }
        }

        public const int LDAPHostPropertySize = 255;

        #endregion
        #region LDAPPort

        /// <summary>
        /// Defaults to 389, the standard LDAP port. The ushort type limits the value to 0–65535.
        /// </summary>
        public ushort LDAPPort
        {
            get
            {
                return ldapPort;
            }
            set
            {
                SetPropertyValue(nameof(LDAPPort), ref ldapPort, value);
            }
        }

        private ushort ldapPort = 389;

        #endregion
        #region LDAPBaseDN
        [Size(LDAPBaseDNPropertySize)]
        public string LDAPBaseDN
        {
            get
            {
                return ldapBaseDN;
            }
            set
            {
                SetPropertyValue(nameof(LDAPBaseDN), ref ldapBaseDN, value.TrimToNull());
            }
        }

        public const int LDAPBaseDNPropertySize = 2000;

        #endregion
        #region LDAPFilter
        [Size(LDAPFilterPropertySize)]
        public string LDAPFilter
        {
            get
            {
                return ldapFilter;
            }
            set
            {
                SetPropertyValue(nameof(LDAPFilter), ref ldapFilter, value.TrimToNull());
            }
        }

        public const int LDAPFilterPropertySize = 2000;

        #endregion
        #region LDAPUsername
        [Size(LDAPUsernamePropertySize)]
        public string LDAPUsername
        {
            get
            {
                return ldapUsername;
            }
            set
            {
                SetPropertyValue(nameof(LDAPUsername), ref ldapUsername, value.TrimToNull());
            }
        }

        public const int LDAPUsernamePropertySize = 255;

        #endregion
        #region LDAPPassword
        [Size(LDAPPasswordPropertySize)]
        [PasswordPropertyText(true)]
        public string LDAPPassword
        {
            get
            {
                return ldapPassword;
            }
            set
            {
                SetPropertyValue(nameof(LDAPPassword), ref ldapPassword, value.TrimToNull());
            }
        }

        public const int LDAPPasswordPropertySize = 255;

        #endregion
        #region LDAPAuthenticationType
        public LDAPAuthenticationType LDAPAuthenticationType
        {
            get
            {
                return ldapAuthenticationType;
            }
            set
            {
                SetPropertyValue(nameof(LDAPAuthenticationType), ref ldapAuthenticationType, value);
            }
        }

        #endregion
        #region Collections

        /// <summary>
        /// The list instance is created once and never replaced, so UI bindings stay attached while
        /// the methods below refill it in place.
        /// </summary>
        public BindingList<LDAPUser> LDAPUsers
        {
            get
            {
                return ldapUsers;
            }
        }

        #endregion

        public ImportFromLDAPDialog(Session session) : base(session)
        {

        }

        #region Logic

        /// <summary>
        /// Loads users from ldap by this instance's properties
        /// </summary>
        public void LoadUsersFromLDAP()
        {
            // List events are off while the list is cleared and refilled, so bound views don't
            // refresh for each item. The finally block turns events back on, and ResetBindings
            // sends a single reset, even when the load throws or returns early.
            try
            {
                LDAPUsers.RaiseListChangedEvents = false;
                LDAPUsers.Clear();

                // Without a host, no search runs and the list stays empty. The finally block still
                // refreshes the bound views.
                if (string.IsNullOrWhiteSpace(LDAPHost))
                {
                    return;
                }

                // The dialog itself is passed as the connection configuration, so the search uses
                // the field values currently entered.
                foreach (var user in GetLDAPUsers(this, LDAPBaseDN, LDAPFilter))
                {
                    LDAPUsers.Add(user);
                }
            }
            finally
            {
                LDAPUsers.RaiseListChangedEvents = true;
                LDAPUsers.ResetBindings();
            }


        }

        /// <summary>
        /// The browser is disposed as soon as FindUsers has returned its result.
        /// </summary>
        private IEnumerable<LDAPUser> GetLDAPUsers(ILDAPAuthenticationConfiguration authenticationConfiguration, string? baseDN, string? ldapFilter)
        {
            using (LDAPBrowser ldapBrowser = new LDAPBrowser(authenticationConfiguration))
            {
                return ldapBrowser.FindUsers(ElrivioSession, baseDN, ldapFilter);
            }
        }

        /// <summary>
        /// Works in the given session, or in the dialog's own session when none is given. Nothing
        /// here commits the changes.
        /// </summary>
        public void SynchronizeLDAPUsersToPermissionPolicyUsers(IElrivioSession? session = null)
        {
            var locSession = session ?? ElrivioSession;

            List<PermissionPolicyUser> users = new List<PermissionPolicyUser>();

            // Entries with a blank user name are skipped, so they neither create users nor keep
            // existing LDAP users active.
            foreach (var ldapUser in LDAPUsers.Where(i => !string.IsNullOrWhiteSpace(i.UserName)))
            {
                PermissionPolicyUser user = FindOrCreateUser(locSession, ldapUser);

                user.SynchronizeWithLDAPUserCore(ldapUser);
                // Collected for the deactivation query after the loop. That query sets IsActive to
                // false on every IsLDAPUser user not in this list, so an empty LDAPUsers list
                // deactivates all of them.
                users.Add(user);
            }

            (from i in new ElrivioXPQuery<PermissionPolicyUser>(locSession)
             where i.IsLDAPUser
             select i)
             .Except(users)
             .ForEach(i => i.IsActive = false);

        }

        /// <summary>
        /// Tries four keys in turn and stops at the first hit: UserName, then UserPrincipalName
        /// when it is set, then LDAPUid against the object GUID text, then LDAPUid against the
        /// distinguished name. Example: an account whose sAMAccountName and UPN were both changed
        /// misses the first two lookups but is still found by its GUID.
        /// </summary>
        private PermissionPolicyUser FindOrCreateUser(IElrivioSession session, LDAPUser ldapUser)
        {
            var user = session.FindObjectInTransaction((PermissionPolicyUser i) => i.UserName == ldapUser.UserName, ldapUser.UserName);

            if (user == null && !string.IsNullOrEmpty(ldapUser.UserPrincipalName))
            {
                user = session.FindObjectInTransaction((PermissionPolicyUser i) => i.UserPrincipalName == ldapUser.UserPrincipalName, ldapUser.UserPrincipalName);
            }

            if (user == null && ldapUser.ActiveDirectoryObjectGuid != null)
            {
                // Guid.ToString produces the 36-character hyphenated form, which must match the
                // way LDAPUid was stored for this lookup to hit.
                string ldapUid = ldapUser.ActiveDirectoryObjectGuid.ToString()!;
                user = session.FindObjectInTransaction((PermissionPolicyUser i) => i.LDAPUid == ldapUid, ldapUid);
            }

            if (user == null)
            {
                user = session.FindObjectInTransaction((PermissionPolicyUser i) => i.LDAPUid == ldapUser.DistinguishedName, ldapUser.DistinguishedName);
            }

            if (user == null)
            {
                // New users take their type from the dialog's unit-of-work factory. They receive
                // only the LDAP user name and start inactive; the caller's synchronization step
                // fills the other fields.
                user = session.CreateNewObject(((IElrivioSession)ObjectSpace.ElrivioUnitOfWork).UnitOfWorkFactory.UserType) as PermissionPolicyUser;
                user.UserName = ldapUser.UserName;
                user.IsActive = false;
            }

            return user;
        }

        /// <summary>
        /// The configuration must also implement ILDAPAuthenticationConfiguration, or the casts for
        /// user name and password throw InvalidCastException. Values go through the property
        /// setters, so strings are trimmed.
        /// </summary>
        public void LoadConfigurationProperties(IAuthenticationConfiguration configuration)
        {
            LDAPHost = configuration.LDAPHost;
            LDAPPort = configuration.LDAPPort;
            LDAPBaseDN = configuration.LDAPBaseDN;
            LDAPFilter = configuration.LDAPFilter;
            LDAPUsername = ((ILDAPAuthenticationConfiguration)configuration).LDAPUser;
            LDAPPassword = ((ILDAPAuthenticationConfiguration)configuration).LDAPPassword;
            LDAPAuthenticationType = configuration.LDAPAuthenticationType;
        }

        /// <summary>
        /// Returns to the first page and empties the list, using the same event suppression and
        /// single reset as LoadUsersFromLDAP.
        /// </summary>
        public void ExecuteBackAction()
        {
            try
            {
                IsFirstPage = true;
                LDAPUsers.RaiseListChangedEvents = false;
                LDAPUsers.Clear();
            }
            finally
            {
                LDAPUsers.RaiseListChangedEvents = true;
                LDAPUsers.ResetBindings();
            }
        }

        public void ExecuteNextAction()
        {
            // The page flag changes before loading, so the second page is shown even if the LDAP
            // load throws.
            IsFirstPage = false;
            LoadUsersFromLDAP();
        }

        #endregion

        #region ILDAPAuthenticationConfiguration

        /// <summary>
        /// These explicit interface members map the dialog's properties one to one. The only
        /// difference is that LDAPUsername is exposed under the interface name LDAPUser.
        /// </summary>
        LDAPAuthenticationType ILDAPAuthenticationConfiguration.LDAPAuthenticationType
        {
            get
            {
                return this.LDAPAuthenticationType;
            }
        }

        string ILDAPAuthenticationConfiguration.LDAPHost
        {
            get
            {
                return LDAPHost;
            }
        }

        ushort ILDAPAuthenticationConfiguration.LDAPPort
        {
            get
            {
                return LDAPPort;
            }
        }

        string ILDAPAuthenticationConfiguration.LDAPUser
        {
            get
            {
                return LDAPUsername;
            }
        }

        string ILDAPAuthenticationConfiguration.LDAPPassword
        {
            get
            {
                return LDAPPassword;
            }
        }

        string ILDAPAuthenticationConfiguration.LDAPBaseDN
        {
            get
            {
                return LDAPBaseDN;
            }
        }

        string ILDAPAuthenticationConfiguration.LDAPFilter
        {
            get
            {
                return LDAPFilter;
            }
        }

        #endregion

        #region ![Private fields]

        private readonly BindingList<LDAPUser> ldapUsers = new BindingList<LDAPUser>();
        private string ldapHost;
        private string ldapBaseDN;
        private string ldapFilter;
        private string ldapUsername;
        private string ldapPassword;
        private LDAPAuthenticationType ldapAuthenticationType;
        #endregion
    }
}
