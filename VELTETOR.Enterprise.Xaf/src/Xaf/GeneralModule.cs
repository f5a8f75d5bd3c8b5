/*
 * Registers this module's criteria function operators, exported business types, controllers, view
 * logic factories, model extensions and node generator updaters with the XAF application, and
 * hooks application events in Setup. The constructor registers the operators, fills the
 * exported-type list and adds required modules; the overrides then supply types and model changes
 * for the application to read. Setup wires logon and logoff logging and object-space creation, and
 * takes over the security module's change-password-on-logon popup. The popup, its Closing handler,
 * the cancel handler and the custom change handler share isChangePasswordOnLogonExecuted: if the
 * popup closes before a change completes or a cancel is handled, the application exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Model;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.FunctionOperators;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ActionVisibility;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContainerBarSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContextHelp;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.DeletingInNestedListView;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Filtering;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ListAndDetailView;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Localization;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MasterDetailMode;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelListView;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NavigationItemSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NodesGenerators;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.TreeListSettingsListView;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.FunctionOperators;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf;

/// <summary>
/// Module for the general Xaf layer, and also an IViewLogicProvider through GetViewLogicDelegates.
/// </summary>
public sealed class GeneralModule : ModuleBase, IViewLogicProvider {
	/// <summary>
	/// Set at logon so the logoff message can still name the user. Null means no logon was
	/// recorded, and logoff then writes no log entry.
	/// </summary>
	string userName;

	/// <summary>
	/// Becomes true once the logon password change has been saved or its popup cancelled.
	/// View_Closing reads it to decide whether to exit.
	/// </summary>
	bool isChangePasswordOnLogonExecuted;

	/// <summary>
	/// Calls Register on each function operator type before filling AdditionalExportedTypes. The
	/// list starts with the types from ModelInitializer and then adds the fixed types below.
	/// </summary>
	public GeneralModule() {
		//Function Operators
		SubstractSecondsFromDate.Register();
		GetNumberOfSecondsInTimeSpan.Register();
		DateTimeDiffInTimeSpan.Register();
		IsLockedCriteriaOperator.Register();
		IsCurrentUserInRoleByCodeOperator.Register();
		IsCurrentUserAdministrativeOperator.Register();
		IsCurrentUserAdministratorOperator.Register();
		IsValidEmailOperator.Register();
		IsValidIpAddressOperator.Register();
		IsValidUriOperator.Register();
		IsValidUrlOperator.Register();
		HasOnlyAlphaNumericsOperator.Register();
		CurrentUserGuidOperator.Register();
		IsValidUserNameOperator.Register();
		IsValidCronExpressionOperator.Register();

		foreach (Type component in ModelInitializer.GetEsentAdditionalExportedTypes()) {
			AdditionalExportedTypes.Add(component);
		}

		AdditionalExportedTypes.Add(typeof(ElementWithMissingImage));
		AdditionalExportedTypes.Add(typeof(ElrivioStartupWizard));
		AdditionalExportedTypes.Add(typeof(ObjectDetail));
		AdditionalExportedTypes.Add(typeof(ViewSearch));
		AdditionalExportedTypes.Add(typeof(DesktopApplicationSettings));
		AdditionalExportedTypes.Add(typeof(ObjectEvaluation));
		AdditionalExportedTypes.Add(typeof(IndependentMessageBox));
		AdditionalExportedTypes.Add(typeof(ConditionalAppearanceRulesList));
		AdditionalExportedTypes.Add(typeof(ConditionalAppearanceRule));
		AdditionalExportedTypes.Add(typeof(ElrivioChangePasswordParameters));
		AdditionalExportedTypes.Add(typeof(XafAction));
		AdditionalExportedTypes.Add(typeof(ElrivioLogonParameters));
		AdditionalExportedTypes.Add(typeof(ValidationResultDialog));
		AdditionalExportedTypes.Add(typeof(ElrivioDisplayableValidationResultItem));
		AdditionalExportedTypes.Add(typeof(StandardFormatString));
		AdditionalExportedTypes.Add(typeof(CronExpressionTemplate));
		// The base persistent class and XPO's own type record are exported with the module's
		// business types.
		AdditionalExportedTypes.Add(typeof(PersistentBase));
		AdditionalExportedTypes.Add(typeof(XPObjectType));

		// Adds the Security, ReportsV2 and ConditionalAppearance modules to RequiredModuleTypes,
		// alongside the SystemModule list from GetRequiredModuleTypesCore.
		AddRequiredModules();
	}

	/// <summary>
	/// Exactly three types are declared, and ConditionalAppearanceRule is also in
	/// AdditionalExportedTypes.
	/// </summary>
	protected override IEnumerable<Type> GetDeclaredExportedTypes() {
		return new[] {
			typeof(ConditionalAppearanceRule),
			typeof(ViewSearch),
			typeof(DocumentationPageToView)
		};
	}

	/// <summary>
	/// Returns no updaters, so no database update step runs for any stored version.
	/// </summary>
	public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
		return [];
	}

	/// <summary>
	/// The core list holds only SystemModule. The other required modules come from
	/// AddRequiredModules in the constructor.
	/// </summary>
	protected override ModuleTypeList GetRequiredModuleTypesCore() {
		return new ModuleTypeList(typeof(SystemModule));
	}

	/// <summary>
	/// Yields factories rather than instances. Each call of a delegate builds a new view logic
	/// object, so a caller can create separate logic for each view. Being an iterator, nothing is
	/// built until the sequence is enumerated.
	/// </summary>
	public IEnumerable<Func<ElrivioViewLogic>> GetViewLogicDelegates() {
		yield return () => new AuditRecordViewLogic();
		yield return () => new CustomizeLoginFormViewLogic();
		yield return () => new DetailWinViewLogic();
		yield return () => new DisabledRefreshActionViewLogic();
		yield return () => new GeneralNestedListViewLogic();
		yield return () => new HtmlDashboardViewLogic();
		yield return () => new ObjectDeleteDisabledViewLogic();
		yield return () => new ObjectLockingViewLogic();
		yield return () => new ReportViewLogic();
		yield return () => new SafeDeletingViewLogic();
		yield return () => new SystemObjectViewLogic();
		yield return () => new BaseNonPersistentClassViewLogic();
		yield return () => new IObjectUserOwnerViewLogic();
		yield return () => new IVisibilitySupportedViewLogic();
		yield return () => new DocumentLinkViewLogic();
	}

	protected override IEnumerable<Type> GetDeclaredControllerTypes() {
		return [
			typeof(GeneralWindowController),
			typeof(GeneralViewController),
			typeof(ImportFromLDAPViewController),
			typeof(EnableDisableViewController),
			typeof(ConditionalAppearanceRuleViewController),
			typeof(ConditionalAppearanceManageViewController),
			typeof(SafeDeletingViewController),
			typeof(ObjectEvaluationViewController),
			typeof(PersonViewController), 
			typeof(CommentSupportedViewController),
			typeof(ExtenderSupportedViewController),
			typeof(LinkedObjectViewController),
			typeof(CommentViewController), 
			typeof(NotificationTemplateViewController),
			typeof(WatchersSupportedViewController),
			typeof(SysAdminViewController), 
			typeof(SysAdminWindowController),
			typeof(IndependentMessageBoxViewController),
			typeof(TypePermissionMatrixItemViewController),
			typeof(PermissionPolicyUserViewController),
			typeof(ScriptProviderSysAdminViewController),
			typeof(ScheduledNotificationTemplateSysadminViewController),
			typeof(CustomProcessDataLockingInfoController),
			typeof(ReportDeliveryViewController),
			typeof(ReportViewController),
			typeof(EmailMessageViewController),
			typeof(ElrivioCloneObjectViewController),
			typeof(CreateApiTokenDialogViewController),
			typeof(VisibilityLinkViewController),
			typeof(ElrivioModelDifferenceViewController),
			typeof(ElrivioCopyPredefinedReportsController),
			typeof(ElrivioCustomizeNavigationItemsController),
			typeof(ElrivioShowNavigationItemController),
			typeof(ElrivioObjectMethodActionsViewController),
			typeof(ElrivioLastAdminController),
			typeof(ElrivioChangePasswordController),
			typeof(ElrivioMyDetailsController)
		];
	}

	/// <summary>
	/// Each Add&lt;TNode, TExtension&gt; adds the extension interface's members to every model node
	/// of the first type. The base call runs first, and some extensions go onto several node kinds,
	/// such as translation locking onto five.
	/// </summary>
	public override void ExtendModelInterfaces(ModelInterfaceExtenders extenders) {
		base.ExtendModelInterfaces(extenders);
		extenders.Add<IModelAction, IModelContextHelp>();
		extenders.Add<IModelAction, IModelActionVisibility>();

		extenders.Add<IModelOptions, IModelPromptOnExit>();
		extenders.Add<IModelOptions, IModelDiagnosticInfo>();
		extenders.Add<IModelOptions, IModelNotificationAlerter>();
		extenders.Add<IModelOptions, IModelRefreshOptions>();
		extenders.Add<IModelObjectView, IModelGlobalRefreshView>();

		// Layout locking is offered on list views and detail views alike.
		extenders.Add<IModelListView, IModelLayoutLocking>();
		extenders.Add<IModelDetailView, IModelLayoutLocking>();

		extenders.Add<IModelListView, IModelListViewColumnsLocked>();
		extenders.Add<IModelListView, IMasterDetailModeCanBeManagedByUser>();


		extenders.Add<IModelOptions, IModelNestedListViewDeletingOptions>();
		extenders.Add<IModelOptions, IElrivioModelOptions>();

		//nested list view
		extenders.Add<IModelListView, IModelNestedListViewDeletingListViewSettings>();

		//list and detailView
		extenders.Add<IModelListViewSplitLayout, IModelListAndDetailViewSplitFixedPanelMode>();

		//toolbar settings
		extenders.Add<IModelOptions, IModelBarSettingsExtension>();
		// Context help is added to views as well as to actions.
		extenders.Add<IModelView, IModelContextHelp>();

		//TreeListSettings
		extenders.Add<IModelListView, IModelListViewTreeListSettings>();

		//ContainerBarSetting
		extenders.Add<IModelListView, IModelContainerBarSetting>();
		extenders.Add<IModelViewItem, IModelContainerBarSetting>();

		// Toolbar hiding can be set at three levels: class, object view and view item.
		extenders.Add<IModelClass, IModelClassHideViewToolBar>();
		extenders.Add<IModelObjectView, IModelViewHideViewToolBar>();
		extenders.Add<IModelViewItem, IModelViewHideViewItemToolBar>();

		//MemberSettings
		extenders.Add<IModelMember, IModelMemberRangeSettings>();
		extenders.Add<IModelMember, IModelStringMember>();
		extenders.Add<IModelPropertyEditor, IModelViewMemberRangeSettings>();
		extenders.Add<IModelColumn, IModelViewMemberRangeSettings>();

		//ColumnImageInListView
		extenders.Add<IModelColumn, IModelViewMemberColumnHeader>();
		extenders.Add<IModelPropertyEditor, IModelViewMemberColumnHeader>();
		extenders.Add<IModelMember, IModelMemberColumnHeader>();

		extenders.Add<IModelRootNavigationItems, IElrivioModelNavigationItemsForReports>();
		extenders.Add<IModelNavigationItem, IElrivioModelNavigationItemsForReports>();
		extenders.Add<IModelRootNavigationItems, IElrivioModelNavigationItems>();

		//IElrivioModelListView
		extenders.Add<IModelListView, IElrivioModelListView>();
		extenders.Add<IModelListView, IModelListViewPreviewLineCount>();

		extenders.Add<IModelCommonMemberViewItem, IElrivioModelCommonMemberViewItem>();
		extenders.Add<IModelColumn, IElrivioModelColumn>();

		extenders.Add<IModelClass, IModelTranslationLocking>();
		extenders.Add<IModelNavigationItem, IModelTranslationLocking>();
		extenders.Add<IModelLocalizationGroup, IModelTranslationLocking>();
		extenders.Add<IModelAction, IModelTranslationLocking>();
		extenders.Add<IModelDetailView, IModelTranslationLocking>();

		extenders.Add<IModelClass, IElrivioModelClass>();

		extenders.Add<IModelClass, IModelFilterColumnOptions>();
		extenders.Add<IModelMember, IModelFilterColumnOptions>();
		extenders.Add<IModelColumn, IModelFilterColumnOptions>();
	}

	/// <summary>
	/// Adds six updaters after the base ones. They change the generated nodes for views, detail
	/// view items, actions, business members, classes and list view columns.
	/// </summary>
	public override void AddGeneratorUpdaters(ModelNodesGeneratorUpdaters updaters) {
		base.AddGeneratorUpdaters(updaters);
		updaters.Add(new ModelViewsNodesGeneratorUpdater());
		updaters.Add(new ModelDetailViewItemsNodesGenerator());
		updaters.Add(new ModelActionsNodesGeneratorUpdater());
		updaters.Add(new ModelBOModelMemberNodesGeneratorUpdater());
		updaters.Add(new ModelBOModelClassNodesGeneratorUpdater());
		updaters.Add(new ModelListViewColumnsNodesGeneratorUpdater());
	}

	/// <summary>
	/// The security hooks apply only when a SecurityModule is loaded. Without one, only the logon,
	/// logoff and object-space handlers are attached.
	/// </summary>
	public override void Setup(XafApplication application) {
		base.Setup(application);

		application.LoggedOn += Application_LoggedOn;
		application.LoggedOff += Application_LoggedOff;
		application.ObjectSpaceCreated += Application_ObjectSpaceCreated;

		if (application.Modules.FindModule(typeof(SecurityModule)) is SecurityModule securityModule) {
			// The two named events are cleared before this module's handlers are attached, so the
			// popup and the cancel behavior come from the handlers below.
			securityModule.ChangePasswordOnLogonAction.ClearEventInvocations("CustomizePopupWindowParams");
			securityModule.ChangePasswordOnLogonAction.ClearEventInvocations("Cancel");
			securityModule.ChangePasswordOnLogonAction.CustomizePopupWindowParams += ChangePasswordOnLogonAction_CustomizePopupWindowParams;
			securityModule.ChangePasswordOnLogonAction.Cancel += ChangePasswordOnLogonAction_Cancel;

			// This lets the handler below save the new password itself and mark the event handled.
			securityModule.CustomChangePasswordOnLogon += SecurityModule_CustomChangePasswordOnLogon;
		}
	}

	/// <summary>
	/// Exits the application when the popup is cancelled. The flag is then set so a later Closing
	/// of the popup's detail view does not call Exit again.
	/// </summary>
	private void ChangePasswordOnLogonAction_Cancel(object sender, EventArgs e) {
		Application.Exit();
		isChangePasswordOnLogonExecuted = true;
	}

	/// <summary>
	/// Replaces the security module's own password change when the parameters are
	/// ElrivioChangePasswordParameters. The flag starts false, so any failure before the end leaves it
	/// false and closing the dialog exits the application.
	/// </summary>
	void SecurityModule_CustomChangePasswordOnLogon(object sender, CustomChangePasswordOnLogonEventArgs e) {
		isChangePasswordOnLogonExecuted = false;
		if (e.LogonPasswordParameters is ElrivioChangePasswordParameters changePasswordParameters) {
			// The user is re-read and changed inside a nested unit of work on the parameters' own
			// unit of work. The nested commit only reaches that outer unit of work, so the outer
			// commit after the block is what saves the change.
			using (IElrivioNestedUnitOfWork saveUoW = changePasswordParameters.UnitOfWork.BeginNestedUnitOfWork()) {
				PermissionPolicyUser savedUser = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(saveUoW, true);
				savedUser.ChangePasswordOnFirstLogon = false;
				savedUser.SetPassword(changePasswordParameters.NewPassword);
				saveUoW.CommitChanges();
			}
			changePasswordParameters.UnitOfWork.CommitChanges();
			// Marks the change as done here, so the security module's own password change does not
			// run.
			e.Handled = true;
			isChangePasswordOnLogonExecuted = true;
		}
	}

	/// <summary>
	/// Builds the popup for each forced password change. The flag is reset, and a new object space
	/// supplies the unit of work the parameters are bound to, so the custom change handler saves
	/// through that same unit of work.
	/// </summary>
	void ChangePasswordOnLogonAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e) {
		isChangePasswordOnLogonExecuted = false;
		IElrivioObjectSpace objectSpace = Application.CreateElrivioObjectSpace();
		ElrivioChangePasswordParameters parameters = new(objectSpace.ElrivioUnitOfWork);
		DetailView detailView = Application.CreateDetailView(objectSpace, parameters);
		// Hooked so that closing the popup without a completed change or cancel exits the
		// application.
		detailView.Closing += View_Closing;
		detailView.ViewEditMode = ViewEditMode.Edit;
		// Accepting validates the parameters and keeps the dialog open while the new password is
		// invalid. For example, if Validate leaves IsNewPasswordValid false, Cancel becomes true
		// and the user stays on the form.
		e.DialogController.Accepting += (_, x) => {
			parameters.Validate();
			x.Cancel = !parameters.IsNewPasswordValid;
		};
		e.View = detailView;
		e.Context = TemplateContext.PopupWindow;
	}

	/// <summary>
	/// If the popup's view closes before either handler has set the flag, the application exits, so
	/// the session cannot go on without a new password.
	/// </summary>
	void View_Closing(object sender, EventArgs e) {
		if (!isChangePasswordOnLogonExecuted) {
			Application.Exit();
		}
	}

	/// <summary>
	/// Logs only when a logon name was recorded, then clears it. A second logoff with no logon
	/// between them writes nothing.
	/// </summary>
	private void Application_LoggedOff(object sender, EventArgs e) {
		if (userName is not null) {
			string logMessage = $"User '{userName}' has logged out of the system.";
			ILogger logger = ElrivioLogger.Get<GeneralModule>();
			logger.LogInformation(ElrivioLogSections.SECURITY, logMessage);
		}

		userName = null;
	}

	/// <summary>
	/// The name is kept in userName for the matching logoff message.
	/// </summary>
	private void Application_LoggedOn(object sender, LogonEventArgs e) {
		userName = Application.ToElrivioXafApplication().GetCurrentUsername();
		string logMessage = $"User '{userName}' has logged in to the system.";
		ILogger logger = ElrivioLogger.Get<GeneralModule>();
		logger.LogInformation(ElrivioLogSections.SECURITY, logMessage);
	}

	/// <summary>
	/// Ensures each non-persistent object space has an XPO object space among its additional object
	/// spaces. If one is already there nothing is added, and other object space kinds are left
	/// unchanged.
	/// </summary>
	void Application_ObjectSpaceCreated(object sender, ObjectSpaceCreatedEventArgs e) {
		if (e.ObjectSpace is NonPersistentObjectSpace newObjectSpace) {
			IObjectSpace additionalObjectSpace = newObjectSpace.AdditionalObjectSpaces.FirstOrDefault(x => x is XPObjectSpace);
			if (additionalObjectSpace == null) {
				// The object space is created for NotificationTemplate's type and attached.
				// Auto-dispose makes the owning non-persistent space dispose it too.
				IObjectSpace customObjectSpace = Application.CreateObjectSpace(typeof(NotificationTemplate));
				newObjectSpace.AdditionalObjectSpaces.Add(customObjectSpace);
				newObjectSpace.AutoDisposeAdditionalObjectSpaces = true;
			}
		}
	}

	private void AddRequiredModules() {
		RequiredModuleTypes.Add(typeof(SecurityModule));
		RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ReportsV2.ReportsModuleV2));
		RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ConditionalAppearance.ConditionalAppearanceModule));
	}
}
