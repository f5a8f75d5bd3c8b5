/*
 * Adjusts list views of BaseReport objects in the Windows client. Each time the selection changes,
 * it enables or blocks the report designer action, depending on whether the first selected report
 * is a system object and whether the current user has a system account. It also hooks the
 * export-to-XML action of the report view controller to a folder dialog that writes each selected
 * report as a .repx file. Both controllers are looked up lazily from the frame, and the handlers
 * attached in OnActivated are detached in OnDeactivated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ReportsV2.Win;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo.Reporting;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

public class ReportWinViewLogic : ElrivioWinViewLogic {

        EditReportController editReportController;
        ReportViewController generalReportViewController;

        /// <summary>
        /// The controller is cached after the first successful lookup. While the frame has no such
        /// controller, the lookup is repeated on every access and null is returned, so callers
        /// check for null.
        /// </summary>
        internal EditReportController EditReportController {
            get {
                if (editReportController == null) {
                    editReportController = Frame.GetController<EditReportController>();
                }
                return editReportController;
            }
        }

        internal ReportViewController GeneralReportViewController {
            get {
                if (generalReportViewController == null) {
                    generalReportViewController = Frame.GetController<ReportViewController>();
                }
                return generalReportViewController;
            }
        }

        public ReportWinViewLogic() {
            TargetObjectType = typeof(BaseReport);
        }

        protected override void OnActivated() {
            base.OnActivated();

            // The selection handler is attached only when the edit controller exists, since
            // otherwise it has nothing to change.
            if (IsListView(out DevExpress.ExpressApp.ListView listView) && EditReportController != null) {
                listView.SelectionChanged += ListView_SelectionChanged;
            }
            if (GeneralReportViewController != null) {
                GeneralReportViewController.ExportReportToXmlAction.Execute += ExportReportToXmlAction_Execute;
            }
        }

        protected override void OnDeactivated() {

            // This is detached without the controller check, because removing a handler that was
            // never added does nothing for a .NET event.
            if (IsListView(out DevExpress.ExpressApp.ListView listView)) {
                listView.SelectionChanged -= ListView_SelectionChanged;
            }

            if (GeneralReportViewController != null) {
                GeneralReportViewController.ExportReportToXmlAction.Execute -= ExportReportToXmlAction_Execute;
            }

            base.OnDeactivated();
        }

        void ListView_SelectionChanged(object sender, EventArgs e) {
            List<object> selectedObjects = View.GetSelectedObjects();
            // Only the first selected object decides. With an empty selection, or a first object
            // that is not a BaseReport, the action keeps whatever state the last selection gave
            // it.
            if (selectedObjects.Count > 0 && EditReportController != null) {
                if (selectedObjects[0] is BaseReport baseReport) {
                    string disableReasonKey = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ReportViewController_View_SelectionChanged_DesignerNotAvailabe;
                    if (baseReport.IsSystemObject) {
                        // Both branches use the same reason key, so selecting a non-system report
                        // after a system one sets the entry back to true and lifts the block.
                        EditReportController.ShowReportDesignerAction.Enabled[disableReasonKey] = ((VELTETOR.Enterprise.BusinessModelling.Security.ICurrentUserProvider)ObjectSpace).HasCurrentUserSystemAccount();
                    } else {
                        EditReportController.ShowReportDesignerAction.Enabled[disableReasonKey] = true;
                    }
                }
            }
        }

        void ExportReportToXmlAction_Execute(object sender, SimpleActionExecuteEventArgs e) {
            ExportDialog(true);
        }

        /// <summary>
        /// Asks for a target folder and, on OK with a non-blank path, loads and saves the selected
        /// reports one after another. Cancelling the dialog exports nothing.
        /// </summary>
        void ExportDialog(bool isXmlReportStorage) {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog()) {
                dialog.Description = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ReportViewController_ExportReportActionExecute_SelectTargetDirecotry;
                if (dialog.ShowDialog() == DialogResult.OK) {
                    string path = dialog.SelectedPath;
                    if (!string.IsNullOrWhiteSpace(path)) {
                        // The finally block hides the wait form even when loading or saving a
                        // report throws; such an exception also stops the loop for the remaining
                        // reports.
                        try {
                            Application.ShowWaitForm();
                            foreach (BaseReport baseReport in View.GetSelectedObjects().Cast<BaseReport>()) {
                                using (DevExpress.XtraReports.UI.XtraReport reportV2 = ElrivioReportDataProvider.LoadReport(baseReport)) {
                                    SaveLayout(reportV2, baseReport.Code, path, isXmlReportStorage);
                                }
                            }
                        } finally {
                            Application.HideWaitForm();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The file name is the report Code plus ".repx": for example, a folder of C:\Export and a
        /// Code of Invoice give C:\Export\Invoice.repx. A missing directory is created first.
        /// </summary>
        void SaveLayout(DevExpress.XtraReports.UI.XtraReport reportV2, string fileName, string saveDirectoryPath, bool isXmlReportStorage) {
            if (!Directory.Exists(saveDirectoryPath)) {
                Directory.CreateDirectory(saveDirectoryPath);
            }
            if (isXmlReportStorage) {
                reportV2.SaveLayoutToXml(Path.Combine(saveDirectoryPath, fileName + ".repx"));
            } else {
                reportV2.SaveLayout(Path.Combine(saveDirectoryPath, fileName + ".repx"));
            }
        }
}
