/*
 * Collects the input for a new API token and creates it. Init binds the dialog to a user in the
 * dialog's own session. GenerateApiToken builds a JSON web token for that user from the system
 * authentication configuration. Execute stores the token with the entered identifier through a
 * nested unit of work. GenerateApiToken refuses to run before Init. Once a token is present, the
 * appearance rule locks Identifier, and the Save context requires a token. The ApiToken property
 * is hidden from the UI and none of these methods fill it.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Logger;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    /// <summary>
    /// Presentation dialog to create an entity of type ApiToken.
    /// Must be not persistent.
    /// </summary>
    [TypeId("3635c542-ae46-401e-8752-819726d659cb")]
    [AppearanceRule("CreateApiTokenDialog_Disable_Identifier_On_Generated_Api_Token", Criteria = "Not IsNullOrEmpty(GeneratedApiToken)", TargetItems = "Identifier", Enabled = DevExpress.Utils.DefaultBoolean.True)]
    [DomainComponent, RemoveXafView(RemoveViewType.All)]
    public class CreateApiTokenDialog : BaseNonPersistentClass
    {

        #region API token

        /// <summary>
        /// Read-only in the UI, so the value comes from GenerateApiToken. The setter passes the
        /// value through TrimToNull. The Save rule fails while the value is empty.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [RuleRequiredField("VR_CreateApiTokenDialog_GeneratedApiToken_RequiredField", DefaultContexts.Save)]
        [Size(GeneratedApiTokenPropertySize)]
        public string GeneratedApiToken
        {
            get
            {
                return generatedApiToken;
            }
            set
            {
                SetPropertyValue(nameof(GeneratedApiToken), ref generatedApiToken, value.TrimToNull());
            }
        }

        /// <summary>
        /// Maximum length applied by the Size attribute on GeneratedApiToken.
        /// </summary>
        public const int GeneratedApiTokenPropertySize = 1000;

        #endregion

        #region User

        /// <summary>
        /// Not editable in the UI. Init sets it, and GenerateApiToken assigns it again.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        public PermissionPolicyUser User
        {
            get
            {
                return user;
            }
            set
            {
                SetPropertyValue(nameof(User), ref user, value);
            }
        }

        #endregion

        #region Identifier

        /// <summary>
        /// Free label stored with the token. The class-level appearance rule disables it once
        /// GeneratedApiToken is non-empty, so the label can't change after a token has been shown.
        /// </summary>
        [Size(IdentifierPropertySize)]
        public string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                SetPropertyValue(nameof(Identifier), ref identifier, value.TrimToNull());
            }
        }

        public const int IdentifierPropertySize = 255;

        #endregion

        #region CreateNewApiTokenResponse

        [MemberDesignTimeVisibility(false)]
        [Browsable(false)]
        public ApiToken ApiToken { get; set; }

        #endregion
        #region ![private fields]

        private PermissionPolicyUser user;
        private string generatedApiToken;
        private string identifier;

        #endregion
        #region [constructors]

        public CreateApiTokenDialog(IElrivioSession session)
            : base(session)
        {
        }

        #endregion
        #region Logic

        /// <summary>
        /// Only Init sets this flag. GenerateApiToken throws InvalidOperationException while it is
        /// false. Execute does not read it.
        /// </summary>
        private bool IsInitialized = false;

        /// <summary>
        /// Initialize this instance
        /// </summary>
        public void Init(PermissionPolicyUser user)
        {
            System.ArgumentNullException.ThrowIfNull(user, nameof(user));

            // GetObject returns the user as an object of this dialog's session, so the Id later
            // passed to the token code comes from the same session as the dialog.
            User = ElrivioSession.GetObject(user);

            IsInitialized = true;
        }

        /// <summary>
        /// Generates a new api token to authenticate
        /// </summary>
        public void GenerateApiToken()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("The dialog 'CreateApiTokenDialog' is not initialized. Please call 'Init' method first!");
            }


            // Fetches the user through the session again before the token is built. The backing
            // field user, which this property sets, supplies the Id below.
            User = ElrivioSession.GetObject(User);

            // The token is assigned through the property setter, so it is trimmed and raises
            // change notification. That notification also drives the appearance rule that disables
            // Identifier.
            GeneratedApiToken = ApiToken.GenerateJSONWebToken(
                ElrivioSession,
                SystemSetup.GetAuthenticationConfiguration(ElrivioSession),
                user.Id);
        }

        /// <summary>
        /// Executes the actions of this dialog.
        /// </summary>
        public void Execute()
        {
            // CommitChanges is reached only after CreateApiToken returns. If CreateApiToken
            // throws, the nested unit is disposed without a commit.
            using (var nestedSession = ElrivioSession.BeginNestedUnitOfWork())
            {
                // The configuration is read from the dialog's session, not the nested one. The Id
                // comes from the user field, which Init filled.
                ApiToken.CreateApiToken(
                nestedSession,
                    SystemSetup.GetAuthenticationConfiguration(ElrivioSession),
                    user.Id,
                    Identifier,
                    GeneratedApiToken);

                nestedSession.CommitChanges();
            }

        }

        #endregion
    }
}
