/*
 * Authenticates a logon against an LDAP directory or against locally stored passwords, as an XAF
 * security authentication component. Authenticate first asks overridable hooks for a pre-loaded
 * user. Otherwise FindUser resolves the account in this order: the three reserved names by local
 * lookup, then an LDAP directory search that can create or synchronize the local user, then a
 * local lookup of non-LDAP users. AuthenticateUser then checks credentials according to the user's
 * IsLDAPUser flag, and afterwards runs account-type, password-policy and custom checks. The logon
 * parameters object is shared state: SetLogonParameters replaces it and
 * ClearSecuredLogonParameters blanks its password.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System.Security.Principal;
using System.DirectoryServices.Protocols;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Localization;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.DC;
using System;
using System.Net;
using DevExpress.Utils;
using DevExpress.Persistent.Base.Security;
using System.Text;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication
{
    [ToolboxItem(true)]
    [ToolboxTabName("DX.24.2: XAF Security")]
    public class ElrivioAuthentication : AuthenticationBase, IElrivioAuthentication, IAuthenticationStandard
    {
        /// <summary>
        /// Supplies the current Windows identity for SSO autologin. It stays null unless the
        /// constructor received a resolver, and AuthenticateLDAP skips autologin whenever it is
        /// null.
        /// </summary>
        protected Func<System.Security.Principal.IIdentity> IdentityProvider { get; set; }

        /// <summary>
        /// Maps the configured LDAP domain name to the domain of the current identity. Autologin
        /// succeeds only when the returned name equals the configured LDAPDomainName exactly.
        /// </summary>
        protected Func<string, string> DomainNameForDirectoryContextProvider { get; set; }

        /// <summary>
        /// Backing field for UserType. EnsureLDAPUser instantiates this type when it creates users,
        /// and GetBusinessClasses reports it.
        /// </summary>
        private Type userType;
        protected ILogger Logger { get; }

        [Category("Behavior")]
        public bool CreateUserAutomatically { get; set; }

        /// <summary>
        /// Both SSO delegates are set only when a resolver is given. Without one, AuthenticateLDAP
        /// never tries autologin and always binds with the typed password.
        /// </summary>
        public ElrivioAuthentication(SsoIdentityResolver ssoIdentityResolver = null)
        {
            Logger = ElrivioLogger.Get(this);
            ElrivioLogonParameters = new ElrivioLogonParameters();

            if (ssoIdentityResolver != null)
            {
                IdentityProvider = ssoIdentityResolver.GetIdentity;
                DomainNameForDirectoryContextProvider = ssoIdentityResolver.GetDomainNameForDirectoryContext;
            }
        }

        public override bool IsLogoffEnabled => true;

        /// <summary>
        /// Returning false also satisfies the first clause of the autologin condition in
        /// AuthenticateLDAP.
        /// </summary>
        public override bool AskLogonParametersViaUI => false;

        [Category("Behavior")]
        public override System.Type UserType {
            get {
                return userType;
            }
            set {
                userType = value;
                // The setter rejects any type not implementing IElrivioPermissionPolicyUser, and null
                // is allowed. The type is still assigned before the check throws.
                if (userType != null && !typeof(IElrivioPermissionPolicyUser).IsAssignableFrom(userType))
                {
                    throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_SecurityExtras_CustomAuthentication_AuthenticationCombined_UserType_TypeNotSupported, userType));
                }
            }
        }

        /// <summary>
        /// Exposes the same object as the typed property below, so XAF and this class always read
        /// and write one shared parameters instance.
        /// </summary>
        [Browsable(false)]
        public override object LogonParameters => ElrivioLogonParameters;

        public ElrivioLogonParameters ElrivioLogonParameters { get; protected set; }

        public static bool UseActiveDirectoryAuthentication { get; set; }

        /// <summary>
        /// Hook for subclasses that have already resolved the user. Returning a user skips
        /// FindUser. Returning true for skipAuthenticationCheck also skips every credential and
        /// policy check in AuthenticateUser. The default returns no user and requires the check.
        /// </summary>
        protected virtual (PermissionPolicyUser preLoadedUser, bool skipAuthenticationCheck) GetPreLoadedLogonInfo()
        {
            return (null, false);
        }

        /// <summary>
        /// Called first from ClearSecuredLogonParameters, so a subclass can drop its cached
        /// pre-loaded user together with the password.
        /// </summary>
        protected virtual void ClearPreLoadedLogonInfo()
        {
        }

        /// <summary>
        /// Sealed, so subclasses customize through the hooks and the virtual steps instead. The
        /// object space must implement the extended object space interface, and the helper throws
        /// otherwise. The returned user object becomes the logged-on user.
        /// </summary>
        public sealed override object Authenticate(IObjectSpace objectSpace)
        {
            IElrivioObjectSpace elrivioObjectSpace = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
            // Read once here and passed to every later step, so one logon uses a single consistent
            // configuration.
            var authenticationConfiguration = elrivioObjectSpace.ElrivioUnitOfWork.GetAuthenticationConfiguration();


            var logonInfo = this.GetPreLoadedLogonInfo();

            // Brings the pre-loaded user into this object space, so later property changes and
            // commits go through it.
            var user = objectSpace.GetObject(logonInfo.preLoadedUser);
            SearchUserResult searchResultInfo = null;
            if (user == null)
            {
                searchResultInfo = FindUser(elrivioObjectSpace, this.ElrivioLogonParameters, authenticationConfiguration);
                user = searchResultInfo.User;
            }
            if (user == null)
            {
                throw new AuthenticationException(this.ElrivioLogonParameters.UserName);
            }
            // Applies only when FindUser ran, the user is flagged as LDAP, and the search recorded
            // a non-blank error. In that case the recorded message is reported and no bind is
            // attempted.
            if (user != null && user.IsLDAPUser && searchResultInfo != null && searchResultInfo.IsLDAPError &&
                !string.IsNullOrWhiteSpace(searchResultInfo.LDAPSearchErrorMessage))
            {
                // ReSharper disable once NotResolvedInText
                throw new AuthenticationException(this.ElrivioLogonParameters.UserName, searchResultInfo.LDAPSearchErrorMessage);
            }
            if (!logonInfo.skipAuthenticationCheck)
            {
                // When the credentials have been validated automatically before (through login screen) the user object didn't need to be reloaded and validated with the logon parameters
                this.AuthenticateUser(elrivioObjectSpace, authenticationConfiguration, ElrivioLogonParameters, user);
            }

            if (user == null)
            {
                this.ClearSecuredLogonParameters();
                throw new AuthenticationException(this.ElrivioLogonParameters.UserName);
            }
            return user;
        }

        /// <summary>
        /// Reads the name from the logon parameters property rather than from the logonParameters
        /// argument. The order matters. Reserved names resolve locally before any directory access,
        /// so those accounts work without LDAP. The final lookup excludes LDAP users, so a
        /// directory account whose LDAP search failed is not matched by name. The result carries
        /// the user, the directory entry and any LDAP error message.
        /// </summary>
        protected virtual SearchUserResult FindUser(IElrivioObjectSpace elrivioObjectSpace, IAuthenticationStandardLogonParameters logonParameters, IAuthenticationConfiguration authenticationConfiguration)
        {
            SearchUserResult result = new SearchUserResult();

            PermissionPolicyUser user = null;
            // An exact, case-sensitive comparison: "Admin" does not take this path, although the
            // final local lookup can still match it as a non-LDAP user.
            if (ElrivioLogonParameters.UserName == "system" || ElrivioLogonParameters.UserName == "sysadmin" || ElrivioLogonParameters.UserName == "admin")
            {
                user = FindUserByUsername(elrivioObjectSpace, ElrivioLogonParameters.UserName);
            }

            if (user == null && authenticationConfiguration.IsLDAPAuthenticationEnabled)
            {
                LDAPUser ldapUser = null;
                if (user == null && ElrivioLogonParameters.UserName != null)
                {
                    try
                    {
                        // No domain is passed, so the search relies on the configured base DN and
                        // filter alone.
                        ldapUser = FindLDAPUser(elrivioObjectSpace, authenticationConfiguration, null, ElrivioLogonParameters.UserName);
                    }
                    catch (Exception ex)
                    {
                        // Errors are sorted by message text. An LdapException with the
                        // invalid-credential text means the search credentials from the
                        // configuration were rejected. A "not operational" message from any
                        // exception type means the server is unreachable. Anything else gets a
                        // generic failure message. Each case stores its error on the result and
                        // logs it, and nothing is rethrown.
                        if (ex is LdapException && ex.Message.Contains("The supplied credential is invalid."))
                        {
                            result.SetLDAPError(
                                LocalizationResource.AuthenticationCombined_LDAP_InvalidCredentials
                            ); Logger.LogWarning(ElrivioLogSections.SECURITY, ex,
                                "Invalid credentials for LDAP authentication in ApplicationSetup!");
                        }
                        else if (ex.Message.Contains("The server is not operational"))
                        {
                            result.SetLDAPError(LocalizationResource.AuthenticationCombined_LDAP_ServerNotOperational);
                            Logger.LogWarning(ElrivioLogSections.SECURITY, ex,
                                LocalizationResource.AuthenticationCombined_LDAP_ServerNotOperational);
                        }
                        else
                        {
                            result.SetLDAPError(LocalizationResource
                                .AuthenticationCombined_AuthenticateLDAP_FailedToAuthenticate);
                            Logger.LogWarning(ElrivioLogSections.SECURITY, ex,
                                LocalizationResource.AuthenticationCombined_AuthenticateLDAP_FailedToAuthenticate);
                        }
                    }
                }

                // This also logs when the search failed with an error above, because ldapUser is
                // still null then.
                if (ldapUser == null)
                {
                    Logger.LogWarning(ElrivioLogSections.SECURITY, $"User '{ElrivioLogonParameters?.UserName}' is not found in LDAP by given identifier");
                }

                if (ldapUser != null)
                {
                    if (Logger.IsEnabled(LogLevel.Debug))
                        Logger.LogDebug(ElrivioLogSections.SECURITY, $"Ensuring the existence of user '{ElrivioLogonParameters?.UserName}' in the database.");
                    // Can return null when no local record exists and automatic creation is off.
                    // In that case the final local lookup below runs.
                    user = EnsureLDAPUser(elrivioObjectSpace, authenticationConfiguration, ldapUser);
                }

                result.LDAPUser = ldapUser;
            }

            if (user == null && ElrivioLogonParameters.UserName != null)
            {
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug(ElrivioLogSections.SECURITY, $"Last attempt to obtain the user '{ElrivioLogonParameters?.UserName}'. Looking up for the user in the database.");
                // LDAP-flagged users are excluded here, so only local-password accounts can be
                // found by this fallback.
                user = FindUserByUsername(elrivioObjectSpace, ElrivioLogonParameters.UserName, excludeLdapUsers: true);
            }

            result.User = user;

            return result;
        }

        /// <summary>
        /// Matches case-insensitively on either UserName or UserPrincipalName by lowering both
        /// sides. For example, "Admin" becomes "admin" and matches a stored "ADMIN". A null name
        /// becomes an empty string. The query has no ordering, so with several matches
        /// FirstOrDefault takes whichever row comes first.
        /// </summary>
        protected PermissionPolicyUser FindUserByUsername(IElrivioObjectSpace objectSpace, string username, bool excludeLdapUsers = false)
        {
            username = username?.ToLowerInvariant() ?? string.Empty;

            var iq = objectSpace.ElrivioSession.Query<PermissionPolicyUser>()
                .Where(i => i.UserName.ToLower() == username ||
                            i.UserPrincipalName.ToLower() == username);

            if (excludeLdapUsers)
            {
                iq = iq.Where(i => (i.IsLDAPUser == false));
            }

            return iq.FirstOrDefault();
        }

        /// <summary>
        /// The browser is disposed when the method returns, because of the using declaration.
        /// </summary>
        protected LDAPUser FindLDAPUser(IElrivioObjectSpace objectSpace, IAuthenticationConfiguration authenticationConfiguration, string domain, string username)
        {
            using LDAPBrowser ldapbrowser = new LDAPBrowser(authenticationConfiguration);
            return ldapbrowser.FindUser(objectSpace.ElrivioUnitOfWork, authenticationConfiguration.LDAPBaseDN, domain, username, authenticationConfiguration.LDAPFilter);
        }

        /// <summary>
        /// Returns null when no local user exists and automatic creation is off. Otherwise it
        /// creates a UserType instance named after the directory user when needed, copies the
        /// directory attributes in, and commits only when the user is new or a property changed. A
        /// repeated logon of an unchanged user therefore writes nothing. The lookup includes LDAP
        /// users, so an existing synchronized record is reused.
        /// </summary>
        protected PermissionPolicyUser EnsureLDAPUser(IElrivioObjectSpace objectSpace, IAuthenticationConfiguration authenticationConfiguration, LDAPUser ldapUser)
        {
            var user = FindUserByUsername(objectSpace, ldapUser.UserName);
            if (user == null && !authenticationConfiguration.CreateUserAutomaticallyOnLDAPLogon)
            {
                return user;
            }
            bool hasChanges = false;

            if (user == null && authenticationConfiguration.CreateUserAutomaticallyOnLDAPLogon)
            {
                // UserType must be set and derive from PermissionPolicyUser for this cast to yield
                // an object.
                user = objectSpace.CreateObject(UserType) as PermissionPolicyUser; 

                user.UserName = ldapUser.UserName;

                hasChanges = true;
            }
            user.SynchronizeWithLDAPUserCore(ldapUser);
            if (user.AnyPropertyChanged())
            {
                hasChanges = true;
            }
            if (hasChanges)
            {
                objectSpace.CommitChanges();
            }

            return user;
        }

        /// <summary>
        /// Optional final check in AuthenticateUser. It runs with the user after all built-in
        /// validation and can stop the logon by throwing.
        /// </summary>
        public Action<object> CustomAdditionalUserValidationOnLogon { get; set; }

        /// <summary>
        /// System-user accounts pass the credential check but are then refused with a user-facing
        /// validation exception.
        /// </summary>
        protected virtual void ValidateSystemUserAccount(PermissionPolicyUser user)
        {
            if (user.AccountType == SecurityAccountType.SystemUser)
                throw ModelValidationException.User(
                    LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_SecurityExtras_CustomAuthentication_AuthenticationCombined_AuthenticateStandard_Message);
        }

        /// <summary>
        /// Checks the entered password against the password policy, not against the stored hash. A
        /// violation does not fail the logon. It sets ChangePasswordOnFirstLogon and commits
        /// through the user's own unit of work, with hooks on either side. A missing creation date
        /// is passed as DateTime.MinValue.
        /// </summary>
        protected virtual void ValidateUserPassword(PermissionPolicyUser user)
        {
            var configuration = user.ElrivioSession.GetPasswordConfiguration();
            var passwordValidationResult = ElrivioPasswordValidator.Validate(user, 
                this.ElrivioLogonParameters.Password,
                user.PasswordDateCreated ?? DateTime.MinValue
            );

            if (passwordValidationResult.Count == 0)
            {
                return;
            }

            OnPasswordValidationErrorBeforeSetChangePasswordOnFirstLogon();

            user.ChangePasswordOnFirstLogon = true;
            user.ElrivioUnitOfWork.ObjectSpace.CommitChanges();

            OnPasswordValidationErrorAfterSetChangePasswordOnFirstLogon();
        }

        protected virtual void OnPasswordValidationErrorBeforeSetChangePasswordOnFirstLogon()
        {
        }

        protected virtual void OnPasswordValidationErrorAfterSetChangePasswordOnFirstLogon()
        {
        }

        /// <summary>
        /// Dispatches on the stored IsLDAPUser flag, not on how FindUser found the user. Both
        /// branches throw on bad credentials, so the validations after them run only for verified
        /// users, in this order: system-account refusal, password policy, then the custom delegate.
        /// </summary>
        protected virtual void AuthenticateUser(IElrivioObjectSpace elrivioObjectSpace, IAuthenticationConfiguration authenticationConfiguration, IAuthenticationStandardLogonParameters logonParameters, PermissionPolicyUser user)
        {
            if (user.IsLDAPUser)
            {
                Logger.LogDebug(ElrivioLogSections.SECURITY,
                    $"Authenticating LDAP user '{user.UserName}'.");

                AuthenticateLDAP(elrivioObjectSpace, authenticationConfiguration, ElrivioLogonParameters, user);

                Logger.LogDebug(ElrivioLogSections.SECURITY,
                    $"LDAP user '{user.UserName}' successfully authenticated.");
            }
            else
            {
                Logger.LogDebug(ElrivioLogSections.SECURITY,
                    $"Authenticating user '{user.UserName}'.");

                AuthenticateStandard(elrivioObjectSpace, authenticationConfiguration, ElrivioLogonParameters, user);

                Logger.LogDebug(ElrivioLogSections.SECURITY,
                    $"User '{user.UserName}' successfully authenticated.");
            }

            ValidateSystemUserAccount(user);
            ValidateUserPassword(user);

            if (user != null && CustomAdditionalUserValidationOnLogon != null)
            {
                CustomAdditionalUserValidationOnLogon(user);
            }
        }

        /// <summary>
        /// Autologin is tried only when no password was typed and both SSO delegates exist. It
        /// succeeds when the identity's sAMAccountName equals UserName exactly ("Admin" differs
        /// from "admin"), the resolved domain equals the configured one, and the identity is
        /// authenticated. If autologin fails or throws, the failure is logged and the method falls
        /// through to direct binds.
        /// </summary>
        protected virtual void AuthenticateLDAP(IElrivioObjectSpace elrivioObjectSpace, IAuthenticationConfiguration authenticationConfiguration, IAuthenticationStandardLogonParameters logonParameters, PermissionPolicyUser user)
        {
            var authenticationIsSuccessfulWithAutologin = false;
            // Try to use ActiveDirectory autologin if username and domain match identity
            if (!AskLogonParametersViaUI && string.IsNullOrEmpty(logonParameters.Password) &&
                IdentityProvider != null && DomainNameForDirectoryContextProvider != null)
            {
                try
                {
                    var domainName = DomainNameForDirectoryContextProvider(authenticationConfiguration.LDAPDomainName);
                    var identity = IdentityProvider();
                    var sAMAccountName = CustomAuthenticationHelper.ExtractDomainAndsAMAccountName(identity).sAMAccountName;
                    var usernameIsEqualToIdentity = sAMAccountName == user.UserName;
                    var domainNameIsConfigured = authenticationConfiguration.LDAPDomainName == domainName;
                    var isAuthenticated = identity?.IsAuthenticated ?? false;

                    Logger.LogDebug(ElrivioLogSections.SECURITY, $"SSO autologin for sAMAccountName {sAMAccountName}, domain {domainName}. Identity.IsAuthenticated={isAuthenticated}.");

                    if (usernameIsEqualToIdentity && domainNameIsConfigured && isAuthenticated)
                    {
                        authenticationIsSuccessfulWithAutologin = true;
                    }
                    else
                    {
                        // The diagnostic text is built only when warnings are logged, which avoids
                        // string work otherwise.
                        if (Logger.IsEnabled(LogLevel.Warning))
                        {
                            StringBuilder sb = new StringBuilder("LDAP Autologin authentication failed: ");
                            if (!usernameIsEqualToIdentity)
                            {
                                sb.AppendLine($"The username '{user.UserName}' differs to sAMAccountName '{sAMAccountName}'.");
                            }
                            if (!domainNameIsConfigured)
                            {
                                sb.AppendLine($"The domain name '{domainName}' differs to the configuration domain name '{authenticationConfiguration.LDAPDomainName}'.");
                            }
                            if (!isAuthenticated)
                            {
                                sb.AppendLine($"The user '{user.UserName}' is not authenticated.");
                            }
                            Logger.LogWarning(ElrivioLogSections.SECURITY, sb.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(ElrivioLogSections.SECURITY, ex, $"LDAP authentication failed");
                }


            }

            // Binds first to the configured host and port, then to the domain name alone. The
            // outer catch also catches the AuthenticationException thrown below, together with any
            // connection error, and replaces it with a new one carrying the same generic message.
            // After a failed autologin, the typed password is empty, so both binds return false
            // and the logon fails.
            try
            {
                // If autologin failed try to authenticate directly
                if (!authenticationIsSuccessfulWithAutologin)
                {
                    // The configured port is cast to int because LdapDirectoryIdentifier takes an
                    // int port.
                    authenticationIsSuccessfulWithAutologin = LdapLogon(new LdapDirectoryIdentifier(authenticationConfiguration.LDAPHost, (int)authenticationConfiguration.LDAPPort), authenticationConfiguration, logonParameters, user);

                    if (!authenticationIsSuccessfulWithAutologin)
                    {
                        authenticationIsSuccessfulWithAutologin = LdapLogon(new LdapDirectoryIdentifier(authenticationConfiguration.LDAPDomainName), authenticationConfiguration, logonParameters, user);
                    }
                    if (!authenticationIsSuccessfulWithAutologin)
                    {
                        Logger.LogWarning(ElrivioLogSections.SECURITY,
                            "LDAP authentication failed, invalid credentials for user " + user.UserName + ".");
                        throw new AuthenticationException(logonParameters.UserName,
                            LocalizationResource.AuthenticationCombined_AuthenticateLDAP_FailedToAuthenticate);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ElrivioLogSections.SECURITY, ex, $"LDAP authentication failed");
                throw new AuthenticationException(logonParameters.UserName,
                    LocalizationResource.AuthenticationCombined_AuthenticateLDAP_FailedToAuthenticate);
            }
        }

        
        /// <summary>
        /// Tries up to three bind names in order: UserName, UserPrincipalName, then the stored
        /// LDAPUid DN. Blank names are skipped, and the method stops at the first successful bind.
        /// Each try opens its own connection, so a wrong password costs up to three binds per
        /// endpoint, or six across both endpoints in AuthenticateLDAP.
        /// </summary>
        private bool LdapLogon(LdapDirectoryIdentifier ldapDirectoryIdentifier, IAuthenticationConfiguration authenticationConfiguration, IAuthenticationStandardLogonParameters logonParameters, PermissionPolicyUser user)
        {
            bool valid = false;

            if (valid == false && !string.IsNullOrWhiteSpace(user.UserName))
            {
                Logger.LogDebug(ElrivioLogSections.SECURITY, "LDAP logon for user " + user.UserName + " using UserName");
                valid = this.LdapLogonCore(ldapDirectoryIdentifier, authenticationConfiguration, user.UserName, logonParameters.Password);
            }
            if (valid == false && !string.IsNullOrWhiteSpace(user.UserPrincipalName))
            {
                Logger.LogDebug(ElrivioLogSections.SECURITY, "LDAP logon for user " + user.UserName + " using UserPrincipalName");
                valid = this.LdapLogonCore(ldapDirectoryIdentifier, authenticationConfiguration, user.UserPrincipalName, logonParameters.Password);
            }
            if (valid == false && !string.IsNullOrWhiteSpace(user.LDAPUid))
            {
                Logger.LogDebug(ElrivioLogSections.SECURITY, "LDAP logon for user " + user.UserName + " using LDAPUid (User DN)");
                valid = this.LdapLogonCore(ldapDirectoryIdentifier, authenticationConfiguration, user.LDAPUid, logonParameters.Password);
            }
            return valid;
        }

        /// <summary>
        /// An empty password is refused before connecting, because under the LDAP standard a simple
        /// bind with a name and an empty password is an unauthenticated bind that servers may
        /// accept.
        /// </summary>
        private bool LdapLogonCore(LdapDirectoryIdentifier ldapDirectoryIdentifier, IAuthenticationConfiguration authenticationConfiguration, string username, string password, TimeSpan? timeout = default)
        {
            var result = false;

            if (string.IsNullOrEmpty(password))
            {
                Logger.LogWarning(ElrivioLogSections.SECURITY, $"LDAP logon failed for {username}: no password given.");
                return false;
            }

            // The configured authentication type applies to every bind. Without an explicit
            // timeout, each connection waits at most 30 seconds.
            var authType = authenticationConfiguration.LDAPAuthenticationType.ConvertToAuthType();
            if (!timeout.HasValue)
                timeout = TimeSpan.FromSeconds(30);

            try
            {
                using (var connection = new LdapConnection(ldapDirectoryIdentifier) { AuthType = authType, Timeout = timeout.Value })
                {
                    // Forces LDAP protocol version 3 for the bind.
                    connection.SessionOptions.ProtocolVersion = 3;
                    connection.Credential = new NetworkCredential(username, password);
                    // Bind throws when the credentials are rejected, so reaching the next line
                    // means they are valid. The connection is discarded right after.
                    connection.Bind();
                    result = true;
                }
            }
            catch (Exception err)
            {
                // Every failure becomes false, so the caller can try the next name or endpoint.
                // For LdapException, the server's own error text is added to the log entry.
                var log = new StringBuilder();
                log.AppendLine($"LDAP logon failed for {username}.");
                if (err is LdapException castErr)
                {
                    log.AppendLine($"Server Error Message: {castErr.ServerErrorMessage}");
                }
                Logger.LogWarning(ElrivioLogSections.SECURITY, log.ToString(), err);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Enforces a temporary lockout after MaxAttemptCount wrong passwords. A zero lockdown
        /// duration becomes 15 seconds. A zero reset interval becomes TimeSpan.MaxValue, so
        /// failures never age out. Negative settings are made positive. Example: max 3, reset 10
        /// minutes, lockdown 5 minutes. Failures at 0, 2 and 4 minutes give counts 1, 2 and 3, and
        /// the third sets FailedLoginLockDate. Any attempt in the next 5 minutes is refused with
        /// the remaining time, even with the correct password.
        /// </summary>
        protected virtual void AuthenticateStandard(IElrivioObjectSpace elrivioObjectSpace, IAuthenticationConfiguration authenticationConfiguration, IAuthenticationStandardLogonParameters logonParameters, PermissionPolicyUser user)
        {
            var passwordConfiguration = elrivioObjectSpace.ElrivioSession.GetPasswordConfiguration();
            var currentTime = DateTimeProvider.Now;
            var lockDownDuration = passwordConfiguration.LockDownDurationAsTimeSpan() == TimeSpan.Zero
                ? TimeSpan.FromSeconds(15)
                : TimeSpanUtils.ToPositive(passwordConfiguration.LockDownDurationAsTimeSpan());
            var failedLoginResetInterval = passwordConfiguration.FailedLoginResetIntervalAsTimeSpan() == TimeSpan.Zero ? TimeSpan.MaxValue : TimeSpanUtils.ToPositive(passwordConfiguration.FailedLoginResetIntervalAsTimeSpan());

            // The lock is checked before the password is compared, so a locked account cannot be
            // used to test passwords.
            if (user != null && user.FailedLoginLockDate != null)
            {
                var timePassedSinceLocked = currentTime - user.FailedLoginLockDate.Value;
                if (timePassedSinceLocked <= lockDownDuration)
                {
                    // ReSharper disable once NotResolvedInText
                    var remainingTimeUntilUnlock = TimeSpanUtils.ToTimeSpanExpression(TimeSpanUtils.Round((lockDownDuration - timePassedSinceLocked), TimeSpanRoundSegments.Ticks, MidpointRounding.AwayFromZero));
                    var message = LocalizationResource.YourAccountHasBeenTemporarilyLockedDueToMultipleFailedLoginAttempts00TimeRemainingUntilUnlock1;
                    throw new AuthenticationException(logonParameters.UserName,
                        string.Format(message, Environment.NewLine, remainingTimeUntilUnlock));
                }
            }

            if (user == null || !user.ComparePassword(this.ElrivioLogonParameters.Password))
            {
                Logger.LogWarning(ElrivioLogSections.SECURITY, "Authentication failed, invalid credentials for user " + user?.UserName + ".");

                // This path is taken for the first failure of a sequence, or for the first failure
                // after a lock has expired. A stale FailedLoginLockDate is cleared and counting
                // restarts at 1.
                if (user.FailedLoginLastDate == null || user.FailedLoginLockDate != null)
                {
                    user.FailedLoginLockDate = null;
                    user.FailedLoginLastDate = currentTime;
                    user.FailedLoginCount = 1;
                }
                else
                {
                    TimeSpan? timeSpanFromLastUnsuccessfulLogin = currentTime - user.FailedLoginLastDate;
                    // The interval is measured from FailedLoginLastDate, which is set only when a
                    // sequence starts. It is therefore a window from the first failure. With a
                    // 10-minute interval, failures at 0, 8 and 12 minutes give counts 1, 2, then
                    // reset to 1.
                    if (failedLoginResetInterval < timeSpanFromLastUnsuccessfulLogin)
                    {
                        user.FailedLoginLastDate = currentTime;
                        user.FailedLoginCount = 1;
                    }
                    else
                    {
                        user.FailedLoginCount++;
                    }
                }

                if (user.FailedLoginCount >= passwordConfiguration.MaxAttemptCount)
                {
                    // The count is clamped to the maximum, so failures after an expired lock
                    // always start a fresh sequence instead of growing past the limit.
                    user.FailedLoginCount = passwordConfiguration.MaxAttemptCount;
                    user.FailedLoginLockDate = currentTime;
                    Logger.LogWarning(ElrivioLogSections.SECURITY,
                        $"Authentication failed, max logon attempt count of {passwordConfiguration.MaxAttemptCount} was reached for user {user?.UserName}. User will be locked for {TimeSpanUtils.ToTimeSpanExpression(lockDownDuration)}");
                }

                // Committed before throwing, so the counters and lock date persist even though the
                // logon fails.
                elrivioObjectSpace.CommitChanges();

                throw new AuthenticationException(this.ElrivioLogonParameters.UserName, ExceptionLocalizerTemplate<SecurityExceptionResourceLocalizer, SecurityExceptionId>.GetExceptionMessage(SecurityExceptionId.LogonFailed));
            }

            // A successful password check clears all lockout state, and the change is committed
            // right away.
            user.FailedLoginLastDate = null;
            user.FailedLoginLockDate = null;
            user.FailedLoginCount = 0;

            elrivioObjectSpace.CommitChanges();
        }

        /// <summary>
        /// The order is: subclass hook first, then the password is blanked, then the base class
        /// clears its own state.
        /// </summary>
        public override void ClearSecuredLogonParameters()
        {
            ClearPreLoadedLogonInfo();
            ElrivioLogonParameters.Password = string.Empty;
            base.ClearSecuredLogonParameters();
        }

        /// <summary>
        /// Registers only UserType. The list is empty when it is unset.
        /// </summary>
        public override IList<Type> GetBusinessClasses()
        {
            var list = new List<Type>(1);
            if (UserType != null)
            {
                list.Add(UserType);
            }

            return list;
        }

        /// <summary>
        /// Returns true only when type info is found, the type implements either the standard or
        /// the Active Directory user interface, and a member with that name exists. Every existing
        /// member of such user types therefore counts as a security member.
        /// </summary>
        public override bool IsSecurityMember(Type type, string memberName)
        {
            bool result = false;
            ElrivioTypeInfo elrivioTypeInfo = XpoCache.FindTypeInfo(type);
            if (elrivioTypeInfo != null && 
                (
                    elrivioTypeInfo.Source.Implements<IAuthenticationStandardUser>() ||
                    elrivioTypeInfo.Source.Implements<IAuthenticationActiveDirectoryUser>())
                 )
            {
                result = elrivioTypeInfo.FindMember(memberName) != null;
            }

            return result;
        }

        public override void SetLogonParameters(object logonParameters)
        {
            // Replaces the shared object that Authenticate and FindUser read. An argument of any
            // other type throws InvalidCastException.
            ElrivioLogonParameters = (ElrivioLogonParameters)logonParameters;
        }
    }
}
