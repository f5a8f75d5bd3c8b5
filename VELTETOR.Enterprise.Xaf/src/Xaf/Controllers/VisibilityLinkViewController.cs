/*
 * Manages visibility links shown in a nested list view under a master object. The Link action
 * opens a modal chooser of users or roles and adds each accepted entry to the master's visibility.
 * The Unlink action deletes the selected links after confirmation. While active, the controller
 * switches off the standard new, delete and process-current-object controllers under one shared
 * key, and removes that key on deactivation. Both actions are also gated by the view's
 * AllowNew/AllowDelete and by write permission on the master object. The permission check is
 * re-run whenever the property collection source reports a new master object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Persistent.Impl;

namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// View controller pro správu vazeb viditelnosti (<see cref="IVisibilityLink"/>).
/// </summary>
public class VisibilityLinkViewController : ElrivioViewController
{
	/// <summary>
	/// Akce pro přidání vazby viditelnosti.
	/// </summary>
	public ElrivioSingleChoiceAction AddVisibilityLinkAction { get; private set; }

	/// <summary>
	/// Akce pro odstranění vazby viditelnosti.
	/// </summary>
	public ElrivioSimpleAction RemoveVisibilityLinkAction { get; private set; }

	/// <summary>
	/// Vytvoří nový kontroler.
	/// </summary>
	public VisibilityLinkViewController()
	{
		// Restricts activation to views whose objects are IVisibilityLink.
		TargetObjectType = typeof(IVisibilityLink);
	}

	protected override void CreateActionsCore(XafActionFactory factory)
	{
		base.CreateActionsCore(factory);

		// The item ids "User" and "Role" are what NewVisibilityLinkActionOnExecute tests with
		// IsSelected to pick the chooser view.
		AddVisibilityLinkAction = factory.CreateSingleChoiceAction("AddVisibilityLinkAction", SecurityMode.Public)
			.WithoutSavedObjectSpaceCriteria()
			.WithoutWaitForm()
			.ShowItemsOnClick()
			.SetCaption("Link")
			.SetItemType(SingleChoiceActionItemType.ItemIsMode)
			.SetCategory("ObjectsManipulation")
			.SetImageName("Action_LinkUnlink_Link")
			.AddItem("User", "User", null, false, "BO_User")
			.AddItem("Role", "Role", null, false, "BO_Role")
			.SetNesting(Nesting.Nested)
			.SetTargetViewType(ViewType.ListView)
			.OnExecute(NewVisibilityLinkActionOnExecute)
			.Build();

		// The Executing handler runs before Execute and can cancel it, which is how the
		// confirmation prompt blocks the delete.
		RemoveVisibilityLinkAction = factory.CreateSimpleAction("RemoveVisibilityLinkAction", SecurityMode.Public)
			.WithoutSavedObjectSpaceCriteria()
			.SetCaption("Unlink")
			.SetCategory("ObjectsManipulation")
			.SetImageName("Action_LinkUnlink_Unlink")
			.SetMultipleSelectionDependency()
			.SetNesting(Nesting.Nested)
			.SetTargetViewType(ViewType.ListView)
			.OnExecuting(RemoveVisibilityLinkActionOnExecuting)
			.OnExecute(RemoveVisibilityLinkActionOnExecute)
			.Build();
	}

	protected override void OnActivated()
	{
		base.OnActivated();

		// These keys are separate from the permission key set in UpdateByMasterObject, so an
		// action is active only when every key is true.
		AddVisibilityLinkAction.Active["AllowNew"] = View.AllowNew;
		RemoveVisibilityLinkAction.Active["AllowDelete"] = View.AllowDelete;

		var listViewProcessCurrentObjectController = Frame.GetController<ListViewProcessCurrentObjectController>();
		if (listViewProcessCurrentObjectController != null)
		{
			// The key string must match the one removed in OnDeactivated exactly, or the standard
			// controller would stay disabled after this controller deactivates.
			listViewProcessCurrentObjectController.Active["Disabled for VisibilityLink"] = false;
		}

		var newObjectViewController = Frame.GetController<NewObjectViewController>();
		if (newObjectViewController != null)
		{
			newObjectViewController.Active["Disabled for VisibilityLink"] = false;
		}

		var deleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();
		if (deleteObjectsViewController != null)
		{
			deleteObjectsViewController.Active["Disabled for VisibilityLink"] = false;
		}

		UpdateByMasterObject();

		if (IsListView(out ListView listView))
		{
			if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
			{
				// Subscribed here and removed in OnDeactivated, so the handler does not outlive
				// the controller's activation.
				propertyCollectionSource.MasterObjectChanged += CollectionSource_MasterObjectChanged;
			}
		}
	}

	protected override void OnDeactivated()
	{
		if (IsListView(out ListView listView))
		{
			if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
			{
				propertyCollectionSource.MasterObjectChanged -= CollectionSource_MasterObjectChanged;
			}
		}
		Frame.GetController<ListViewProcessCurrentObjectController>()?.Active.RemoveItem("Disabled for VisibilityLink");
		Frame.GetController<NewObjectViewController>()?.Active.RemoveItem("Disabled for VisibilityLink");
		Frame.GetController<DeleteObjectsViewController>()?.Active.RemoveItem("Disabled for VisibilityLink");
		base.OnDeactivated();
	}

	private void RemoveVisibilityLinkActionOnExecute(SimpleExecuteContext context)
	{
		// The selection is copied into an array first, so the deletes do not run against a
		// sequence that is still being enumerated.
		foreach (VisibilityLink visibilityLink in GetSelectedObjects<VisibilityLink>(ObjectSpace).ToArray())
		{
			visibilityLink.Delete();
		}
		View.Refresh();
	}

	private void RemoveVisibilityLinkActionOnExecuting(SimpleExecutingContext context)
	{
		// Any answer other than Yes cancels the execution, including closing the dialog.
		context.Cancel = XafConfirmationHelper.AskConfirmationToUnlink(Application, GetSelectedObjects().ToList()) != GeneralDialogResult.Yes;
	}

	private void CollectionSource_MasterObjectChanged(object sender, EventArgs e)
	{
		UpdateByMasterObject();
	}

	private void UpdateByMasterObject()
	{
		object masterObject = this.FindMasterObject();
		// A missing master object or a lack of write permission deactivates both actions under the
		// permission key.
		AddVisibilityLinkAction.Active[LocalizationResource.InsufficientPermissions] = masterObject != null && PermissionHelper.HasWritePermission(ObjectSpace, masterObject);
		RemoveVisibilityLinkAction.Active[LocalizationResource.InsufficientPermissions] = masterObject != null && PermissionHelper.HasWritePermission(ObjectSpace, masterObject);
	}

	private void NewVisibilityLinkActionOnExecute(SingleChoiceExecuteContext context)
	{
		// The links are attached through the master object, so without an IVisibilitySupported
		// master the action cannot proceed.
		IVisibilitySupported masterObject = this.FindMasterObject() as IVisibilitySupported ?? throw new InvalidOperationException("This action is available only in nested list view with master object of type IRecordVisibilitySupported!");

		List<object> selectedObjectsFromDialog = new List<object>();

		// Roles are the default. Only the "User" item switches to the user chooser, so selecting
		// "Role" keeps these values.
		string viewId = "PermissionPolicyRole_Chooser_ListView";
		Type collectionType = typeof(PermissionPolicyRole);
		if (context.IsSelected("User"))
		{
			viewId = "PermissionPolicyUser_Chooser_ListView";
			collectionType = typeof(PermissionPolicyUser);
		}

		DialogController dialogController = Application.CreateController<DialogController>();
		// The chooser lists objects from this controller's own ObjectSpace, so the chosen users or
		// roles belong to the same space as the master object they are added to.
		CollectionSourceBase collectionSource = Application.CreateCollectionSource(ObjectSpace, collectionType, viewId, true, CollectionSourceMode.Proxy);
		ListView listView = Application.CreateListView(viewId, collectionSource, false);
		ShowViewParameters showViewParameters = new ShowViewParameters(listView);
		showViewParameters.CreateAllControllers = true;
		showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
		showViewParameters.Controllers.Add(dialogController);

		// Accepting does not commit anything. It only captures the list view's selection into
		// selectedObjectsFromDialog.
		dialogController.SaveOnAccept = false;
		dialogController.Accepting += (sender, e) => selectedObjectsFromDialog = listView.GetSelectedObjects();

		Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(Frame, AddVisibilityLinkAction));

		// The loops add whatever the Accepting handler stored. If it never ran, the list is still
		// empty and nothing is added.
		if (collectionType == typeof(PermissionPolicyUser))
		{
			foreach (PermissionPolicyUser user in selectedObjectsFromDialog.OfType<PermissionPolicyUser>())
			{
				masterObject.AddVisibility(user);
			}
		}
		else if (collectionType == typeof(PermissionPolicyRole))
		{
			foreach (PermissionPolicyRole role in selectedObjectsFromDialog.OfType<PermissionPolicyRole>())
			{
				masterObject.AddVisibility(role);
			}
		}

		View.Refresh();
	}
}
