/*
 * Turns off the link/unlink and delete controllers, and in nested list views the
 * open-current-object action, while an AuditRecord view is active, then removes the same keyed
 * items on deactivation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// Makes audit records read-only in the UI: they cannot be deleted or linked/unlinked.
    /// </summary>
    public class AuditRecordViewLogic : ElrivioViewLogic
    {
        public AuditRecordViewLogic()
        {
            TargetObjectType = typeof(AuditRecord);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Each controller's Active list gets a keyed false item; the null-conditional skips
            // any controller the frame does not have.
            Frame.GetController<LinkUnlinkController>()?.Active.SetItemValue("Audit record cannot be linked/unlinked", false);
            Frame.GetController<DeleteObjectsViewController>()?.Active.SetItemValue("Cannot delete Audit record", false);

            // In nested list views, opening the current object is disabled as well.
            if (IsListView(out ListView listView) && Frame is NestedFrame)
            {
                Frame.GetController<ListViewProcessCurrentObjectController>()?.ProcessCurrentObjectAction.Active.SetItemValue("Cannot show object in nested list view", false);
            }
        }

        protected override void OnDeactivated()
        {
            // These keys must match the ones set in OnActivated exactly, or the controllers stay
            // disabled after this view closes.
            Frame.GetController<LinkUnlinkController>()?.Active.RemoveItem("Audit record cannot be linked/unlinked");
            Frame.GetController<DeleteObjectsViewController>()?.Active.RemoveItem("Cannot delete Audit record");
            // This item is removed even when it was never set, as the nested-frame check is not
            // repeated here.
            Frame.GetController<ListViewProcessCurrentObjectController>()?.ProcessCurrentObjectAction.Active.RemoveItem("Cannot show object in nested list view");
            base.OnDeactivated();
        }
    }
}
