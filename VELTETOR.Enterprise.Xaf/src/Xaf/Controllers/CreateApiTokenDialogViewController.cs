/*
 * Runs the API token dialog's detail view with one action that generates a token. Once the dialog
 * holds a non-blank token, the action disables itself. Each activation enables it again.
 */
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Actions.Context;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class CreateApiTokenDialogViewController : ElrivioViewController
{
	/// <summary>
	/// Key in the action's Enabled list; it is set false after a successful generation and reset to
	/// true in OnActivated.
	/// </summary>
	private const string CREATE_API_TOKEN_DISABLE_ACTION_REASON_TOKEN_ALREADY_GENERATED = "Token already generated";

	public ElrivioSimpleAction GenerateApiTokenAction { get; private set; }

	public CreateApiTokenDialogViewController()
	{
		base.TargetObjectType = typeof(CreateApiTokenDialog);
		base.TargetViewType = ViewType.DetailView;
	}

	protected override void CreateActionsCore(XafActionFactory factory)
	{
		base.CreateActionsCore(factory);
		GenerateApiTokenAction = factory.CreateSimpleAction("GenerateApiToken", SecurityMode.Public).SetCategory("PopupActions").OnExecute(delegate(SimpleExecuteContext context)
		{
			if (context.GetCurrentObject(ObjectSpace) is CreateApiTokenDialog createApiTokenDialog)
			{
				createApiTokenDialog.GenerateApiToken();
				// A blank result leaves the action enabled, so generation can be tried again.
				if (!string.IsNullOrWhiteSpace(createApiTokenDialog.GeneratedApiToken))
				{
					GenerateApiTokenAction.Enabled[CREATE_API_TOKEN_DISABLE_ACTION_REASON_TOKEN_ALREADY_GENERATED] = false;
				}
			}
		})
			.Build();
	}

	protected override void OnActivated()
	{
		base.OnActivated();
		GenerateApiTokenAction.Enabled[CREATE_API_TOKEN_DISABLE_ACTION_REASON_TOKEN_ALREADY_GENERATED] = true;
	}
}
