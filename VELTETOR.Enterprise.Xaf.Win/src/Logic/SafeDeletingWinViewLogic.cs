/*
 * Warns the user when a list view of safe-deleting objects is set in the model to show
 * safe-deleted records. Once the view controls exist, it waits for the list control's window
 * handle and then posts an alert through the application, so the warning appears after the control
 * is ready.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

public class SafeDeletingWinViewLogic : ElrivioWinViewLogic {

        public SafeDeletingWinViewLogic() {
            TargetObjectType = typeof(IBaseSafeDeleting);
            ViewType = ViewType.ListView;
        }

        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();

            if (IsListView(out DevExpress.ExpressApp.ListView listView)) {
                // Only list views whose model setting is ShowSafeDeleted get the warning; any
                // other visibility setting leaves the control untouched.
                if (listView.Model is IElrivioModelListView elrivioModelListView &&
                    elrivioModelListView.SafeDeletedObjectVisibility == SafeDeleteObjectVisibility.ShowSafeDeleted) {
                    ((Control)listView.Editor.Control).HandleCreated += ListViewControl_HandleCreated;
                }
            }
        }

        void ListViewControl_HandleCreated(object sender, EventArgs e) {
            Control control = (Control)sender;
            // The handler removes itself, so a later re-creation of the handle does not raise the
            // alert again. BeginInvoke defers the alert until the current handle creation has
            // finished.
            control.HandleCreated -= ListViewControl_HandleCreated;
            control.BeginInvoke(new MethodInvoker(ShowWarningMessageBox));
        }

        void ShowWarningMessageBox() {
            string caption = SafeDeletingViewController.ARE_SHOW_DELETED_OBJECT_WARNING_MESSAGE_CAPTION;
            string message = SafeDeletingViewController.ARE_SHOW_DELETED_OBJECT_WARNING_MESSAGE;
            var alert = ElrivioAlertInfo.CreateInfo(caption, message);
            Application.ShowAlert(alert, true);
        }

        protected override void OnDeactivated() {
            // This covers a view that closes before its handle was ever created, so the
            // subscription does not outlive the view.
            if (IsListView(out DevExpress.ExpressApp.ListView listView) && listView.Editor.Control is Control control) {
                control.HandleCreated -= ListViewControl_HandleCreated;
            }
            base.OnDeactivated();
        }
}
