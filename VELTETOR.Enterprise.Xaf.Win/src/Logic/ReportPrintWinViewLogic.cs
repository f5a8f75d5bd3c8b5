/*
 * Lets subscribers veto or redirect report printing before a preview opens. Both the Execute
 * Report action's Executing event and the list view's ProcessSelectedItem event raise
 * BeforeShowPreview with a fresh BeforeShowPreviewArgs. Handlers can cancel, optionally with a
 * message, or turn preview off so the report goes straight to a printer through
 * ReportViewLogic.PrintWithoutPreview. The two report controllers are fetched from the frame on
 * first use and cached. Subscriptions made in OnActivated are removed in OnDeactivated.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.ReportsV2.Win;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Code.Reports;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xpo.Reporting;
using System;
using System.ComponentModel;
using AppExt = VELTETOR.Enterprise.XafApplicationExtension;
using ViewExt = VELTETOR.Enterprise.ViewExtension;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class ReportPrintWinViewLogic : ElrivioWinViewLogic
    {
        public delegate void BeforeShowPreviewHandler(object sender, BeforeShowPreviewArgs e);
        /// <summary>
        /// Handlers set Cancel, CancelMessage, IsPrintPreviewEnabled and
        /// PrinterNameForPrintWithoutPreview on the shared args, and the raising code reads them
        /// back.
        /// </summary>
        public event BeforeShowPreviewHandler BeforeShowPreview;
        protected virtual void OnBeforeShowPreview(BeforeShowPreviewArgs e)
        {
            if (BeforeShowPreview != null)
                BeforeShowPreview(this, e);  
        }

        private WinReportsController winReportsController;
        /// <summary>
        /// Looked up from the frame on first access and cached. While the frame has no such
        /// controller, the lookup repeats on each access and returns null.
        /// </summary>
        internal WinReportsController WinReportsController
        {
            get
            {
                if(winReportsController == null)
                {
                    winReportsController = Frame.GetController<WinReportsController>();
                }
                return winReportsController;
            }
        }

        private WinReportServiceController winReportServiceController;
        internal WinReportServiceController WinReportServiceController
        {
            get
            {
                if (winReportServiceController == null)
                {
                    winReportServiceController = Frame.GetController<WinReportServiceController>();
                }
                return winReportServiceController;
            }
        }

        public ReportPrintWinViewLogic()
        {

        }
        protected override void OnActivated()
        {
            base.OnActivated();
            if(IsListView(out ListView listView))
            {
                listView.ProcessSelectedItem += ReportPrintWinViewLogic_ProcessSelectedItem;
            }

            if(WinReportsController != null)
            {
                WinReportsController.ExecuteReportAction.Executing += ExecuteReportAction_Executing;
            }
        }

        protected override void OnDeactivated()
        {
            if (IsListView(out ListView listView))
            {
                listView.ProcessSelectedItem -= ReportPrintWinViewLogic_ProcessSelectedItem;
            }
            // Uses the field rather than the property, so deactivation never starts a controller
            // lookup. The field is non-null only if activation already fetched the controller.
            if(winReportsController != null && winReportsController.ExecuteReportAction != null)
            {
                winReportsController.ExecuteReportAction.Executing -= ExecuteReportAction_Executing;
            }
            
            base.OnDeactivated();
        }

        private void ExecuteReportAction_Executing(object sender, CancelEventArgs e)
        {
            var args = new BeforeShowPreviewArgs();
            OnBeforeShowPreview(args);
            // Cancelling the Executing event stops the action's own report handling.
            e.Cancel = args.Cancel;
            if(args.Cancel && !string.IsNullOrWhiteSpace(args.CancelMessage))
                IndependentMessageBox.Show(Application, args.CancelMessage);

            // With preview disabled, the action is cancelled anyway, and the current report is
            // printed directly to the chosen printer together with the view's selected objects.
            if (!e.Cancel && !args.IsPrintPreviewEnabled)
            {
                e.Cancel = true;
                var reportNav = View.GetCurrentObject() as IReportDataV2;
                if (reportNav != null)
                    ReportViewLogic.PrintWithoutPreview(Application, ObjectSpace, reportNav.GetReportContainerHandle(), args.PrinterNameForPrintWithoutPreview, View.GetSelectedObjects());
            }
        }

        private void ReportPrintWinViewLogic_ProcessSelectedItem(object sender, EventArgs e)
        {
            var args = new BeforeShowPreviewArgs();
            OnBeforeShowPreview(args);
            if (args.Cancel && !string.IsNullOrWhiteSpace(args.CancelMessage))
                IndependentMessageBox.Show(Application, args.CancelMessage);
            // Nothing is opened when a handler cancelled, when there is no frame, or when the
            // frame's template is a lookup popup.
            if (!args.Cancel && Frame != null && ! (Frame.Template is ILookupPopupFrameTemplate))
            {
                // The wait form is hidden in finally, so it goes away even if printing or the
                // preview throws.
                AppExt.ShowWaitForm(Application);
                try
                {
                    if (View != null)
                    {
                        if (View.GetCurrentObject() is IReportDataV2 nav && WinReportServiceController != null)
                        {
                            // With preview disabled, the report is printed straight to the named
                            // printer. Otherwise its container is opened in the preview through
                            // WinReportServiceController.
                            if(!args.IsPrintPreviewEnabled)
                            {
                                args.Cancel = true;
                                ReportViewLogic.PrintWithoutPreview(Application, ObjectSpace, nav.GetReportContainerHandle(), args.PrinterNameForPrintWithoutPreview, View.GetSelectedObjects());
                                
                            }
                            else
                                WinReportServiceController.ShowPreview(nav.GetReportContainerHandle());
                        }
                    }
                }
                finally
                {
                    AppExt.HideWaitForm(Application);
                }

            }
        }
    }
}
