/*
 * Adds a popup "New Comment" action to comment lists nested in another view, and decides when that
 * action and the standard delete action can be used. When the popup opens, a blank comment is
 * created through the master object. When the popup is accepted, the popup's object space is
 * committed and the comment is added to the nested list. Availability depends on whether there is
 * a master object, whether the user has permissions on it, and whether it has a safe-deletion
 * date.
 */
using System;
using System.Linq;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Context;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Actions;
using LocalizationResource = VELTETOR.Enterprise.Xaf.Localization.LocalizationResource;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class CommentViewController : ElrivioViewController
{
	/// <summary>
	/// Fetched in OnActivated and may be null, so UpdateActionAvailability checks it before
	/// disabling delete.
	/// </summary>
	private DeleteObjectsViewController _deleteObjectsViewController;

	internal static string MASTER_OBJECT_IS_SAFELY_DELETED => LocalizationResource.CannotWorkWithCommentsOnSafelyDeletedObject;

	public ElrivioPopupWindowAction CreateNewCommentAction { get; private set; }

	public CommentViewController()
	{
		base.TargetObjectType = typeof(Comment);
		base.TargetViewType = ViewType.ListView;
		// Limits activation to nested lists, where a master object can be found.
		base.TargetViewNesting = Nesting.Nested;
	}

	protected override void CreateActionsCore(XafActionFactory factory)
	{
		base.CreateActionsCore(factory);
		CreateNewCommentAction = factory.CreatePopupWindowAction("CreateNewCommentAction", SecurityMode.Public).SetCategory("ObjectsCreation").SetCaption("New Comment")
			.WithoutSavedObjectSpaceCriteria()
			.SetObjectSpaceCommitMode(ObjectSpaceCommitMode.None)
			.OnCreatePopupWindow(delegate(PopupWindowCreateContext context)
			{
				ICommentsSupported commentsSupported = ControllerExtension.FindMasterObject(this, context.ObjectSpace) as ICommentsSupported;
				if (commentsSupported == null)
				{
					throw new InvalidOperationException("Master object of type 'ICommentsSupported' was not found!");
				}
				context.ObjectToShow = commentsSupported.AddComment(string.Empty);
			})
			.OnExecute(delegate(PopupWindowExecuteContext context)
			{
				// Read before any commit, so the outer space is committed only if the user had no
				// unsaved edits of their own; otherwise those edits stay pending.
				bool isModified = base.ObjectSpace.IsModified;
				if (IsListView(out var view))
				{
					Comment newComment = context.GetPopupWindowCurrentObject() as Comment;
					if (newComment != null)
					{
						if (view.CollectionSource is PropertyCollectionSource propertyCollectionSource)
						{
							context.ObjectSpace.CommitChanges();
							// GetObject brings the comment that was committed in the popup space
							// into the list's own object space before it is added.
							propertyCollectionSource.Add(propertyCollectionSource.ObjectSpace.GetObject(newComment));
							if (!isModified)
							{
								base.ObjectSpace.CommitChanges();
							}
						}
					}
				}
			}).Build();
	}

	protected override void OnActivated()
	{
		base.OnActivated();
		_deleteObjectsViewController = base.Frame.GetController<DeleteObjectsViewController>();
	}

	protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
	{
		base.UpdateActionAvailability(changeInvoker);
		ICommentsSupported commentsSupported = ViewExtensions.FindMasterObjectFromNestedListView(base.View, null) as ICommentsSupported;
		bool? isMasterSafelyDeleted = default(bool?);
		if (commentsSupported is IBaseSafeDeleting baseSafeDeleting)
		{
			isMasterSafelyDeleted = baseSafeDeleting.DateSafelyDeleted.HasValue;
		}
		this.GetSelectedObjects<Comment>().ToArray();
		string insufficientPermissions = ActionManager.INSUFFICIENT_PERMISSIONS;
		string masterObjectExists = "Master object is empty!";
		// A null master counts as permitted here, and the separate empty-master key below hides
		// the action instead. For example, a null master gives true under the permission key and
		// false under the empty-master key.
		bool active = commentsSupported == null || (PermissionHelper.HasWritePermission(base.ObjectSpace, commentsSupported) && PermissionHelper.HasReadPermission(base.ObjectSpace, commentsSupported));
		try
		{
			CreateNewCommentAction.BeginUpdate();
			CreateNewCommentAction.Active[insufficientPermissions] = active;
			CreateNewCommentAction.Active[masterObjectExists] = commentsSupported != null;
			// Stays null when the master does not support safe deletion, which leaves the enabled
			// states as they were.
			if (isMasterSafelyDeleted.HasValue)
			{
				CreateNewCommentAction.Enabled[MASTER_OBJECT_IS_SAFELY_DELETED] = !isMasterSafelyDeleted.Value;
				if (_deleteObjectsViewController != null)
				{
					_deleteObjectsViewController.DeleteAction.Enabled[MASTER_OBJECT_IS_SAFELY_DELETED] = !isMasterSafelyDeleted.Value;
				}
			}
		}
		finally
		{
			CreateNewCommentAction.EndUpdate();
		}
	}
}
