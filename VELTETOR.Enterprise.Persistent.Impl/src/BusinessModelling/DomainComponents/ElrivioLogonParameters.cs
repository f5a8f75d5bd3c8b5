/*
 * Holds the logon screen's credentials and display data, and carries a pending user impersonation
 * across the logon. A caller queues an impersonation with RequestImpersonate. After logon,
 * ImpersonateFromRequest moves it into Impersonation, clears the request and applies it to the
 * logged-on user; ClearCurrentImpersonation later drops the local copy. Only the user name is
 * saved to and restored from settings storage. The caption, the image flag and both impersonation
 * properties are excluded from JSON serialization.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Utils;
using VELTETOR.Utils.Assemblies;
using VELTETOR.Utils.Configuration;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    [TypeId("373bc80c-9362-11ee-b9d1-0242ac120002")]
    [RemoveXafView(RemoveViewType.All)]
    [DomainComponent]
    public class ElrivioLogonParameters : ElrivioNotifyPropertyChangedObject,
        ISupportClearPassword, IAuthenticationStandardLogonParameters, ILogonParameters
    {
        private string _userName;
        private string _password;

        public ElrivioLogonParameters()
        {
        }

        #region [disposable side properties]

        /// <summary>
        /// Computed on every read from the application settings, with a fallback; it has no setter,
        /// so it raises no change notification.
        /// </summary>
        [JsonIgnore]
        public string WindowCaption
        {
            get
            {
                return GetProductName();
            }
        }

        #endregion
        #region UserName
        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                // Stored as given, without the trimming that Password applies.
                this.SetPropertyValue<string>(nameof(this.UserName), ref this._userName, value);
            }
        }

        #endregion
        #region Password
        [ModelDefault("IsPassword", "True")]
        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                // Every assignment, including the null from ClearPassword, is passed through
                // TrimToEmptyString before it is stored.
                this.SetPropertyValue<string>(nameof(this.Password), ref this._password, value.TrimToEmptyString());
            }
        }

        #endregion

        #region LogonFormImageExists

        [VisibleInDetailView(false)]
        [JsonIgnore]
        public bool LogonFormImageExists
        {
            get
            {
                // Asks the image loader on every read. True only when image data exists for the
                // login form key.
                return ImageLoader.Instance.GetImageInfo("LoginForm_Image").ImageBytes != null;
            }
        }

        #endregion
        #region ImpersonationRequest

        [MemberDesignTimeVisibility(false)]
        [Browsable(false)]
        [JsonIgnore]
        public UserImpersonation ImpersonationRequest { get; private set; }

        #endregion
        #region Impersonation

        [MemberDesignTimeVisibility(false)]
        [Browsable(false)]
        [JsonIgnore]
        public UserImpersonation Impersonation { get; private set; }

        /// <summary>
        /// Requests an imperonation after logon.
        /// </summary>
        public void RequestImpersonate(UserImpersonation request)
        {
            // Replaces any earlier pending request, so only the last one is applied by
            // ImpersonateFromRequest.
            ImpersonationRequest = request;
        }

        /// <summary>
        /// Requests an imperonation by SecurityUser after logon.
        /// </summary>
        public void RequestImpersonate(SecurityUserInMemory userToImpersonate, SecurityUserInMemory currentUser)
        {

            // The current user is passed first to UserImpersonation and the impersonated user
            // second, which is the reverse of this method's parameter order.
            ImpersonationRequest = new UserImpersonation(currentUser, userToImpersonate);

        }

        /// <summary>
        /// If ImpersonationRequest exists the user get impersonated and the request is cleared.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ImpersonateFromRequest(PermissionPolicyUser user)
        {

            // Takes the pending request as it is. Without a prior request, Impersonation becomes
            // null and null is passed to the user below.
            Impersonation = ImpersonationRequest;
            ImpersonationRequest = null;
            // Runs after the two assignments above, so the user receives the same object that
            // Impersonation now holds.
            user.SetCurrentImpersonation(Impersonation);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClearCurrentImpersonation()
        {
            // Clears only the local property. The user object that received the impersonation in
            // ImpersonateFromRequest is not touched.
            Impersonation = null;
        }

        #endregion

        public void ClearPassword() => Password = null;

        public void ReadPropertyValues(SettingsStorage storage)
        {
            // Load and save both use the empty section name with the same key, so the two methods
            // must stay in step.
            this.UserName = storage.LoadOption(string.Empty, "UserName");
        }

        public void WritePropertyValues(SettingsStorage storage)
        {
            storage.SaveOption(string.Empty, "UserName", this.UserName);
        }

        #region [private methods]

        private string GetProductName()
        {
            // A missing or blank ProductName setting falls back to the name of the assembly
            // returned by AssemblyLoader.
            string? productName = AppConfigManager.GetAppSettings(true)
                                                         .GetString("ProductName");

            if (string.IsNullOrWhiteSpace(productName))
            {
                productName = AssemblyLoader.Instance.GetAssembly().GetName().Name;
            }

            return productName;
        }
        #endregion
    }
}
