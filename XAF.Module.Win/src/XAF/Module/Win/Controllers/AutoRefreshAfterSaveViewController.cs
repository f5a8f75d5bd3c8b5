/*
 * Refreshes the open list views after a root list view's object space commits. OnActivated
 * subscribes to Committed only for a root ListView, and OnDeactivated unsubscribes again. On each
 * commit the handler queues the refresh onto the UI context through the main window's ribbon
 * template. The refresh then visits every ListView held by an active docking document, and after
 * that the controller's own view, swallowing errors so that a failing view is skipped.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.Code.Docking;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using System;
using XAF.Module.Win.MonitoringDesigner;

namespace XAF.Module.Win.Controllers {
    public class AutoRefreshAfterSaveViewController : ElrivioWinViewController {
        protected override void OnActivated() {
            base.OnActivated();
            
            // Abonniere ObjectSpace.Committed für Root-ListViews
            if (View is ListView && View.IsRoot) {
                // Nested list views and detail views never subscribe, so only a root list view's
                // save triggers the refresh.
                ObjectSpace.Committed += ObjectSpace_Committed;
            }
        }

        protected override void OnDeactivated() {
            // The object space can already be gone at deactivation; the guard avoids a
            // NullReferenceException.
            if (ObjectSpace != null) {
                ObjectSpace.Committed -= ObjectSpace_Committed;
            }
            base.OnDeactivated();
        }

        private void ObjectSpace_Committed(object sender, EventArgs e) {
            // Refresh aller offenen ListViews im UI-Kontext
            if (Application?.MainWindow?.Template is IRibbonFormTemplate template) {
                // If the main window is missing or its template is not an IRibbonFormTemplate,
                // nothing is refreshed.
                template.SendToUIContext(() => RefreshAllOpenListViews());
            }
        }

        private void RefreshAllOpenListViews() {
            try {
                // Refresh alle offenen Dokumente
                foreach (var docData in DockingDocumentHandler.GetActiveDocuments()) {
                    if (docData?.ViewHolder?.View is ListView listView) {
                        // Each view is refreshed through RefreshListView, which catches its own
                        // errors, so one failing document does not stop the loop.
                        RefreshListView(listView);
                    }
                }
                
                // Refresh die aktuelle View, falls sie ein ListView ist
                if (View is ListView currentListView) {
                    RefreshListView(currentListView);
                }
            }
            catch (Exception) {
                // Fehler beim Refresh ignorieren
            }
        }

        private void RefreshListView(ListView listView) {
            try {
                if (listView == null) return;

                // Spezialbehandlung für DiagramListPropertyEditor
                if (listView.Editor is DiagramListPropertyEditor diagramEditor) {
                    // Diagram editors refresh themselves, so neither their object space nor their
                    // data source is refreshed here.
                    diagramEditor?.Refresh();
                }
                else if (listView.ObjectSpace != null) {
                    // Standard-Refresh für normale ListViews
                    // WICHTIG: erst ObjectSpace refresh, dann DataSource
                    listView?.ObjectSpace?.Refresh();
                    listView?.RefreshDataSource();
                }
            }
            catch (Exception) {
                // Fehler beim Refresh ignorieren
            }
        }
    }
}
