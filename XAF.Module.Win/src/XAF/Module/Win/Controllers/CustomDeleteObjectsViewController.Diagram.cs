using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using System.Linq;
using XAF.Module.Win.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;

namespace XAF.Module.Win.Controllers {
    public partial class CustomDeleteObjectsViewController {
        /// <summary>
        /// Deletion in the diagram list views, where shapes and connectors do not delete themselves
        /// (CanDelete is false): a deleted node takes the flows of the connectors attached to its
        /// shape with it, so no flow is left pointing at a deleted node; the diagram is drawn again
        /// once, after all objects are deleted.
        /// </summary>
        private void DiagramItemDelete(SimpleActionExecuteEventArgs args) {
            var editor = (View as ListView)?.Editor as DiagramListPropertyEditor;
            if (editor?.DiagramControl is null) {
                base.Delete(args);
                return;
            }

            var deletedShapes = editor.DiagramControl.SelectedItems.OfType<ProcessingNodeShape>().ToArray();
            var attachedFlows = editor.DiagramControl.Items.OfType<ProcessingFlowConnector>()
                .Where(c => deletedShapes.Contains(c.BeginItem) || deletedShapes.Contains(c.EndItem))
                .Select(c => c.ProcessingFlow)
                .Where(f => f is not null && !f.IsDeleted)
                .ToArray();

            editor.DisableListChangeEvents = true;
            try {
                foreach (var flow in attachedFlows) {
                    flow.Delete();
                }
                base.Delete(args);
            }
            finally {
                editor.DisableListChangeEvents = false;
            }
            editor.RefreshWithoutDataReload();
        }
    }
}
