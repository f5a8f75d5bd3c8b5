/*
 * Marks the system-admin-only edit-model controller as busy while the model editor runs, and
 * clears the shared action cache beforehand.
 */
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioEditModelController : EditModelController, IElrivioController
{
    public bool OnlyForSysAdmin => true;

    public bool IsExcludedFromApplication => false;

    public bool ShowActionsInPermissionLookup => false;

    public bool EditModelActionIsExecuting { get; private set; }


    protected override void OnActivated()
    {
        base.OnActivated();
    }


    protected override void EditModel()
    {
        // EditModelActionIsExecuting stays true for the whole base.EditModel call, so other code
        // can check whether model editing is in progress.
        EditModelActionIsExecuting = true;

        // fix, clear cached actions after EditModel Action execution in EDIT MODE
        // otherwise ListView displays old actions
        ActionManager.Instance.ClearCache();

        base.EditModel();

        EditModelActionIsExecuting = false;
    }
}
