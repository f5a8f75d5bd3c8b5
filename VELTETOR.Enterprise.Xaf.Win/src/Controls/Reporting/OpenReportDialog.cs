/*
 * Modal dialog that lists reports in a grid and records the container handle of the one the user
 * double-clicks. Initialize must run first, because the lazily created object space and the wait
 * form both go through the stored XafApplication. ShowDialog loads the reports sorted by Code and
 * then shows the form. A double-click on a row loads that report, sets ReportUrl only if the load
 * succeeded, and then closes the dialog. The object space is created on first use and disposed
 * with the form.
 */
using DevExpress.Data.Filtering;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using VELTETOR.Enterprise.BusinessModelling.Reporting;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.UI;
using DevExpress.Xpo.DB;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Reporting
{
    public class OpenReportDialog : XtraForm, IOpenReportDialog
    {
        private DevExpress.ExpressApp.XafApplication XafApplication;
        private bool IsSubReport;
        public string ReportUrl
        {
            get;
            set;
        }

        private IElrivioObjectSpace objectSpace;
        /// <summary>
        /// Created from XafApplication on first read and reused after that; Dispose releases it and
        /// resets the field.
        /// </summary>
        private IElrivioObjectSpace ObjectSpace
        {
            get
            {
                if (objectSpace == null)
                {
                    objectSpace = XafApplication.CreateElrivioObjectSpace();
                }
                return objectSpace;
            }
        }

        public OpenReportDialog()
        {
            InitializeComponent();
        }

        public void Initialize(DevExpress.ExpressApp.XafApplication application, bool isSubReportOpen)
        {
            ElrivioArgumentException.ThrowIfNull(application, nameof(application));

            XafApplication = application;
            IsSubReport = isSubReportOpen;
        }

        /// <summary>
        /// Hides the inherited ShowDialog, so the reports load only when the call goes through an
        /// OpenReportDialog reference; the form opens with no owner.
        /// </summary>
        public new void ShowDialog()
        {
            LoadReports();

            base.ShowDialog(null);
        }

        public void LoadReports()
        {
            SortingCollection sortColl = new SortingCollection();
            sortColl.Add(new SortProperty(CriteriaOperator.Parse("Code"), SortingDirection.Ascending));

            // Only BaseReport objects reach the grid, in ascending order of Code.
            IList<BaseReport> reports = SessionExtension.GetObjects<BaseReport>(ObjectSpace.ElrivioUnitOfWork, null, sortColl, 0, 0, false, true).OfType<BaseReport>().ToList();

            gridControl.DataSource = reports;
        }


        private void gridView1_DoubleClick(object sender, EventArgs e)
        {
            var ea = e as DXMouseEventArgs;
            GridView view = sender as GridView;
            GridHitInfo info = view.CalcHitInfo(ea.Location);
            // Only clicks on a row or one of its cells are acted on; GetRow can still return null,
            // and the next check skips that case.
            if (info.InRow || info.InRowCell)
            {
                BaseReport selectedReports = (BaseReport)view.GetRow(info.RowHandle);
                if (selectedReports != null)
                {
                    try
                    {
                        XafApplication.ShowWaitForm();

                        // The report is loaded only to confirm that it loads and is disposed right
                        // away; when LoadReport returns null, ReportUrl keeps its previous value.
                        using (XtraReport report = Xpo.Reporting.ElrivioReportDataProvider.LoadReport(selectedReports))
                        {
                            if (report != null)
                            {
                                ReportUrl = Xpo.Reporting.ElrivioReportDataProvider.GetReportContainerHandle(selectedReports);
                            }
                        }
                    }
                    finally
                    {
                        XafApplication.HideWaitForm();
                    }

                    // The dialog closes whether or not ReportUrl was set.
                    Close();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (objectSpace != null)
            {
                objectSpace.Dispose();
                objectSpace = null;
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            gridControl = new GridControl();
            gridView = new GridView();
            gridColumnName = new GridColumn();
            gridColumnCode = new GridColumn();
            ((ISupportInitialize)gridControl).BeginInit();
            ((ISupportInitialize)gridView).BeginInit();
            SuspendLayout();
            // 
            // gridControl
            // 
            gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            gridControl.Location = new System.Drawing.Point(0, 0);
            gridControl.MainView = gridView;
            gridControl.Name = "gridControl";
            gridControl.Size = new System.Drawing.Size(609, 359);
            gridControl.TabIndex = 0;
            gridControl.ViewCollection.AddRange(new BaseView[] { gridView });
            // 
            // gridView
            // 
            gridView.Columns.AddRange(new GridColumn[] { gridColumnName, gridColumnCode });
            gridView.GridControl = gridControl;
            gridView.Name = "gridView";
            gridView.OptionsBehavior.Editable = false;

            gridView.OptionsCustomization.AllowColumnMoving = false;
            gridView.OptionsCustomization.AllowColumnResizing = false;
            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsView.ShowAutoFilterRow = true;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.DoubleClick += gridView1_DoubleClick;
            // 
            // gridColumnName
            // 
            gridColumnName.Caption = "DisplayName";
            gridColumnName.FieldName = "DisplayName";
            gridColumnName.Name = "gridColumnName";
            gridColumnName.Visible = true;
            gridColumnName.VisibleIndex = 1;
            // 
            // gridColumnCode
            // 
            gridColumnCode.Caption = "Code";
            gridColumnCode.FieldName = "Code";
            gridColumnCode.Name = "gridColumnCode";
            gridColumnCode.Visible = true;
            gridColumnCode.VisibleIndex = 0;
            // 
            // OpenReportDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(609, 359);
            Controls.Add(gridControl);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OpenReportDialog";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Open Report Dialog";
            ((ISupportInitialize)gridControl).EndInit();
            ((ISupportInitialize)gridView).EndInit();
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private GridControl gridControl;
        private GridView gridView;
        private GridColumn gridColumnCode;
        private GridColumn gridColumnName;
    }
}
