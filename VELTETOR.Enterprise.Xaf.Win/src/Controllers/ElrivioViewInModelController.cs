/*
 * Keeps the view-in-model action available regardless of the edit-model controller, and excludes
 * the controller from the application for non-admins.
 */
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioViewInModelController : ViewInModelController, IElrivioController
{
    public bool OnlyForSysAdmin => true;

    public bool IsExcludedFromApplication => true;


    private Boolean InternalOnActivating { get; set; }


    protected override void OnActivated()
    {
        // The flag makes a re-entrant call to OnActivated during the base activation do nothing.
        if (!InternalOnActivating)
        {
            InternalOnActivating = true;

            base.OnActivated();

            // Base activation can leave entries under these keys. Removing them keeps those
            // entries from holding the action or the controller inactive.
            this.ViewInModelAction.Active.RemoveItem("EditModelController");
            this.ViewInModelAction.Active.RemoveItem("EditModelAction");
            this.Active.RemoveItem("EditModelController");

            InternalOnActivating = false;
        }
    }
}
