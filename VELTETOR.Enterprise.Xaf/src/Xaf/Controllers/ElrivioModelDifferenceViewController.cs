/*
 * When the create-model-differences action completes, fills in the user on every model difference
 * that has none. The UserId string is matched against the ids of non-system users inside a
 * separate unit of work; the work is then committed and the view reloaded. The handler is attached
 * on activation and detached on deactivation so it is never subscribed twice.
 */
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ElrivioModelDifferenceViewController : ModelDifferenceViewController, IElrivioController
{
	public bool ShowActionsInPermissionLookup => false;

	protected override void OnActivated()
	{
		base.OnActivated();
		base.CreateModelDifferencesAction.ExecuteCompleted += CreateModelDifferencesAction_ExecuteCompleted;
	}

	protected override void OnDeactivated()
	{
		base.CreateModelDifferencesAction.ExecuteCompleted -= CreateModelDifferencesAction_ExecuteCompleted;
		base.OnDeactivated();
	}

	private void CreateModelDifferencesAction_ExecuteCompleted(object sender, ActionBaseEventArgs e)
	{
		using (IElrivioUnitOfWork elrivioUnitOfWork = base.Application.ToElrivioXafApplication().UnitOfWorkFactory.CreateUnitOfWork())
		{
			foreach (ModelDifference item in (from x in new XPQuery<ModelDifference>(elrivioUnitOfWork.Session)
				where x.User == null
				select x).ToList())
			{
				// With no match, User stays null; more than one match makes SingleOrDefault throw.
				item.User = new XPQuery<PermissionPolicyUser>(elrivioUnitOfWork.Session).SingleOrDefault((PermissionPolicyUser x) => !x.IsSystemObject && x.Id.ToString() == item.UserId);
			}
			elrivioUnitOfWork.CommitChanges();
		}
		base.View.RefreshDataSource();
		base.View.Refresh();
	}
}
