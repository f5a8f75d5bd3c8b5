/*
 * Extends the standard delete controller for two cases. Views of Metric or MetricValue types,
 * including subclasses, get the delete action turned off. Deletes in the two ProcessingNode
 * diagram list views go to DiagramItemDelete, and every other view uses the base deletion.
 */
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraScheduler;
using DevExpress.ExpressApp.Model;
using System;
using XAF.Module.Win.MonitoringDesigner;
using VELTETOR.BOMES.Persistent;
using DevExpress.Xpo;

namespace XAF.Module.Win.Controllers {
    public partial class CustomDeleteObjectsViewController : DeleteObjectsViewController {
        protected override void OnActivated() {
            base.OnActivated();
            if (View != null && View.ObjectTypeInfo != null) {
                if (typeof(Metric).IsAssignableFrom(View.ObjectTypeInfo.Type) ||
                    typeof(MetricValue).IsAssignableFrom(View.ObjectTypeInfo.Type)) {
                    // A single false entry in the Active list hides the action, whatever the other
                    // entries say.
                    DeleteAction.Active["Disabled in CustomDeleteObjectsViewController"] = false;
                }
            }
        }

        protected override void Delete(SimpleActionExecuteEventArgs args) {
            // The match is by exact view id, so any other view id, including a renamed one, falls
            // through to base.Delete.
            if (View.Id == "ProcessingNode_ListView_Diagram_Instance" ||
                View.Id == "ProcessingNode_ListView_Diagram_Board") {
                DiagramItemDelete(args);
            }
            else {
                base.Delete(args);
            }
        }
    }
}
