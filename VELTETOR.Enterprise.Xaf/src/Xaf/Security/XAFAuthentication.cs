/*
 * Authenticates users of a XAF application, adding startup-time, single sign-on and impersonation
 * handling on top of the base authentication. Until the database records that startup
 * configuration has run, the logon dialog is suppressed and credentials are forced to fixed
 * values. LogonBeforeDialog can run a logon function ahead of the dialog, cache its result in
 * LogonInfo and hand it to the base class through GetPreLoadedLogonInfo. Impersonation is driven
 * by the static UseUserImpersonationAuthentication flag, which FindUser, AuthenticateUser and
 * Logoff read and change, so every instance shares it.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Core;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Security
{
    [ToolboxItem(true)]
    [ToolboxTabName("DX.24.2: XAF Security")]
    public class XAFAuthentication : ElrivioAuthentication, ISupportChangePasswordOption
    {
        /// <summary>
        /// Caches only a true result: while the value is false, every read of the property queries
        /// the database again.
        /// </summary>
        private bool isStartupConfigurationExecuted = false;
        /// <summary>
        /// Gets a value indicating whether the startup configuration has been executed. 
        /// This can be used during an iterative startup process at the application 
        /// run-time to execute certain procedures only once.
        /// </summary>
        /// <remarks>
        /// This property is cached by the object. <br />
        /// </remarks>
        public bool IsStartupConfigurationExecuted
        {
            get
            {
                if (isStartupConfigurationExecuted == false)
                {
                    // The factory passed to the second constructor wins; otherwise the
                    // application's factory is used.
                    IUnitOfWorkFactory unitOfWorkFactory = UnitOfWorkFactory ?? Application?.UnitOfWorkFactory;
                    using (var session = unitOfWorkFactory.CreateSession())
                    {
                        // Reads the flag of the GeneralSystemInfo record whose Guid equals its
                        // Identifier; when no such record exists, FirstOrDefault yields false.
                        isStartupConfigurationExecuted = session.Query<GeneralSystemInfo>().Where(x => x.Guid == GeneralSystemInfo.Identifier).Select(x => x.IsStartupConfigurationExecuted).FirstOrDefault();
                    }
                }
                return isStartupConfigurationExecuted;
            }
            set
            {
                isStartupConfigurationExecuted = true;
            }
        }

        public override bool AskLogonParametersViaUI
        {
            get
            {
                // The dialog is skipped before startup configuration and during impersonation,
                // whatever value was set through SetAskLogonParametersViaUI.
                if (!IsStartupConfigurationExecuted)
                {
                    return false;
                }
                if (UseUserImpersonationAuthentication)
                {
                    return false;
                }
                return askLogonParametersViaUI;
            }
        }

        /// <summary>
        /// Set to true to enable User impersonation authentication.
        /// </summary>
        public static bool UseUserImpersonationAuthentication { get; set; }

        /// <summary>
        /// Starts as true; Logoff recomputes it, and LogonBeforeDialog sets it through
        /// SetAskLogonParametersViaUI.
        /// </summary>
        private bool askLogonParametersViaUI = true;

        public void SetAskLogonParametersViaUI(bool value)
        {
            askLogonParametersViaUI = value;
        }

        /// <summary>
        /// Performs SSO logon.
        /// If the SSO logon succeeds, the user will be authenticated and the logon dialog will be skipped.
        /// </summary>
        public void SSOLogonBeforeDialog(IElrivioObjectSpace elrivioObjectSpace, bool isLDAPAuthenticationEnabled)
        {
            // Without the LDAP flag nothing happens, and the dialog setting is left unchanged.
            if (isLDAPAuthenticationEnabled)
            {
                LogonBeforeDialog(elrivioObjectSpace, (objectSpace) =>
                {
                    try
                    {
                        Logger.LogDebug(ElrivioLogSections.SECURITY, "XAF SSO Logon has started.");
                        // Only the account name becomes UserName; the extracted domain is
                        // discarded.
                        var (domain, identity) = CustomAuthenticationHelper.ExtractDomainAndsAMAccountName(IdentityProvider());
                        ElrivioLogonParameters.UserName = identity;
                        var logonUser = Authenticate(objectSpace) as PermissionPolicyUser;
                        // With no validation delegate set, the post-logon check passes by default.
                        bool postLogonOk = CustomAdditionalUserValidationOnSSOLogonInXAF?.Invoke(logonUser) ?? true;
                        return (logonUser, postLogonOk);
                    }
                    catch (Exception x)
                    {
                        // Any failure becomes (null, false), which LogonBeforeDialog treats as a
                        // reason to show the dialog.
                        Logger.LogError(ElrivioLogSections.SECURITY, x, "SSO Logon failed. Logon dialog is going to be shown.");
                        return (null, false);
                    }
                });
            }
        }

        protected override void ValidateSystemUserAccount(PermissionPolicyUser user)
        {
            // Base validation runs only for the account whose IdOriginal matches the generated
            // system id; all other users skip it.
            if (user.IdOriginal == PermissionPolicyUser.GenerateSystemIdOriginal())
            {
                base.ValidateSystemUserAccount(user);
            }
        }

        protected override void ValidateUserPassword(PermissionPolicyUser user)
        {
            // Service accounts skip password validation.
            if (user.AccountType != SecurityAccountType.ServiceAccount)
            {
                base.ValidateUserPassword(user);
            }
        }

        /// <summary>
        /// Performs logic before the logon dialog; the dialog is skipped when the logon function reports a successful post-logon check.
        /// </summary>
        public void LogonBeforeDialog(IElrivioObjectSpace session, Func<IElrivioObjectSpace, (PermissionPolicyUser user, bool postLogonOk)> logonFunction)
        {
            try
            {
                // The dialog is turned off before the logon function runs; the branches below set
                // the final value.
                SetAskLogonParametersViaUI(false);
                //ensuring that get function is invoked only once
                var result = logonFunction.Invoke(session);
                // The lambda captures the tuple already computed, so each LogonInfo() call returns
                // it without running logonFunction again.
                LogonInfo = () => result;
                // Logoff recomputes askLogonParametersViaUI, which is why the value is set again
                // after this call.
                Logoff();
                if (LogonInfo().postLogonOk)
                {
                    Logger.LogDebug(ElrivioLogSections.SECURITY, "Logon before dialog has succesfully finished.");
                    SetAskLogonParametersViaUI(false);
                }
                else
                {
                    Logger.LogDebug(ElrivioLogSections.SECURITY, "Logon before dialog is disabled. Logon dialog is going to be shown.");
                    SetAskLogonParametersViaUI(true);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown by logonFunction, falls back to showing the
                // dialog.
                Logger.LogWarning(ElrivioLogSections.SECURITY, e, "Logon before dialog failed. Logon dialog is going to be shown.");
                SetAskLogonParametersViaUI(true);
            }
        }

        /// <summary>
        /// Supplies the pre-loaded logon to the base class; null means there is none, and
        /// ClearPreLoadedLogonInfo resets it.
        /// </summary>
        private Func<(PermissionPolicyUser user, bool postLogonOk)> LogonInfo { get; set; }

        protected override (PermissionPolicyUser preLoadedUser, bool skipAuthenticationCheck) GetPreLoadedLogonInfo()
        {
            if (LogonInfo == null)
            {
                return (null, false);
            }
            else
            {
                // The postLogonOk value is returned in the skipAuthenticationCheck position.
                return LogonInfo();
            }

        }

        protected override void ClearPreLoadedLogonInfo()
        {
            LogonInfo = null;
        }

        /// <summary>
        /// null if authentication is used outside XAF application scope
        /// </summary>
        public IElrivioXafApplication Application { get; }
        /// <summary>
        /// The one used outside XAF application scope
        /// </summary>
        public IUnitOfWorkFactory UnitOfWorkFactory { get; }
        /// <summary>
        /// Set only by the second constructor; used to show warnings when Application is null.
        /// </summary>
        private Func<XafApplication> GetApplicationFunc { get; }

        public XAFAuthentication(IElrivioXafApplication application, SsoIdentityResolver winAuthElementProvider = null) : base(winAuthElementProvider ?? SsoIdentityResolver.Instance)
        {
            // This constructor requires an application; UnitOfWorkFactory and GetApplicationFunc
            // stay null.
            ElrivioArgumentException.ThrowIfNull(application, nameof(application));
            Application = application;
        }

        public XAFAuthentication(IUnitOfWorkFactory uowFactory, Func<XafApplication> getApplicationFunc, SsoIdentityResolver winAuthElementProvider = null) : base(winAuthElementProvider ?? SsoIdentityResolver.Instance)
        {
            // Application stays null here, so startup queries use uowFactory and warnings go
            // through getApplicationFunc.
            GetApplicationFunc = getApplicationFunc;
            UnitOfWorkFactory = uowFactory;
        }

        protected override SearchUserResult FindUser(IElrivioObjectSpace elrivioObjectSpace, IAuthenticationStandardLogonParameters logonParameters, IAuthenticationConfiguration authenticationConfiguration)
        {
            // Until startup configuration has run, any credentials entered are replaced with the
            // fixed user name and password below.
            if (!IsStartupConfigurationExecuted)
            {
                logonParameters.UserName = "admin";
                logonParameters.Password = string.Empty;
            }

            if (UseUserImpersonationAuthentication)
            {
                // With a pending impersonation request, the search looks for the user to
                // impersonate rather than the one who logged on.
                if (logonParameters is ElrivioLogonParameters elrivioLogonParameters && elrivioLogonParameters.ImpersonationRequest != null)
                {
                    elrivioLogonParameters.UserName = elrivioLogonParameters.ImpersonationRequest.UserToImpersonate.UserName;
                }
            }
            var searchResult = base.FindUser(elrivioObjectSpace, logonParameters, authenticationConfiguration);
            // The custom validation is skipped when no user was found and during impersonation.
            if (searchResult != null && CustomAdditionalUserValidationOnXAFLogon != null && !UseUserImpersonationAuthentication)
            {
                CustomAdditionalUserValidationOnXAFLogon(searchResult.User);
            }

            return searchResult;
        }

        public Action<object> CustomAdditionalUserValidationOnXAFLogon { get; set; }

        public Func<object, bool /*logon succesful*/> CustomAdditionalUserValidationOnSSOLogonInXAF { get; set; }

        public bool IsSupportChangePassword
        {
            get
            {
                // Disable change of password in case of impersonation
                if (LogonParameters is ElrivioLogonParameters elrivioLogonParameters)
                {
                    if (elrivioLogonParameters.Impersonation != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        protected override void AuthenticateUser(IElrivioObjectSpace elrivioObjectSpace, IAuthenticationConfiguration authenticationConfiguration, IAuthenticationStandardLogonParameters logonParameters, PermissionPolicyUser user)
        {
            // In impersonation mode the base authentication is not called;
            // AuthenticationImpersonation handles the user instead.
            if (UseUserImpersonationAuthentication)
            {
                AuthenticationImpersonation(logonParameters, user);
            }
            else
            {
                base.AuthenticateUser(elrivioObjectSpace, authenticationConfiguration, logonParameters, user);
            }
        }

        protected virtual void AuthenticationImpersonation(IAuthenticationStandardLogonParameters logonParameters, PermissionPolicyUser user)
        {
            if (user == null)
            {
                throw new AuthenticationException("Cannot automatically login under the impersonated user!");
            }

            if (logonParameters is ElrivioLogonParameters elrivioLogonParameters)
            {
                // The static flag is cleared before impersonating, so the next logon of any
                // instance authenticates normally unless Logoff sets the flag again.
                UseUserImpersonationAuthentication = false;
                elrivioLogonParameters.ImpersonateFromRequest(user);
            }
        }

        public override void Logoff()
        {
            // The dialog is requested again only when neither impersonation nor Active Directory
            // authentication is in use.
            askLogonParametersViaUI = !UseUserImpersonationAuthentication && !UseActiveDirectoryAuthentication;
            if (ElrivioLogonParameters != null)
            {
                // The pending request is read before base.Logoff and carried over to the new
                // parameter object.
                var impersonationRequest = ElrivioLogonParameters.ImpersonationRequest;

                base.Logoff();

                ElrivioLogonParameters = new ElrivioLogonParameters();
                HandleImpersonationOnLogoff(ElrivioLogonParameters, impersonationRequest);
            }
            else
            {
                base.Logoff();
            }
        }

        protected void HandleImpersonationOnLogoff(ElrivioLogonParameters logonParameters, UserImpersonation impersonationRequest)
        {
            // A carried-over request is queued on the new parameters and turns impersonation back
            // on for the next logon; in every case the current impersonation is cleared.
            if (impersonationRequest != null)
            {
                logonParameters.RequestImpersonate(impersonationRequest);
                UseUserImpersonationAuthentication = true;
            }
            logonParameters.ClearCurrentImpersonation();
        }

        protected override void OnPasswordValidationErrorAfterSetChangePasswordOnFirstLogon()
        {
            string caption = LocalizationResource.LogIn;
            string message = LocalizationResource.YourPasswordIsNoLongerValidYouWillBeRedirectedToChangeYourPassword;
            // The warning goes through Application when it is set, otherwise through the
            // application getter; with neither available, nothing is shown.
            if (Application != null)
            {
                (Application as XafApplication).ShowWarning(message, caption);
            }
            else
            {
                if (GetApplicationFunc != null)
                {
                    GetApplicationFunc().ShowWarning(message, caption);
                }
            }
        }
    }
}
