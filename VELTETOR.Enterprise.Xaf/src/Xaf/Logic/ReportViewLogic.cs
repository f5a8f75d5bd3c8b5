/*
 * Extends the standard "show in report" choice action with a pre-preview hook and direct printing.
 * When the frame is assigned and the logic is activated, it attaches to the action's ItemsChanged
 * and Executing events and replaces item captions with display names. On execution it resolves the
 * selected report, raises BeforeShowPreview so subscribers can cancel or switch off the preview,
 * and either lets the standard preview run, cancels it, or cancels it and prints straight to a
 * named printer. The static PrintWithoutPreview filters the report to the selected objects by Guid
 * before printing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.Xpo;
using ElrivioReport = VELTETOR.Enterprise.BusinessModelling.BaseReport;
using ElrivioReportDataInfo = VELTETOR.Enterprise.Persistent.Impl.Reporting.ElrivioReportDataInfo;
using ElrivioArgumentException = VELTETOR.ElrivioArgumentException;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Enterprise.Xaf.Code.Reports;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// View logic for report preview and printing without preview.
    /// </summary>
    public class ReportViewLogic : ElrivioViewLogic
    {
        /// <summary>
        /// Subscribers fill the args to cancel the action, give a cancel message, or ask for
        /// printing without preview on a given printer.
        /// </summary>
        public delegate void BeforeShowPreviewHandler(object sender, BeforeShowPreviewArgs e);
        /// <summary>
        ///  Raised after click on report item event releases some logic.
        /// </summary>
        public event BeforeShowPreviewHandler BeforeShowPreview;
        /// <summary>
        /// Release BeforeShowPreview event.
        /// </summary>
        protected virtual void OnBeforeShowPreview(BeforeShowPreviewArgs e)
        {
            if (BeforeShowPreview != null)
            {
                BeforeShowPreview(this, e);
            }
        }


        /// <summary>
        /// Instance of print selection controller.
        /// </summary>
        private PrintSelectionBaseController printSelectionBaseController;
        /// <summary>
        /// Cached after the first successful frame lookup; other members check it for null because
        /// the frame may lack this controller.
        /// </summary>
        public PrintSelectionBaseController PrintSelectionBaseController
        {
            get
            {
                if (printSelectionBaseController == null)
                {
                    printSelectionBaseController = Frame.GetController<PrintSelectionBaseController>();
                }

                return printSelectionBaseController;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReportViewLogic()
        {
        }

        # region ELRIVIO Events.
        /// <summary>
        /// ItemsChanged is hooked here, so that caption updates are also caught for item lists that
        /// change while the logic is not yet active.
        /// </summary>
        protected override void OnFrameAssigned()
        {
            base.OnFrameAssigned();
            if (PrintSelectionBaseController != null)
            {
                PrintSelectionBaseController.ShowInReportAction.ItemsChanged += ShowInReportAction_ItemsChanged;
            }
        }

        /// <summary>
        /// Captions are fixed right away, since the items may already be filled before any
        /// ItemsChanged fires.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            ChangeShowInReportActionItemsCaption();
            if (PrintSelectionBaseController != null)
            {
                PrintSelectionBaseController.ShowInReportAction.Executing += ShowInReportAction_Executing;
            }
        }

        /// <summary>
        /// Uses the backing field so that no new frame lookup is made just to unsubscribe; when the
        /// controller was never found, there is nothing to detach.
        /// </summary>
        protected override void OnDeactivated()
        {
            if (printSelectionBaseController != null)
            {
                printSelectionBaseController.ShowInReportAction.ItemsChanged -= ShowInReportAction_ItemsChanged;
                printSelectionBaseController.ShowInReportAction.Executing -= ShowInReportAction_Executing;
            }
            base.OnDeactivated();
        }
        # endregion

        /// <summary>
        /// Change caption (which contains Identifier) to simple Name.
        /// </summary>
        private void ChangeShowInReportActionItemsCaption()
        {
            // Only items whose Data is a ReportDataInfo are renamed; others keep their caption.
            if ((View != null) && (PrintSelectionBaseController != null) && (PrintSelectionBaseController.ShowInReportAction.Items.Count > 0))
            {
                foreach (var item in PrintSelectionBaseController.ShowInReportAction.Items)
                {
                    ReportDataInfo info = item.Data as ReportDataInfo;
                    if (info != null)
                    {
                        item.Caption = info.DisplayName;
                    }
                }
            }
        }

        #region Event handlers
        /// <summary>
        /// Executing can be cancelled, so the standard preview runs only if e.Cancel is left false
        /// here.
        /// </summary>
        private void ShowInReportAction_Executing(object sender, CancelEventArgs e)
        {
            SingleChoiceAction printPreviewAction = sender as SingleChoiceAction;

            // Get selected report.
            var info = printPreviewAction.SelectedItem?.Data as ElrivioReportDataInfo;
            // A selected item without Elrivio report data is treated as a setup error and throws
            // below.
            if (info != null)
            {
                var args = new BeforeShowPreviewArgs();

                // The handle is kept for the direct print path and for the error text; the report
                // object itself is found by Guid.
                string reportHandle = info.ReportContainerHandle;
                var report = ObjectSpace.GetObjectByIdentifier<ElrivioReport>(info.Guid);
                
                if (report != null)
                {
                    args.InPlaceReportCode = report.Code;
                } else
                {
                    // The exception aborts the action before any subscriber is asked.
                    throw new InvalidOperationException($"Report was not found by handle '{reportHandle}' !");
                }
                

                // Subscribers run after InPlaceReportCode is set, so they can decide by report
                // code.
                OnBeforeShowPreview(args);

                // Cancel from a subscriber stops the standard preview; the message is shown only
                // when it is not blank.
                e.Cancel = args.Cancel;
                if (args.Cancel && !string.IsNullOrWhiteSpace(args.CancelMessage))
                {
                    IndependentMessageBox.Show(Application, args.CancelMessage); 
                }
                // Preview is suppressed only for a run that was not cancelled: the standard action
                // is cancelled and printing happens here instead.
                if (!e.Cancel && !args.IsPrintPreviewEnabled)
                {
                    // Print without preview.
                    e.Cancel = true;
                    // The current view selection limits the printed data to those objects.
                    PrintWithoutPreview(Application, ObjectSpace, reportHandle, args.PrinterNameForPrintWithoutPreview, View.GetSelectedObjects());
                }
            }
            else
            {
                // Reports the actual data type found, or an empty value when no item or data is
                // selected.
                throw new InvalidOperationException($"Single choice action with id '{printPreviewAction.Id}' must have selected item with data of type 'ElrivioReportDataInfo'. Current data type: {printPreviewAction.SelectedItem?.Data?.GetType().FullName}");
            }
        }

        /// <summary>
        /// Captions are refreshed only when this particular action is among the changed ones.
        /// </summary>
        private void ShowInReportAction_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            if (PrintSelectionBaseController != null &&
                PrintSelectionBaseController.ShowInReportAction != null &&
                e.ChangedItemsInfo.ContainsKey(PrintSelectionBaseController.ShowInReportAction))
            {
                ChangeShowInReportActionItemsCaption();
            }
        }
        #endregion

        /// <summary>
        /// Print selected report on specified printer without preview.
        /// </summary>
        /// <param name="application">Elrivio application.</param>
        /// <param name="objectSpace">Object space.</param>
        /// <param name="reportContainerHandle">Report container handle.</param>
        /// <param name="printerName">Printer name.</param>
        /// <param name="selectedObjects">Selected objects for detail preview.</param>
        public static void PrintWithoutPreview(XafApplication application, IObjectSpace objectSpace, string reportContainerHandle, string printerName, List<object> selectedObjects)
        {
            // Each argument is checked before any report work is done, including a non-blank
            // printer name.
            ElrivioArgumentException.ThrowIfNull(application, nameof(application));
            ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(reportContainerHandle, nameof(reportContainerHandle));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(printerName, nameof(printerName));

            // Obtain report container.
            var container = ElrivioReportDataProvider.GetReportContainerByHandle(reportContainerHandle);
            // The report instance comes from the container found by handle and is changed in place
            // by the data source setup below.
            var report = container.Report;

            // Without the reports module or its data source helper, nothing is printed and no
            // error is raised.
            var module = ReportsModuleV2.FindReportsModule(application.Modules);
            if (module != null
                && module.ReportsDataSourceHelper != null)
            {
                // Each selected object must implement IGuidIdentifiedObject, or the cast throws.
                // For two objects with Guids A and B, the criteria becomes Guid = A Or Guid = B.
                List<BinaryOperator> ops = new List<BinaryOperator>();
                foreach (var selectedObject in selectedObjects)
                {
                    ops.Add(new BinaryOperator("Guid", ((VELTETOR.Enterprise.BusinessModelling.IGuidIdentifiedObject)selectedObject).Guid));
                }
                // The data source is set up with this combined filter before Print so that only
                // the selected objects are printed.
                module.ReportsDataSourceHelper.SetupBeforePrint(
                    report,
                    null,
                    CriteriaOperator.Or(ops),
                    true,
                    null,
                    false);

                // Print report without preview.
                report.Print(printerName);
            }
        }
    }
}
