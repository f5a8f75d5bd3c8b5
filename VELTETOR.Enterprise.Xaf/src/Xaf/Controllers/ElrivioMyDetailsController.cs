/*
 * Points "My Details" navigation at the signed-in user's own record. Anywhere in the navigation
 * tree, shortcuts keyed with the placeholder "@CurrentUserID" are rewritten to the current user's
 * id and the factory's user type. The MyDetails leaf is then stored as the base shortcut. Every
 * processed shortcut has its key forced to the current user's id, so a stale or different key
 * still opens the current user.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling.Security;
using System;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ElrivioMyDetailsController : MyDetailsController, IElrivioController
{
	public bool ShowActionsInPermissionLookup => false;

	protected override View ProcessShortcut(ViewShortcut viewShortcut)
	{
		int? id = base.Application.ToElrivioXafApplication().GetCurrentUserFromSecurity()?.Id;
		int currentUserId;
		// When there is no current user, the key is passed on unchanged.
		if (id.HasValue)
		{
			currentUserId = id.GetValueOrDefault();
			if (viewShortcut.ObjectKey != currentUserId.ToString())
			{
				viewShortcut.ObjectKey = currentUserId.ToString();
			}
		}
		return base.ProcessShortcut(viewShortcut);
	}

	protected override void NavigationItemsInitializedHandler()
	{
		InitializeCurrentUserKeyRecursive(GetShowNavigationItemActionItems());
		ChoiceActionItem choiceActionItem = GetShowNavigationItemActionItems().Find("MyDetails", ChoiceActionItemFindType.Recursive, ChoiceActionItemFindTarget.Leaf);
		if (choiceActionItem != null && choiceActionItem.Data is ViewShortcut)
		{
			base.MyDetailsViewShortcut = choiceActionItem.Data as ViewShortcut;
		}
	}

	private void InitializeCurrentUserKeyRecursive(ChoiceActionItemCollection items)
	{
		// With no auditable current user, no rewriting happens and placeholders remain as they
		// are.
		if (items == null || base.Application.ToElrivioXafApplication().GetAuditableCurrentUserFromSecurity() == null)
		{
			return;
		}
		foreach (ChoiceActionItem item in items)
		{
			if (item.Data is ViewShortcut viewShortcut)
			{
				InitializeMyDetailsShortcut(viewShortcut);
			}
			InitializeCurrentUserKeyRecursive(item.Items);
		}
	}

	private void InitializeMyDetailsShortcut(ViewShortcut viewShortcut)
	{
		if (!(viewShortcut == null) && string.Equals(viewShortcut.ObjectKey, "@CurrentUserID", StringComparison.InvariantCulture))
		{
			int? id = base.Application.ToElrivioXafApplication().GetCurrentUserFromSecurity()?.Id;
			if (id.HasValue)
			{
				viewShortcut.ObjectKey = id.Value.ToString();
			}
			else
			{
				// When the current user has no id, an empty key is written.
				viewShortcut.ObjectKey = string.Empty;
			}
			viewShortcut.ObjectClassName = base.Application.ToElrivioXafApplication().UnitOfWorkFactory.UserType.FullName;
		}
	}
}
