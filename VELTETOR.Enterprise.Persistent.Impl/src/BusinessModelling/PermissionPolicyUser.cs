/*
 * Defines the abstract persisted user entity for the XPO-based security layer: its stored fields,
 * its calculated members (Name, AccountType, NotificationRecipientGuid) and its role, password and
 * permission helpers. Persistent properties write through SetPropertyValue, and changes reach
 * OnChangedCore, which asks for the calculated values to be recomputed through
 * RegisterPropertyUpdateRequest. Those values are produced by the update actions set up in
 * InitializePropertyCalculation. Saving fills IdOriginal, the audit author and the insert and
 * update timestamps. Deleting and model checks both run a check that at least one administrator
 * account survives. Role and permission queries use UserInSecurityCache after
 * FlagCurrentUserInSecuritySystem has been called, and fall back to the persistent Roles
 * collection before that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.Persistent.Base.Security;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using ElrivioBM = VELTETOR.Enterprise.BusinessModelling;
using ElrivioXpo = VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Security.Dummy;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Security;
using XpoEx = VELTETOR.Enterprise.Xpo.Model;
using BM = VELTETOR.Enterprise.BusinessModelling;
using ElrivioSec = VELTETOR.Enterprise.Security;
#region using Localization
using VELTETOR.Enterprise.Persistent.Impl.Localization;
#endregion
using VELTETOR.Enterprise.Security;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Metadata;
using VELTETOR.Utils;
using ElrivioXpoVC = VELTETOR.Enterprise.Xpo.ValueConverters;
using BmSec = VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using DevExpress.ExpressApp.Utils;
using System.Drawing;
namespace VELTETOR.Enterprise.BusinessModelling
{
	#region Core metadata
	// Deferred deletion marks rows through GCRecord instead of removing them. This is why the
	// unique indexes on Guid and IdOriginal below include GCRecord: a live row and a deleted row
	// may then hold the same value. The appearance rule locks ChangePasswordOnFirstLogon in the UI
	// while IsLDAPUser is true, which matches SynchronizeWithLDAPUserCore forcing it to false.
	[DeferredDeletion(true)]
	[RuleCriteria("VR_PermissionPolicyUser_UserName_contains_invalid_characters", DefaultContexts.Save, "IsValidUserName(UserName)"
		, CustomMessageTemplate = "Uživatelské jméno obsahuje neplatné znaky nebo nesplňuje povolenou délku.", Name = "UserName_contains_invalid_characters", UsedProperties = "UserName")]
	[AppearanceRule("ChangePasswordOnFirstLogon_Disabled", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, TargetItems = "ChangePasswordOnFirstLogon", Context = "Any", Criteria = @"IsLDAPUser=True", Enabled = DevExpress.Utils.DefaultBoolean.False)]
	[DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
	#endregion Core metadata
	public abstract partial class PermissionPolicyUser : ElrivioBaseObject, IElrivioPermissionPolicyUser, IElrivioSecurityUser, ISecurityUser, IAuthenticationActiveDirectoryUser, IAuthenticationStandardUser,
		ISystemObject, IIdOriginalSupported, INamedObject, ISecurityUserWithRoles, DevExpress.Persistent.Base.IPermissionPolicyUser, BmSec.IUserWithActionPermissions,
		IElrivioUser, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IIntIdentifiedObject, INotificationSupported, IObjectOwnerAndLastAuthor
	{
		#region XpoModel
		#region Core metadata
		/// <summary>
		/// Integer primary key generated on insert.
		/// ValidateExistsAtleastOneAdministratorAccountInApplication collects these Ids to exclude
		/// stale database rows from its query.
		/// </summary>
		[Key(true)]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		#region Core metadata
		/// <summary>
		/// Oid evaluates the alias expression "Guid", so it always returns the same value as Guid.
		/// It has no storage of its own.
		/// </summary>
		[MemberDesignTimeVisibility(false)]
		#endregion Core metadata
		[PersistentAlias("Guid")]
		public Guid Oid { get { return (Guid)Evaluate(OidAliasExpression); } }

		#region Core metadata
		/// <summary>
		/// The index pairs Guid with GCRecord, so uniqueness holds among rows sharing the same
		/// GCRecord value. A deleted copy does not block a live one. The value is assigned in
		/// AfterConstructionInternal and is used as the IdOriginal fallback on save.
		/// </summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		[Indexed("GCRecord", Unique = true)]
		#endregion Core metadata
		public Guid Guid
		{
			get { return guid; }
			set { SetPropertyValue(GuidPropertyName, ref guid, value); }
		}

		#region Core metadata
		/// <summary>
		/// IdOriginal is the identity compared against the two generated system values. A match
		/// makes AccountType SystemAccount and lets SetPassword skip the policy. If it is still
		/// blank at save time, OnSavingInternal fills it with Guid.ToString().
		/// </summary>
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[Size(255)]
		[Indexed("GCRecord", Unique = true)]
		[LocalizableData(false)]
		[NonCloneable]
		#endregion Core metadata
		public string IdOriginal
		{
			get { return idOriginal; }
			set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, VELTETOR.Utils.StringUtils.TrimToEmptyString(value)); }
		}

		[ImmediatePostData(true)]
		#region Core metadata
		[NonCloneable]
		#endregion Core metadata
		public bool IsSystemObject
		{
			get { return isSystemObject; }
			set { SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value); }
		}

		#region Core metadata
		/// <summary>
		/// The required-field and unique-value rules run only on save. Uniqueness is checked only
		/// among users with IsLDAPUser=False, and the database index is non-unique. Two LDAP users
		/// can therefore share a UserName; their distinguishing key is UserPrincipalName.
		/// </summary>
		[RuleRequiredField("VR_PermissionPolicyUser_UserName_RequiredField", DefaultContexts.Save)]
		[RuleUniqueValue("VR_PermissionPolicyUser_UserName_Unique", DefaultContexts.Save, TargetCriteria = "IsLDAPUser=False")]
		[Size(255)]
		[Indexed(Unique = false)]
		[LocalizableData(false)]
		#endregion Core metadata
		public string UserName
		{
			get { return userName; }
			set { SetPropertyValue(UserNamePropertyName, ref userName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value)); }
		}

		#region Core metadata
		/// <summary>
		/// For LDAP users this value must be present and unique, which mirrors the UserName rule
		/// for local accounts. It is read-only in the UI because SynchronizeWithLDAPUserCore fills
		/// it from the directory object.
		/// </summary>
		[Size(255)]
		[LocalizableData(false)]
		[NonCloneable]
		[RuleUniqueValue("VR_PermissionPolicyUser_UserPrincipalName_Unique", DefaultContexts.Save, TargetCriteria="IsLDAPUser=True")]
		[RuleRequiredField("VR_PermissionPolicyUser_UserPrincipalName_RequiredField", DefaultContexts.Save, TargetCriteria = "IsLDAPUser=True")]
		[ModelDefault("AllowEdit", "False")]
		#endregion Core metadata
		public string UserPrincipalName
		{
			get { return userPrincipalName; }
			set { SetPropertyValue(UserPrincipalNamePropertyName, ref userPrincipalName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value)); }
		}

		[ImmediatePostData(true)]
		public bool IsActive
		{
			get { return isActive; }
			set { SetPropertyValue(IsActivePropertyName, ref isActive, value); }
		}

		[ImmediatePostData(true)]
		#region Core metadata
		[NonCloneable]
		[ModelDefault("AllowEdit", "False")]
		#endregion Core metadata
		public bool IsLDAPUser
		{
			get { return isLDAPUser; }
			set { SetPropertyValue(IsLDAPUserPropertyName, ref isLDAPUser, value); }
		}

		#region Core metadata
		/// <summary>
		/// Required only for LDAP users. Synchronization fills it with the directory object's GUID
		/// string or, when that is null, the distinguished name, so its length is unbounded.
		/// </summary>
		[Size(SizeAttribute.Unlimited)]
		[LocalizableData(false)]
		[NonCloneable]
		[RuleRequiredField("VR_PermissionPolicyUser_LDAPUid_RequiredField", DefaultContexts.Save, TargetCriteria = "IsLDAPUser=True")]
		[ModelDefault("AllowEdit", "False")]
		#endregion Core metadata
		public string LDAPUid
		{
			get { return lDAPUid; }
			set { SetPropertyValue(LDAPUidPropertyName, ref lDAPUid, VELTETOR.Utils.StringUtils.TrimToEmptyString(value)); }
		}

		#region Core metadata
		/// <summary>
		/// StoredPassword holds the output of PasswordCryptographer.HashPasswordDelegate, never the
		/// plain text. The setter is private, so within this class only
		/// SetPasswordWithoutSecurityCheck writes it. The value is hidden from views but kept
		/// persistent.
		/// </summary>
		[Size(SizeAttribute.Unlimited)]
		[LocalizableData(false)]
		[Browsable(false)]
		[Persistent]
		[SecurityBrowsable]
		#endregion Core metadata
		public string StoredPassword
		{
			get
			{
				return storedPassword;
			}
			private set
			{
				SetPropertyValue(StoredPasswordPropertyName, ref storedPassword, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}

		#region Core metadata
		[ImmediatePostData(true)]
		#endregion Core metadata
		public bool ChangePasswordOnFirstLogon
		{
			get { return changePasswordOnFirstLogon; }
			set { SetPropertyValue(ChangePasswordOnFirstLogonPropertyName, ref changePasswordOnFirstLogon, value); }
		}

		#region Core metadata
		/// <summary>
		/// Set together with StoredPassword in SetPasswordWithoutSecurityCheck, using the same
		/// clock as the save stamps (DateTimeProvider.Now).
		/// </summary>
		[ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter))]
		[NonCloneable]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DateTime? PasswordDateCreated
		{
			get { return passwordDateCreated; }
			set { SetPropertyValue(PasswordDateCreatedPropertyName, ref passwordDateCreated, value); }
		}

		#region Core metadata
		/// <summary>
		/// Read-only alias over the dateInsert field. The field is written only in
		/// OnSavingInternal, and only while IsNewObject is true, so it keeps the first save time.
		/// </summary>
		[PersistentAlias("dateInsert")]
		[ReadOnlyPersistentProperty]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DateTime DateInsert
		{
			get { return dateInsert; }
		}

		#region Core metadata
		/// <summary>
		/// Alias over dateUpdate, which OnSavingInternal stamps on every save.
		/// </summary>
		[PersistentAlias("dateUpdate")]
		[ReadOnlyPersistentProperty]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[NonCloneable]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DateTime DateUpdate
		{
			get { return dateUpdate; }
		}

		#region Core metadata
		[NonCloneable]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public int FailedLoginCount
		{
			get { return failedLoginCount; }
			set { SetPropertyValue(FailedLoginCountPropertyName, ref failedLoginCount, value); }
		}

		#region Core metadata
		[ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter))]
		[NonCloneable]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DateTime? FailedLoginLastDate
		{
			get { return failedLoginLastDate; }
			set { SetPropertyValue(FailedLoginLastDatePropertyName, ref failedLoginLastDate, value); }
		}

		#region Core metadata
		[ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter))]
		[NonCloneable]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DateTime? FailedLoginLockDate
		{
			get { return failedLoginLockDate; }
			set { SetPropertyValue(FailedLoginLockDatePropertyName, ref failedLoginLockDate, value); }
		}

		#region Core metadata
		/// <summary>
		/// The enum editor asks LanguageDataSource for its choices, so the list shows the languages
		/// in XpoCache.Localization.SupportedLanguages rather than every enum member. A new user's
		/// initial value comes from the system configuration in AfterConstructionCore.
		/// </summary>
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ImmediatePostData(true)]
		[VELTETOR.Enterprise.Xpo.BusinessModelling.UI.EnumPropertyEditorOptions(DataSourceMethod = "LanguageDataSource")]
		#endregion Core metadata
		public ElrivioLanguage Language
		{
			get { return language; }
			set { SetPropertyValue(LanguagePropertyName, ref language, value); }
		}

		#region Core metadata
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ImmediatePostData(true)]
		#endregion Core metadata
		public ElrivioRegionalFormat RegionalFormat
		{
			get { return regionalFormat; }
			set { SetPropertyValue(RegionalFormatPropertyName, ref regionalFormat, value); }
		}

		#region Core metadata
		[ImmediatePostData(true)]
		#endregion Core metadata
		public bool ResetLayoutOnStartup
		{
			get { return resetLayoutOnStartup; }
			set { SetPropertyValue(ResetLayoutOnStartupPropertyName, ref resetLayoutOnStartup, value); }
		}

		#region Core metadata
		[ImmediatePostData(true)]
		#endregion Core metadata
		public ElrivioLayoutLocation TabHeaderLocation
		{
			get { return tabHeaderLocation; }
			set { SetPropertyValue(TabHeaderLocationPropertyName, ref tabHeaderLocation, value); }
		}

		#region Core metadata
		[ImmediatePostData(true)]
		#endregion Core metadata
		public ElrivioOrientation TabHeaderOrientation
		{
			get { return tabHeaderOrientation; }
			set { SetPropertyValue(TabHeaderOrientationPropertyName, ref tabHeaderOrientation, value); }
		}

		#region Core metadata
		[ImmediatePostData(true)]
		#endregion Core metadata
		public ElrivioPosition NewTabPosition
		{
			get { return newTabPosition; }
			set { SetPropertyValue(NewTabPositionPropertyName, ref newTabPosition, value); }
		}

		#region Core metadata
		/// <summary>
		/// Delayed one-to-one link whose two sides are kept in step by this setter. The other
		/// side's User property must point back to this user. Without that step, reassigning would
		/// leave the old ModelDifference still claiming this user.
		/// </summary>
		[ImmediatePostData(true)]
		[NonCloneable]
		[Delayed(true)]
		[EditorAlias("ObjectProperty")]
		[OneToOneAssociation("ModelDifference-User"), ExpandObjectMembers(ExpandObjectMembers.Never)]
		#endregion Core metadata
		public ModelDifference ModelDifference
		{
			get { return GetDelayedPropertyValue<ModelDifference>(ModelDifferencePropertyName); }
			set
			{
				// While the object is loading from the database, the value is stored as is.
				// Touching the other side here would mark both objects as changed during a plain
				// load.
				if (IsLoading)
				{
					SetDelayedPropertyValue(ModelDifferencePropertyName, value);
				}
				else if (ModelDifference != value)
				{
					// The old value is read before the write and the new value after it. The old
					// side is cleared only if it still points to this user, so an object already
					// moved to someone else is not reset.
					ModelDifference oldValue = ModelDifference;
					SetDelayedPropertyValue(ModelDifferencePropertyName, value);
					ModelDifference newValue = ModelDifference;
					if (oldValue?.User == this)
					{
						oldValue.User = null;
					}
					if (newValue != null)
					{
						newValue.User = this;
					}
					// OnChanged is raised by hand because SetDelayedPropertyValue is called
					// directly instead of SetPropertyValue.
					OnChanged(ModelDifferencePropertyName, oldValue, newValue);
				}
			}
		}

		/// <summary>
		/// This is an Id view of ModelDifference for callers that pass keys. Reads return null when
		/// there is no ModelDifference.
		/// </summary>
		[Browsable(false)]
		#region Core metadata
		[PersistentAlias("ModelDifference.Id")]
		[RefId]
		[NonCloneable]
		#endregion Core metadata
		public int? ModelDifferenceRefId
		{
			get { return ModelDifference?.Id; }
			set
			{
				// Loads are ignored because the alias has no storage of its own. The real value
				// arrives through ModelDifference itself.
				if (IsLoading)
				{
					return;
				}
				if (value == null)
				{
					ModelDifference = null;
				}
				else
				{
					// A non-null key must name an existing ModelDifference in the current session,
					// or InvalidOperationException is thrown. The ModelDifference setter then
					// links both sides. For example, 42 loads the record with key 42, and null
					// unlinks.
					ModelDifference = ElrivioSession.GetObjectByKey<ModelDifference>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(ModelDifference)}' with the key '{value}' was not found!");
				}
			}
		}

		#region Core metadata
		/// <summary>
		/// Backing field for the calculated Name, stored in the "Name" column. It is filled by the
		/// ComposeName update action and refreshed when UserName changes.
		/// </summary>
		[Persistent("Name")]
		[Size(255)]
		#endregion Core metadata
		private string name = string.Empty;
		#region Core metadata
		[PersistentAlias("name")]
		#endregion Core metadata
		public string Name
		{
			// GetCalculatedPropertyValue returns the cached field and recomputes it through the
			// registered update action when an update has been requested.
			get { return GetCalculatedPropertyValue<string>(NamePropertyName, ref name); }
		}

		#region Core metadata
		/// <summary>
		/// AccountType is derived, not entered. Its update action in InitializePropertyCalculation
		/// checks the system identity first, then the ADMINISTRATOR role, and otherwise falls back
		/// to Users. The result is stored in the AccountType column, so database queries can filter
		/// on it.
		/// </summary>
		[PersistentAlias("accountType")]
		#endregion Core metadata
		public SecurityAccountType AccountType
		{
			get { return GetCalculatedPropertyValue<SecurityAccountType>(AccountTypePropertyName, ref accountType); }
		}
		#region Core metadata
		[Persistent("AccountType")]
		#endregion Core metadata
		private SecurityAccountType accountType;

		#region Core metadata
		/// <summary>
		/// Roles is a many-to-many view over the link objects. Each Role on UserToRoleLinks appears
		/// here, and adding to it creates a link.
		/// </summary>
		[DevExpress.Xpo.Aggregated, ManyToManyAlias("UserToRoleLinks", "Role")]
		#endregion Core metadata
		public IList<PermissionPolicyRole> Roles
		{
			get { return GetList<PermissionPolicyRole>(RolesPropertyName); }
		}

		#region Core metadata
		/// <summary>
		/// These are the aggregated link rows that Roles is built on. AccountType's update action
		/// reads them directly, and PrefetchRolesIfNeeded loads them in bulk.
		/// </summary>
		[DevExpress.Xpo.Aggregated, Association("UserToRoleLinks-User")]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<UserToRoleLink> UserToRoleLinks
		{
			get { return GetCollection<UserToRoleLink>(UserToRoleLinksPropertyName); }
		}

		#region Core metadata
		[ModelDefault("AllowEdit", "False")]
		[DevExpress.Xpo.Aggregated, Association("ApiTokens-ApiTokenOwner")]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<ApiToken> ApiTokens
		{
			get { return GetCollection<ApiToken>(ApiTokensPropertyName); }
		}

		#region Core metadata
		[Association("CreatedComments-CreatedBy")]
		[ModelDefault("AllowEdit", "False")]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<Comment> CreatedComments
		{
			get { return GetCollection<Comment>(CreatedCommentsPropertyName); }
		}

		#region Core metadata
		[Association("LastModifiedComments-LastModifiedBy")]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<Comment> LastModifiedComments
		{
			get { return GetCollection<Comment>(LastModifiedCommentsPropertyName); }
		}

		#region Core metadata
		[Association("OwnedDashboardDatas-ObjectOwner")]
		[ModelDefault("AllowEdit", "False")]
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<DashboardData> OwnedDashboardDatas
		{
			get { return GetCollection<DashboardData>(OwnedDashboardDatasPropertyName); }
		}

		#region Core metadata
		[Association("OwnedDocuments-ObjectOwner")]
		[ModelDefault("AllowEdit", "False")]
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<Document> OwnedDocuments
		{
			get { return GetCollection<Document>(OwnedDocumentsPropertyName); }
		}

		#region Core metadata
		[Association("OwnedStoredViews-ObjectOwner")]
		[ModelDefault("AllowEdit", "False")]
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<StoredView> OwnedStoredViews
		{
			get { return GetCollection<StoredView>(OwnedStoredViewsPropertyName); }
		}

		#region Core metadata
		/// <summary>
		/// The value is computed by CalculateNotificationRecipientGuid, which returns null here. A
		/// subclass must override it to produce a recipient, and the result is stored in the
		/// NotificationRecipientGuid column.
		/// </summary>
		[PersistentAlias("notificationRecipientGuid")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public Guid? NotificationRecipientGuid
		{
			get { return GetCalculatedPropertyValue<Guid?>(NotificationRecipientGuidPropertyName, ref notificationRecipientGuid); }
		}
		#region Core metadata
		[Persistent("NotificationRecipientGuid")]
		#endregion Core metadata
		private Guid? notificationRecipientGuid;

		/// <summary>
		/// Each concrete user type must supply the address used for notifications.
		/// </summary>
		public abstract string GetNotificationEmailAddress();

		#region Core metadata
		[ImmediatePostData(true)]
		#endregion Core metadata
		public bool IsNotificationAboutMyChangesEnabled
		{
			get { return isNotificationAboutMyChangesEnabled; }
			set { SetPropertyValue(IsNotificationAboutMyChangesEnabledPropertyName, ref isNotificationAboutMyChangesEnabled, value); }
		}

		#region Core metadata
		[DevExpress.Xpo.Aggregated]
		[Association("VisibilityLinks-User")]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<VisibilityLink> VisibilityLinks
		{
			get { return GetCollection<VisibilityLink>(VisibilityLinksPropertyName); }
		}

		#region Core metadata
		[Association("WorkflowTransitionRecords-User")]
		#endregion Core metadata
		public DevExpress.Xpo.XPCollection<WorkflowTransitionRecord> WorkflowTransitionRecords
		{
			get { return GetCollection<WorkflowTransitionRecord>(WorkflowTransitionRecordsPropertyName); }
		}

		#region Core metadata
		[NonCloneable]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public int? ObjectOwnerId
		{
			get { return objectOwnerId; }
			set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
		}

		#region Core metadata
		[Size(100)]
		[NonCloneable]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public string ObjectOwnerName
		{
			get { return objectOwnerName; }
			set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value)); }
		}

		#region Core metadata
		[Size(100)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[NonCloneable]
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		#endregion Core metadata
		public string ObjectLastUpdateAuthorName
		{
			get { return objectLastUpdateAuthorName; }
			set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value)); }
		}

		#region Fields
		public const bool IsActiveDefaultValue = true;
		public const ElrivioPosition NewTabPositionDefaultValue = ElrivioPosition.Last;
		public const ElrivioLayoutLocation TabHeaderLocationDefaultValue = ElrivioLayoutLocation.Top;

		private bool changePasswordOnFirstLogon;
		[Persistent("DateInsert")]
		[ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter))]
		private DateTime dateInsert;
		[Persistent("DateUpdate")]
		[ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter))]
		private DateTime dateUpdate;
		private int failedLoginCount;
		private DateTime? failedLoginLastDate;
		private DateTime? failedLoginLockDate;
		private Guid guid;
		private int id;
		private bool isActive;
		private bool isLDAPUser;
		private bool isNotificationAboutMyChangesEnabled;
		private bool isSystemObject;
		private ElrivioLanguage language;
		private ElrivioPosition newTabPosition;
		private int? objectOwnerId;
		private DateTime? passwordDateCreated;
		private ElrivioRegionalFormat regionalFormat;
		private bool resetLayoutOnStartup;
		private ElrivioLayoutLocation tabHeaderLocation;
		private ElrivioOrientation tabHeaderOrientation;
		private string storedPassword = string.Empty;
		private string idOriginal = string.Empty;
		private string lDAPUid = string.Empty;
		private string objectLastUpdateAuthorName = string.Empty;
		private string objectOwnerName = string.Empty;
		private string userName = string.Empty;
		private string userPrincipalName = string.Empty;

		/// <summary>
		/// These name constants are passed to SetPropertyValue, OnChangedCore and RegisterEntity. A
		/// constant must match the property name it stands for, or change tracking and the
		/// calculated-property lookups stop matching.
		/// </summary>
		public const string StoredPasswordPropertyName = "StoredPassword";
		public const string ChangePasswordOnFirstLogonPropertyName = "ChangePasswordOnFirstLogon";
		public const string DateInsertPropertyName = "DateInsert";
		public const string DateUpdatePropertyName = "DateUpdate";
		public const string FailedLoginCountPropertyName = "FailedLoginCount";
		public const string FailedLoginLastDatePropertyName = "FailedLoginLastDate";
		public const string FailedLoginLockDatePropertyName = "FailedLoginLockDate";
		public const string GuidPropertyName = "Guid";
		public const string IdPropertyName = "Id";
		public const string IdOriginalPropertyName = "IdOriginal";
		public const int IdOriginalPropertySize = 255;
		public const string IsActivePropertyName = "IsActive";
		public const string IsLDAPUserPropertyName = "IsLDAPUser";
		public const string IsNotificationAboutMyChangesEnabledPropertyName = "IsNotificationAboutMyChangesEnabled";
		public const string IsSystemObjectPropertyName = "IsSystemObject";
		public const string LanguagePropertyName = "Language";
		public const string LDAPUidPropertyName = "LDAPUid";
		/// <summary>
		/// -1 is the same value as SizeAttribute.Unlimited used on LDAPUid, which keeps the fluent
		/// registration and the attribute in agreement.
		/// </summary>
		public const int LDAPUidPropertySize = -1;
		public const string NewTabPositionPropertyName = "NewTabPosition";
		public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
		public const int ObjectLastUpdateAuthorNamePropertySize = 100;
		public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
		public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
		public const int ObjectOwnerNamePropertySize = 100;
		public const string PasswordDateCreatedPropertyName = "PasswordDateCreated";
		public const string RegionalFormatPropertyName = "RegionalFormat";
		public const string ResetLayoutOnStartupPropertyName = "ResetLayoutOnStartup";
		public const string TabHeaderLocationPropertyName = "TabHeaderLocation";
		public const string TabHeaderOrientationPropertyName = "TabHeaderOrientation";
		public const string UserNamePropertyName = "UserName";
		public const int UserNamePropertySize = 255;
		public const string UserPrincipalNamePropertyName = "UserPrincipalName";
		public const int UserPrincipalNamePropertySize = 255;
		public const string AccountTypePropertyName = "AccountType";
		public const string NamePropertyName = "Name";
		public const int NamePropertySize = 255;
		public const string NotificationRecipientGuidPropertyName = "NotificationRecipientGuid";
		public const string OidPropertyName = "Oid";
		/// <summary>
		/// Both the database alias and the in-memory alias of Oid resolve to Guid.
		/// </summary>
		public const string OidAliasExpression = "Guid";
		public const string OidAliasExpressionInMemory = "Guid";
		public const string ApiTokensPropertyName = "ApiTokens";
		public const string CreatedCommentsPropertyName = "CreatedComments";
		public const string LastModifiedCommentsPropertyName = "LastModifiedComments";
		public const string ModelDifferencePropertyName = "ModelDifference";
		public const string OwnedDashboardDatasPropertyName = "OwnedDashboardDatas";
		public const string OwnedDocumentsPropertyName = "OwnedDocuments";
		public const string OwnedStoredViewsPropertyName = "OwnedStoredViews";
		public const string RolesPropertyName = "Roles";
		public const string UserToRoleLinksPropertyName = "UserToRoleLinks";
		public const string VisibilityLinksPropertyName = "VisibilityLinks";
		public const string WorkflowTransitionRecordsPropertyName = "WorkflowTransitionRecords";
		#endregion Fields

		/// <summary>
		/// Session metadata key used as a one-shot flag. Registering an AccountType recalculation
		/// adds the key. The next calculation then bulk-loads pending users' role links and removes
		/// the key, so the prefetch runs once per batch of registrations.
		/// </summary>
		private const string PREFETCH_KEY = "SecuritySystem - User.AccountType calculated requires prefetch of roles";

		#region Core metadata
		/// <summary>
		/// The current impersonation is kept only in memory, never persisted, and is exposed
		/// through GetCurrentImpersonation and SetCurrentImpersonation.
		/// </summary>
		[Browsable(false)]
		[NonPersistent]
		private UserImpersonation _userImpersonationInSecurityObjectSpaceUser;
		#endregion Core metadata

		#endregion XpoModel

		#region User architecture attributes
		/// <summary>
		/// SynchronizeWithLDAPUserCore sets this to the directory record it was last given, and
		/// OnSavedCore clears it. It is only meaningful between a synchronization and the next
		/// save.
		/// </summary>
		[MemberDesignTimeVisibility(false)]
		[Browsable(false)]
		#region Core metadata
		[NonPersistent]
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		#endregion Core metadata
		public LDAPUser LDAPUserFromSynchronizationContext { get; private set; }
		#endregion User architecture attributes

		#region Constructors
		public PermissionPolicyUser(Session session)
			: base(session)
		{
		}

		/// <summary>
		/// This runs only for newly created objects, not for loaded ones. The base call comes
		/// first, then Guid is set, then the per-user UI defaults are copied from the
		/// configuration.
		/// </summary>
		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();
			Guid = ElrivioObjectMetadata.SessionIdentificator;
			AfterConstructionCore();
		}

		#region Core members
		private void AfterConstructionCore()
		{
			// Reads the configuration through this object's own session. Language, regional format
			// and the three tab layout settings start equal to the general defaults, and the user
			// can change them afterwards.
			var cfg = SystemSetup.GetConfiguration(ElrivioSession);
			Language = cfg.General_Language;
			RegionalFormat = cfg.General_RegionalFormat;
			TabHeaderLocation = cfg.General_TabHeaderLocation;
			TabHeaderOrientation = cfg.General_TabHeaderOrientation;
			NewTabPosition = cfg.General_NewTabPosition;
		}
		#endregion Core members
		#endregion Constructors

		#region XpoCallbackEvent handling
		protected override void OnLoading()
		{
			base.OnLoading();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}

		/// <summary>
		/// Base handling runs first, and then OnChangedCore schedules the recalculation of the
		/// calculated properties that depend on the changed member.
		/// </summary>
		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
			OnChangedCore(memberInfo, propertyName, oldValue, newValue);
		}

		#region Core members

		/// <summary>
		/// When IdOriginal changes, AccountType is recalculated only if either the old or the new
		/// value equals one of the two system identities. For example, changing "x" to "y"
		/// schedules nothing, while changing a system identity to "y" schedules a recalculation and
		/// AccountType drops out of SystemAccount. When UserName changes, Name is scheduled for
		/// recomputation through ComposeName.
		/// </summary>
		private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			if (propertyName == IdOriginalPropertyName)
			{
				string sysAdminIdOriginalNewValue = GenerateSysAdminIdOriginal();
				string systemIdOriginalNewValue = GenerateSystemIdOriginal();
				if (oldValue is string idOriginalOldValue)
				{
					if ((idOriginalOldValue == sysAdminIdOriginalNewValue) || (idOriginalOldValue == systemIdOriginalNewValue))
					{
						RegisterAccountTypeRequest();
					}
				}
				if (newValue is string idOriginalNewValue)
				{
					if ((idOriginalNewValue == sysAdminIdOriginalNewValue) || (idOriginalNewValue == systemIdOriginalNewValue))
					{
						RegisterAccountTypeRequest();
					}
				}
			}
			if (propertyName == UserNamePropertyName)
			{
				this.RegisterPropertyUpdateRequest(NamePropertyName);
			}
		}
		#endregion Core members
		#endregion XpoCallbackEvent handling

		#region DXSaveMethod handling
		/// <summary>
		/// The base call runs before the stamps. A blank IdOriginal gets the Guid text, so every
		/// saved user has a non-empty identity. One value of now is used for both dates, so a new
		/// user saves with DateInsert equal to DateUpdate.
		/// </summary>
		protected override void OnSavingInternal()
		{
			base.OnSavingInternal();

			if (string.IsNullOrWhiteSpace(IdOriginal))
			{
				IdOriginal = Guid.ToString();
			}
			ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
			var now = DateTimeProvider.Now;
			if (IsNewObject)
			{
				SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
			}
			SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
		}

		/// <summary>
		/// After a successful save the synchronization context is cleared, so a later save does not
		/// see an outdated directory record.
		/// </summary>
		protected override void OnSavedInternal()
		{
			base.OnSavedInternal();
			OnSavedCore();
		}
		#region Core members
		private void OnSavedCore()
		{
			LDAPUserFromSynchronizationContext = null;
		}
		#endregion Core members
		#endregion DXSaveMethod handling

		#region DXDeleteMethod handling
		/// <summary>
		/// Deleting runs the administrator check in delete mode. If this is the last existing
		/// administrator, the check throws and the deletion is stopped.
		/// </summary>
		protected override void OnDeletingInternal()
		{
			base.OnDeletingInternal();
			OnDeletingCore();
		}
		#region Core members

		private void OnDeletingCore()
		{
			ValidateExistsAtleastOneAdministratorAccountInApplication(true);
		}
		#endregion Core members

		/// <summary>
		/// Setting ModelDifference to null after deletion goes through its setter, which clears the
		/// User reference on the linked ModelDifference.
		/// </summary>
		protected override void OnDeletedInternal()
		{
			base.OnDeletedInternal();
			ModelDifference = null;
		}
		#endregion DXDeleteMethod handling

		#region IXpoPersistentObject members
		/// <summary>
		/// Each calculated property asks here for its update action. The base class is handled
		/// first, and then this class adds its own three calculations.
		/// </summary>
		public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);

			#region Core members
			InitializePropertyCalculation(property);
			#endregion Core members
		}

		#region Core members
		/// <summary>
		/// This attaches the update actions for Name, AccountType and NotificationRecipientGuid.
		/// Property names not listed are left unchanged for the base class.
		/// </summary>
		private void InitializePropertyCalculation(CalculatedProperty property)
		{
			if (property.PropertyName == NamePropertyName)
			{
				property.UpdateAction = () => ComposeName();
			}
			else if (property.PropertyName == AccountTypePropertyName)
			{
				// The order of checks decides the outcome. A user whose IdOriginal is a system
				// identity stays SystemAccount even if it holds the ADMINISTRATOR role. Otherwise
				// any link whose Role is not null or deleted and whose Code is exactly
				// "ADMINISTRATOR" gives AdministratorAccount. For example, links to roles "EDITOR"
				// and "ADMINISTRATOR" yield AdministratorAccount, and with no links the result is
				// Users.
				property.UpdateAction = () =>
				{
					// The role links are loaded in bulk first, so the UserToRoleLinks scan below
					// does not query once per user when many users are recalculated in one
					// session.
					PrefetchRolesIfNeeded(ElrivioSession);

					// Check for SystemAccount
					if (IsSystemAccountCore())
					{
						return SecurityAccountType.SystemAccount;
					}

					// Check for AdministratorAccount based on its roles
					if (UserToRoleLinks.Any(x => VELTETOR.Enterprise.ElrivioBaseObjectExtension.NotNullOrDeleted(VELTETOR.Enterprise.ElrivioBaseObjectExtension.NotNullOrDeleted(x)?.Role)?.Code == "ADMINISTRATOR"))
					{
						return SecurityAccountType.AdministratorAccount;
					}

					return SecurityAccountType.Users;
				};
				// Each time an AccountType recalculation is registered, the prefetch flag is added
				// to the session. Only the presence of the key matters; its value is null.
				property.RelatedRegistrationActions.Add(() =>
				{
					ElrivioSession.SetMetadataValue(PREFETCH_KEY, null);
				});
			}
			else if (property.PropertyName == NotificationRecipientGuidPropertyName)
			{
				property.UpdateAction = () => CalculateNotificationRecipientGuid();
			}
		}

		/// <summary>
		/// The default is null, meaning no recipient. Overrides supply the value stored in
		/// NotificationRecipientGuid.
		/// </summary>
		protected virtual Guid? CalculateNotificationRecipientGuid()
		{
			return null;
		}

		/// <summary>
		/// When the flag is present, PreFetch loads UserToRoleLinks in a single batch for every
		/// in-memory user that is pending save and has not loaded the collection yet. The flag is
		/// removed even if there was nothing to load, so the next calculation skips this work until
		/// a new registration adds the key again.
		/// </summary>
		private static void PrefetchRolesIfNeeded(IElrivioSession session)
		{
			if (session.HasMetadataValue(PREFETCH_KEY))
			{
				PermissionPolicyUser[] usersToPrefetch = session.FindObjectsInMemory<PermissionPolicyUser>(false)
					.Where(x => x.IsObjectToSave && !x.UserToRoleLinks.IsLoaded)
					.ToArray();
				if (usersToPrefetch.Length != 0)
				{
					session.PreFetch(usersToPrefetch, new[] { UserToRoleLinksPropertyName });
				}
				session.RemoveMetadataValue(PREFETCH_KEY);
			}
		}
		#endregion Core members
		#endregion IXpoPersistentObject members

		#region IXpoBaseModelItemCheck
		/// <summary>
		/// The model check runs the administrator check in non-delete mode. That mode catches an
		/// existing user losing AccountType AdministratorAccount.
		/// </summary>
		protected override void CheckModel()
		{
			base.CheckModel();
			CheckModelCore();
		}

		#region Core members
		private void CheckModelCore()
		{
			ValidateExistsAtleastOneAdministratorAccountInApplication(false);
		}
		#endregion Core members
		#endregion IXpoBaseModelItemCheck

		#region Entity registration
		/// <summary>
		/// This is a fluent registration that mirrors the attributes above. It maps to the parent
		/// table, is abstract, uses deferred deletion and optimistic locking, and carries a fixed
		/// TypeId. Each property is listed with its kind (persistent, read-only persistent,
		/// calculated, alias or association) and its audit and notification flags. Property names
		/// come from the constants, and getter and setter lambdas route through the public
		/// properties. Because of that routing, writes made through the model still trigger
		/// OnChangedCore.
		/// </summary>
		public static void RegisterEntity(XpoEx.Core.ModelBuilder modelBuilder)
		{
			var entity = modelBuilder.Entity<PermissionPolicyUser>()
				.MapInheritance(MapInheritanceType.ParentTable)
				.DeferredDeletion(true)
				.OptimisticLocking(true)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("5f3468c1-ab67-4e35-bc83-422c0d4cf383"));
			entity.IsAbstract(true);
			entity.ModelSource(XpoEx.XpoModelSource.Code);

			entity.Property<bool>(ChangePasswordOnFirstLogonPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.ChangePasswordOnFirstLogon).Setter((obj, value) => obj.ChangePasswordOnFirstLogon = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<DateTime>(DateInsertPropertyName).MemberType(XpoEx.ElrivioMemberType.ReadOnlyPersistent)
				.Getter(x => x.DateInsert)
				.ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
			entity.Property<DateTime>(DateUpdatePropertyName).MemberType(XpoEx.ElrivioMemberType.ReadOnlyPersistent)
				.Getter(x => x.DateUpdate)
				.ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
			entity.Property<int>(FailedLoginCountPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.FailedLoginCount).Setter((obj, value) => obj.FailedLoginCount = value)
				.NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<DateTime?>(FailedLoginLastDatePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.FailedLoginLastDate).Setter((obj, value) => obj.FailedLoginLastDate = value)
				.ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<DateTime?>(FailedLoginLockDatePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.FailedLoginLockDate).Setter((obj, value) => obj.FailedLoginLockDate = value)
				.ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<Guid>(GuidPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value)
				.NonCloneable(true).IsAuditable(true).IsNotifiable(false);
			entity.Property<int>(IdPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.Id).Setter((obj, value) => obj.Id = value)
				.Key(true).IsAuditable(false).IsNotifiable(false);
			entity.Property<string>(IdOriginalPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value)
				.Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
			entity.Property<bool>(IsActivePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.IsActive).Setter((obj, value) => obj.IsActive = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<bool>(IsLDAPUserPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.IsLDAPUser).Setter((obj, value) => obj.IsLDAPUser = value)
				.NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<bool>(IsNotificationAboutMyChangesEnabledPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.IsNotificationAboutMyChangesEnabled).Setter((obj, value) => obj.IsNotificationAboutMyChangesEnabled = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<bool>(IsSystemObjectPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.IsSystemObject).Setter((obj, value) => obj.IsSystemObject = value)
				.NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<string>(LDAPUidPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.LDAPUid).Setter((obj, value) => obj.LDAPUid = value)
				.Size(LDAPUidPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<string>(NamePropertyName).MemberType(XpoEx.ElrivioMemberType.Calculated)
				.Getter(x => x.Name)
				.Size(NamePropertySize).IsAuditable(true).IsNotifiable(true);
			entity.Property<Guid?>(NotificationRecipientGuidPropertyName).MemberType(XpoEx.ElrivioMemberType.Calculated)
				.Getter(x => x.NotificationRecipientGuid)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
				.Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
			entity.Property<int?>(ObjectOwnerIdPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value)
				.NonCloneable(true).IsAuditable(false).IsNotifiable(false);
			entity.Property<string>(ObjectOwnerNamePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value)
				.Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
			entity.Property<Guid>(OidPropertyName).MemberType(XpoEx.ElrivioMemberType.PersistentAlias)
				.Getter(x => x.Oid)
				.PersistentAlias(OidAliasExpression, OidAliasExpressionInMemory).IsAuditable(false).IsNotifiable(false);
			entity.Property<DateTime?>(PasswordDateCreatedPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.PasswordDateCreated).Setter((obj, value) => obj.PasswordDateCreated = value)
				.ValueConverter(typeof(ElrivioXpoVC.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<bool>(ResetLayoutOnStartupPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.ResetLayoutOnStartup).Setter((obj, value) => obj.ResetLayoutOnStartup = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<string>(UserNamePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.UserName).Setter((obj, value) => obj.UserName = value)
				.Size(UserNamePropertySize).IsAuditable(true).IsNotifiable(true);
			entity.Property<string>(UserPrincipalNamePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.UserPrincipalName).Setter((obj, value) => obj.UserPrincipalName = value)
				.Size(UserPrincipalNamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
			entity.Property<SecurityAccountType>(AccountTypePropertyName).MemberType(XpoEx.ElrivioMemberType.Calculated)
				.Getter(x => x.AccountType)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<DevExpress.Xpo.XPCollection<ApiToken>>(ApiTokensPropertyName)
				.Association("ApiTokens-ApiTokenOwner", XpoEx.Core.AssociationType.OneToMany).Aggregated(true)
				.Getter(x => x.ApiTokens);
			entity.Property<DevExpress.Xpo.XPCollection<Comment>>(CreatedCommentsPropertyName)
				.Association("CreatedComments-CreatedBy", XpoEx.Core.AssociationType.OneToMany)
				.Getter(x => x.CreatedComments);
			entity.Property<ElrivioLanguage>(LanguagePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.Language).Setter((obj, value) => obj.Language = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<DevExpress.Xpo.XPCollection<Comment>>(LastModifiedCommentsPropertyName)
				.Association("LastModifiedComments-LastModifiedBy", XpoEx.Core.AssociationType.OneToMany)
				.Getter(x => x.LastModifiedComments);
			entity.Property<ModelDifference>(ModelDifferencePropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Association("ModelDifference-User", XpoEx.Core.AssociationType.OneToOne)
				.Getter(x => x.ModelDifference).Setter((obj, value) => obj.ModelDifference = value)
				.IsAuditable(true).IsNotifiable(true).Delayed(true);
			entity.Property<ElrivioPosition>(NewTabPositionPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.NewTabPosition).Setter((obj, value) => obj.NewTabPosition = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<DevExpress.Xpo.XPCollection<DashboardData>>(OwnedDashboardDatasPropertyName)
				.Association("OwnedDashboardDatas-ObjectOwner", XpoEx.Core.AssociationType.OneToMany).NonCloneable(true)
				.Getter(x => x.OwnedDashboardDatas);
			entity.Property<DevExpress.Xpo.XPCollection<Document>>(OwnedDocumentsPropertyName)
				.Association("OwnedDocuments-ObjectOwner", XpoEx.Core.AssociationType.OneToMany).NonCloneable(true)
				.Getter(x => x.OwnedDocuments);
			entity.Property<DevExpress.Xpo.XPCollection<StoredView>>(OwnedStoredViewsPropertyName)
				.Association("OwnedStoredViews-ObjectOwner", XpoEx.Core.AssociationType.OneToMany).NonCloneable(true)
				.Getter(x => x.OwnedStoredViews);
			entity.Property<ElrivioRegionalFormat>(RegionalFormatPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.RegionalFormat).Setter((obj, value) => obj.RegionalFormat = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<IList<PermissionPolicyRole>>(RolesPropertyName)
				.Aggregated(true).ManyToManyAlias(UserToRoleLinksPropertyName, "Role")
				.Getter(x => x.Roles);
			entity.Property<ElrivioLayoutLocation>(TabHeaderLocationPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.TabHeaderLocation).Setter((obj, value) => obj.TabHeaderLocation = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<ElrivioOrientation>(TabHeaderOrientationPropertyName).MemberType(XpoEx.ElrivioMemberType.Persistent)
				.Getter(x => x.TabHeaderOrientation).Setter((obj, value) => obj.TabHeaderOrientation = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<DevExpress.Xpo.XPCollection<UserToRoleLink>>(UserToRoleLinksPropertyName)
				.Association("UserToRoleLinks-User", XpoEx.Core.AssociationType.OneToMany).Aggregated(true)
				.Getter(x => x.UserToRoleLinks);
			entity.Property<DevExpress.Xpo.XPCollection<VisibilityLink>>(VisibilityLinksPropertyName)
				.Association("VisibilityLinks-User", XpoEx.Core.AssociationType.OneToMany).Aggregated(true)
				.Getter(x => x.VisibilityLinks);
			entity.Property<DevExpress.Xpo.XPCollection<WorkflowTransitionRecord>>(WorkflowTransitionRecordsPropertyName)
				.Association("WorkflowTransitionRecords-User", XpoEx.Core.AssociationType.OneToMany)
				.Getter(x => x.WorkflowTransitionRecords);
		}
		#endregion Entity registration

		#region Core members
		/// <summary>
		/// A null record changes nothing. Otherwise the identity fields are copied in, the user is
		/// marked as LDAP and is never forced to change password. IsActive is set only for new
		/// users, so an existing account that was deactivated stays inactive. The record is kept
		/// for use during the save, and the virtual hook runs last so overrides see the base
		/// mapping already applied.
		/// </summary>
		internal void SynchronizeWithLDAPUserCore(LDAPUser ldapUser)
		{
			if (ldapUser is null)
			{
				return;
			}

			UserName = ldapUser.UserName;
			// The directory object's GUID is preferred. The distinguished name is used only when
			// no GUID is available.
			LDAPUid = ldapUser.ActiveDirectoryObjectGuid?.ToString() ?? ldapUser.DistinguishedName;
			UserPrincipalName = ldapUser.UserPrincipalName;
			IsLDAPUser = true;
			ChangePasswordOnFirstLogon = false;
			if (IsNewObject)
			{
				IsActive = true;
			}
			LDAPUserFromSynchronizationContext = ldapUser;

			// Additional mappings from user AD object
			SynchronizeWithLDAPUser(ldapUser);
		}

		/// <summary>
		/// Additional mappings from user Active Directory object.
		/// </summary>
		/// <param name="ldapUser"></param>
		protected virtual void SynchronizeWithLDAPUser(LDAPUser ldapUser)
		{ }

		/// <summary>
		/// Calculates Name for current user. Virtual to allow overrides for custom formats.
		/// </summary>
		/// <returns></returns>
		protected virtual string ComposeName()
		{
			if (UserName?.Contains('\\') == true)
			{
				int idx = UserName.IndexOf('\\');
				if (idx + 1 < UserName.Length)
				{
					return UserName.Substring(idx + 1);
				}
			}
			return UserName;
		}

		/// <summary>
		/// Null or deleted roles are silently ignored, and no check is made for duplicates.
		/// </summary>
		public void AddRole(PermissionPolicyRole role)
		{
			if (!role.IsNullOrDeleted())
			{
				Roles.Add(role);
			}
		}

		#region User architecture attributes
		public void SetUserName(string userName)
		{
			if (string.IsNullOrWhiteSpace(userName))
			{
				throw new ArgumentNullException("userName", LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_Security_Strategy_SecuritySystemUser_SetUserName_UserNameNullException);
			}

			string[] userNameComponents = userName.Trim().Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			if (userNameComponents.Length < 1 || userNameComponents.Length > 2)
			{
				throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_Security_Strategy_SecuritySystemUser_SetUserName_InvalidFormat);
			}
			if (userNameComponents.Length == 2)
			{
				UserName = userNameComponents[1].Trim();
				return;
			}
			if (userNameComponents.Length == 1)
			{
				UserName = userNameComponents[0].Trim();
				return;
			}
		}
		#endregion User architecture attributes

		#region Validation
		/// <summary>
		/// The check runs only for users already in the database. It covers two cases: a save where
		/// AccountType changed away from AdministratorAccount, and a delete where the user is still
		/// an unchanged administrator. Any other case returns without checks. The loaded users are
		/// checked first and the database afterwards, because the in-memory state may not be saved
		/// yet. If no administrator remains, ModelValidationException is thrown.
		/// </summary>
		private void ValidateExistsAtleastOneAdministratorAccountInApplication(bool isDeleting)
		{
			bool revokeAdminAccess = !IsNewObject && !isDeleting && (AccountType != SecurityAccountType.AdministratorAccount) && IsPropertyChanged(AccountTypePropertyName);
			bool changeUserToAdmin = !IsNewObject && isDeleting && (AccountType == SecurityAccountType.AdministratorAccount) && !IsPropertyChanged(AccountTypePropertyName);
			if (revokeAdminAccess || changeUserToAdmin)
			{
				HashSet<int> changedUsersInMemory = new HashSet<int>(10);
				// Deleted users, and this user when deleting, cannot count as administrators.
				// Their Ids are still collected so the database query does not count their stored
				// rows. A new deleted object has no row, so it is skipped.
				foreach (var user in ElrivioSession.FindObjectsInMemory<PermissionPolicyUser>(true))
				{
					if (user.IsDeleted || (isDeleting && user == this))
					{
						if (!user.IsNewObject)
						{
							changedUsersInMemory.Add(user.Id);
						}
						continue;
					}
					// Any remaining in-memory administrator settles the check at once, including
					// one not yet saved.
					if (user.AccountType == SecurityAccountType.AdministratorAccount)
					{
						return;
					}
					// An existing user that will be saved may have an AccountType in the database
					// that is out of date, so its row is excluded. Its in-memory value has already
					// been checked in this loop.
					if (!user.IsNewObject && user.IsObjectToSave)
					{
						changedUsersInMemory.Add(user.Id);
					}
				}
				// Only database rows not already judged in memory are queried. For example, when
				// deleting admin 5 while unloaded admin 9 exists, the query excludes 5, still
				// finds 9, and the delete goes ahead.
				var query = ElrivioSession.Query<PermissionPolicyUser>()
					.Where(x => x.AccountType == SecurityAccountType.AdministratorAccount);
				if (changedUsersInMemory.Count > 0)
				{
					query = query.Where(x => !changedUsersInMemory.Contains(x.Id));
				}
				if (!query.Any())
				{
					throw ModelValidationException.User(LocalizationResource.PermissionPolicyUser_There_Must_Be_At_Least_One_Active_User_In_Administrator_Role);
				}
			}
		}
		#endregion Validation

		#region ToString
		/// <summary>
		/// Returns the UserName, or the base text when UserName is empty or whitespace.
		/// </summary>
		public override string ToString()
		{
			if (!string.IsNullOrWhiteSpace(UserName))
			{
				return UserName;
			}
			return base.ToString();
		}
		#endregion ToString

		#region Roles
		/// <summary>
		/// The role code must match exactly, including case. A blank code always returns false. The
		/// roles are taken from GetRolesWithCode, so after flagging they come from the security
		/// cache.
		/// </summary>
		public bool HasRole(string roleCode)
		{
			if (string.IsNullOrWhiteSpace(roleCode))
			{
				return false;
			}
			return GetRolesWithCode().Any(x => x.Code == roleCode);
		}

		/// <summary>
		/// A null list returns false, and an empty list also gives false because nothing can match.
		/// </summary>
		public bool HasAnyRole(IEnumerable<string> codes)
		{
			if (codes == null)
			{
				return false;
			}
			return GetRolesWithCode().Any(x => codes.Contains(x.Code));
		}
		#endregion Roles

		#region PermissionPolicyUser
		/// <summary>
		/// Callers use this to force AccountType to be recomputed after changing role links, which
		/// OnChangedCore does not watch.
		/// </summary>
		public void RegisterAccountTypeRequest()
		{
			this.RegisterPropertyUpdateRequest(AccountTypePropertyName);
		}

		/// <summary>
		/// The candidate is checked against the stored hash by the cryptographer's verify delegate.
		/// The plain text is never compared directly.
		/// </summary>
		public bool ComparePassword(string password)
		{
			return PasswordCryptographer.VerifyHashedPasswordDelegate(storedPassword, password);
		}
		/// <summary>
		/// System accounts skip the password policy. All other accounts must pass
		/// ElrivioPasswordValidator, or a PasswordPolicyViolationException is thrown before anything is
		/// stored.
		/// </summary>
		public void SetPassword(string password)
		{
			// AccountType is computed from IdOriginal, so only the two generated system identities
			// skip the policy. Any policy error at all stops the call before StoredPassword or
			// PasswordDateCreated are changed.
			if (AccountType != SecurityAccountType.SystemAccount)
			{
				var errors = ElrivioPasswordValidator.Validate(this, password);
				if (errors.Count > 0)
				{
					throw PasswordPolicyViolationException.Create();
				}
			}
			SetPasswordWithoutSecurityCheck(password);
		}

		/// <summary>
		/// The password policy is not checked when this is called through the
		/// IAuthenticationStandardUser interface. The value is hashed and stored directly.
		/// </summary>
		void IAuthenticationStandardUser.SetPassword(string password)
		{
			SetPasswordWithoutSecurityCheck(password);
		}

		private void SetPasswordWithoutSecurityCheck(string password)
		{
			// The hash and its timestamp are written together, so PasswordDateCreated always
			// reflects the latest stored hash.
			StoredPassword = PasswordCryptographer.HashPasswordDelegate(password);
			PasswordDateCreated = DateTimeProvider.Now;
		}

		/// <summary>
		/// Supplies the Language editor's choices, referenced by name in the
		/// EnumPropertyEditorOptions attribute.
		/// </summary>
		public IEnumerable LanguageDataSource()
		{
			return XpoCache.Localization.SupportedLanguages;
		}

		/// <summary>
		/// Returns the stored hash unchanged, because only the hash is ever kept.
		/// </summary>
		public string GetEncryptedPassword()
		{
			return StoredPassword;
		}
		#endregion PermissionPolicyUser

		#region IPermissionPolicyUser
		/// <summary>
		/// After FlagCurrentUserInSecuritySystem, roles come from the security cache. Before that,
		/// the persistent Roles list is used, filtered to entries that implement IRoleWithCode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IRoleWithCode> GetRolesWithCode()
		{
			if (UserInSecurityCache != null)
			{
				return UserInSecurityCache.GetPermissionPolicyRoles().OfType<IRoleWithCode>();
			}
			return Roles.OfType<IRoleWithCode>();
		}
		#endregion IPermissionPolicyUser

		#region SecuritySystemUser
		/// <summary>
		/// These methods get and set the non-persistent impersonation field, which is neither saved
		/// nor tracked as a change.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public VELTETOR.Enterprise.BusinessModelling.Security.UserImpersonation GetCurrentImpersonation()
		{
			return this._userImpersonationInSecurityObjectSpaceUser;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetCurrentImpersonation(VELTETOR.Enterprise.BusinessModelling.Security.UserImpersonation impersonation)
		{
			this._userImpersonationInSecurityObjectSpaceUser = impersonation;
		}

		/// <summary>
		/// This is true when IdOriginal equals either generated system identity. AccountType's
		/// update action checks it first, and an override changes which users count as system
		/// accounts.
		/// </summary>
		protected virtual bool IsSystemAccountCore()
		{
			return (IdOriginal == GenerateSystemIdOriginal()) || (IdOriginal == GenerateSysAdminIdOriginal());
		}

		/// <summary>
		/// The string is decoded from the embedded Base64 constant as UTF-8 on every call.
		/// IsSystemAccountCore and OnChangedCore compare IdOriginal against it.
		/// </summary>
		public static string GenerateSysAdminIdOriginal()
		{
			byte[] data = System.Convert.FromBase64String("U3lzQWRtaW5fZWE4YWZjM2ItZmU4Mi00ODcxLWIyOTAtMjFlZDMxZTk4NWY2");
			string sysAdminIdOriginal = System.Text.Encoding.UTF8.GetString(data);
			return sysAdminIdOriginal;
		}

		/// <summary>
		/// Decoded the same way from its own constant. It is the second identity that makes
		/// AccountType SystemAccount.
		/// </summary>
		public static string GenerateSystemIdOriginal()
		{
			byte[] data = System.Convert.FromBase64String("U3lzQWRtaW5fYTQ5OTg5M2ItZmU4Mi00NGI0LWIyOTAtMjFlZDMxZTk4NWY3");
			string sysAdminIdOriginal = System.Text.Encoding.UTF8.GetString(data);
			return sysAdminIdOriginal;
		}
		#endregion SecuritySystemUser
		#endregion Core members

		/// <summary>
		/// The cache is null until the security system flags this user, and every role and
		/// permission member below checks it for null first.
		/// </summary>
		UserInSecurityCache UserInSecurityCache { get; set; }
		/// <summary>
		/// Each call replaces the previous cache with one built from the given roles.
		/// </summary>
		public void FlagCurrentUserInSecuritySystem(IEnumerable<DummyPermissionPolicyRole> roles)
		{
			this.UserInSecurityCache = new UserInSecurityCache(roles);
		}
		/// <summary>
		/// The method requires a flagged user and throws otherwise. System and administrator
		/// accounts pass every action without a lookup, and only Users-type accounts are checked
		/// against the cached permissions.
		/// </summary>
		bool BmSec.IUserWithActionPermissions.HasActionPermission(string actionId)
		{
			if (UserInSecurityCache == null)
			{
				throw new InvalidOperationException("This method can be called only on user, that is currently logged in security system!");
			}
			if (AccountType != SecurityAccountType.Users)
			{
				return true;
			}
			return UserInSecurityCache.HasActionPermission(actionId);
		}
		/// <summary>
		/// Without the cache, the roles are copied into a new list and wrapped read-only. Later
		/// changes to Roles are not reflected in the returned collection.
		/// </summary>
		System.Collections.Generic.IList<DevExpress.ExpressApp.Security.ISecurityRole> DevExpress.ExpressApp.Security.ISecurityUserWithRoles.Roles
		{
			get
			{
				if (UserInSecurityCache != null)
				{
					return UserInSecurityCache.GetSecurityRoles();
				}
				return new System.Collections.ObjectModel.ReadOnlyCollection<DevExpress.ExpressApp.Security.ISecurityRole>(new List<DevExpress.ExpressApp.Security.ISecurityRole>(Roles));
			}
		}
		/// <summary>
		/// Without the cache, this returns a lazy filter over Roles, so enumerating it later
		/// reflects the current list.
		/// </summary>
		IEnumerable<IPermissionPolicyRole> DevExpress.Persistent.Base.IPermissionPolicyUser.Roles
		{
			get
			{
				if (UserInSecurityCache != null)
				{
					return UserInSecurityCache.GetPermissionPolicyRoles();
				}
				return Roles.OfType<IPermissionPolicyRole>();
			}
		}
		/// <summary>
		/// Unlike the other two Roles views, this one always reads the persistent Roles list, even
		/// when the cache is set.
		/// </summary>
		IEnumerable<IElrivioSecurityRole> IElrivioPermissionPolicyUser.Roles
		{
			get
			{
				return Roles;
			}
		}
		/// <summary>
		/// A null role or a role that is not a PermissionPolicyRole throws. Otherwise it goes
		/// through AddRole, which also skips deleted roles.
		/// </summary>
		void IElrivioPermissionPolicyUser.AddRole(IElrivioSecurityRole role)
		{
			ElrivioArgumentException.ThrowIfNull(role, nameof(role));
			var dbRole = ElrivioArgumentException.ThrowIfNotType<PermissionPolicyRole>(role, nameof(role));
			AddRole(dbRole);
		}
		bool IElrivioSecurityUser.NotificationAboutMyChangesEnabled
		{
			get
			{
				return IsNotificationAboutMyChangesEnabled;
			}
		}
	}
}
