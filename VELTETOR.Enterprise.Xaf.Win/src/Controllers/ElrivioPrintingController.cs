/*
 * Sets the print, print preview and page setup actions from the current user's action permissions,
 * and turns the whole controller off in detail views.
 */
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioPrintingController : PrintingController, IElrivioController
{
    public ElrivioPrintingController() : base() { }


    protected override void OnActivated()
    {
        base.OnActivated();


        // A user that does not implement IUserWithActionPermissions, or no user at all, gets false
        // for all three actions.
        VELTETOR.Enterprise.BusinessModelling.Security.IUserWithActionPermissions? user =
            this.ObjectSpace.ToElrivioDataAccessor().GetCurrentUserFromSecurity() as
                VELTETOR.Enterprise.BusinessModelling.Security.IUserWithActionPermissions;

        PermissionHelper.SetActiveByActionPermissions(PrintAction,
            user != null ? user.HasActionPermission(PrintAction.Id) : false);

        PermissionHelper.SetActiveByActionPermissions(PrintPreviewAction,
            user != null ? user.HasActionPermission(PrintPreviewAction.Id) : false);

        PermissionHelper.SetActiveByActionPermissions(PageSetupAction,
            user != null ? user.HasActionPermission(PageSetupAction.Id) : false);


        // The key is a fixed string so that OnViewChanging can remove exactly this entry.
        if (this.View is DevExpress.ExpressApp.DetailView)
        {
            this.Active["Disabled in detail view (ElrivioPrintingController.cs)"] = false;
        }
    }

    protected override void OnViewChanging(DevExpress.ExpressApp.View view)
    {
        base.OnViewChanging(view);
        // A frame that showed a detail view can show a list view next, where printing is allowed.
        this.Active.RemoveItem("Disabled in detail view (ElrivioPrintingController.cs)");
    }
}
