/*
 * Lets the user edit the watchers of an IWatchersSupported object through a popup. The popup shows
 * a WatcherDialog created in a nested object space, prefilled with the NotificationRecipient
 * objects whose Guid is among the current watchers. On accept, the owner's watchers are replaced
 * by the dialog's recipients and committed. The action requires a single, already saved XPO object
 * and is also subject to action permissions.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.BusinessObjects;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class WatchersSupportedViewController : ElrivioViewController
{
	private IContainer components;
	private PopupWindowShowAction ManageWatchersAction;

	public WatchersSupportedViewController()
	{
		InitializeComponent();

		TargetObjectType = typeof(IWatchersSupported);
	}

	private void ManageWatchersAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
	{
		// A nested object space keeps the popup's edits away from the parent until they are
		// committed.
		IObjectSpace os = ObjectSpace.CreateNestedObjectSpace();
		IWatchersSupported watchersSupported = GetCurrentObject<IWatchersSupported>(os);
		Guid[] recipientGuids = watchersSupported.GetWatchers().ToArray();

		os.AddNonPersistentObjectSpace();
		var watcherDialog = os.CreateObject<WatcherDialog>();
		watcherDialog.WatchersOwner = watchersSupported;
		// Only recipients whose Guid is in the owner's current watcher list are preloaded into the
		// dialog.
		foreach (var item in os.GetObjectsQuery<NotificationRecipient>().Where(x => recipientGuids.Contains(x.Guid)))
		{
			watcherDialog.Recipients.Add(item);
		}

		e.View = Application.CreateDetailView(os, watcherDialog);
	}

	private void ManageWatchersAction_Execute(object sender, PopupWindowShowActionExecuteEventArgs e)
	{
		var watcherDialog = (WatcherDialog)e.PopupWindowView.EnsureBusinessObject(e.PopupWindow.View.CurrentObject);

		// Clearing first makes the dialog's recipients replace the watcher set instead of adding
		// to it.
		watcherDialog.WatchersOwner.ClearWatchers();
		watcherDialog.WatchersOwner.AddWatchers(watcherDialog.Recipients.Select(x => x.Guid));

		// When the parent space already has unsaved edits, only the nested space is committed.
		// Otherwise the commit that includes the parent object space is used.
		if (ObjectSpace.IsModified)
		{
			watcherDialog.ObjectSpace.CommitChanges();
		}
		else
		{
			watcherDialog.ObjectSpace.CommitChangesIncludingParentObjectSpace();
		}
	}

	protected override void OnActivated()
	{
		base.OnActivated();

		PermissionHelper.SetActiveByActionPermissions(Actions);
	}

	protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
	{
		// Objects that are not IXpoPersistentObject, as well as new ones, leave the action
		// disabled.
		bool isCurrentObjectSaved = View.CurrentObject is IXpoPersistentObject iXpoPersistentObject && !iXpoPersistentObject.IsNewObject;

		ManageWatchersAction.Enabled.SetItemValue(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_WatchersSupportedViewController_OnActivated_Object_Must_Be_Saved, isCurrentObjectSaved);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new Container();
		ManageWatchersAction = new PopupWindowShowAction(components);
		ManageWatchersAction.AcceptButtonCaption = null;
		ManageWatchersAction.CancelButtonCaption = null;
		ManageWatchersAction.Caption = "Manage Watchers";
		ManageWatchersAction.Category = "Watch";
		ManageWatchersAction.ConfirmationMessage = null;
		ManageWatchersAction.Id = "ManageWatchersAction";
		ManageWatchersAction.ImageName = "Action_WatchersManage";
		ManageWatchersAction.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
		ManageWatchersAction.Tag = "p";
		ManageWatchersAction.ToolTip = null;
		ManageWatchersAction.CustomizePopupWindowParams += ManageWatchersAction_CustomizePopupWindowParams;
		ManageWatchersAction.Execute += ManageWatchersAction_Execute;
		Actions.Add(ManageWatchersAction);
	}
}
