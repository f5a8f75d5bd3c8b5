/*
 * Restricts actions in MonitoringBoardInstance views. Deleting is allowed only when every selected
 * instance is stopped, and multi-edit is always disabled for instances. Both rules are applied on
 * every availability update.
 */
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using XAF.Module.Win.Localization;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class MonitoringBoardInstanceViewController : ElrivioWinViewController
{
    private DeleteObjectsViewController DeleteObjectsViewController { get; set; }

    public MonitoringBoardInstanceViewController()
    {
        TargetObjectType = typeof(MonitoringBoardInstance);
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        DeleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();
    }

    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        base.UpdateActionAvailability(changeInvoker);

        var instances = GetSelectedObjects<MonitoringBoardInstance>().ToArray();
        // Enabled only for a non-empty selection in which all instances report Stopped. For
        // example, three selected with one running gives false under the running-instance key.
        DeleteObjectsViewController.DeleteAction.Enabled[LocalizationResource.RunningInstanceCannotBeDeleted] = instances.Length != 0 && instances.All(i => i.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.Stopped);

        var generalListViewController = Frame.GetController<GeneralListViewController>();
        if (generalListViewController != null)
        {
            // Disabled under its own key for every instance view in which the general list view
            // controller is present.
            generalListViewController.MultiEditAction.Enabled[LocalizationResource.DisabledForBoardInstance] = false;
        }
    }
}
