// Stands in for DevExpress.ExpressApp.Dashboards.Win.DashboardDesignerManager (opens the dashboard designer of a
// stored dashboard), written from this project's callers (027 DashboardWinViewLogic): it creates the designer, tells
// its subscribers, and shows it in a form.
using System;
using System.Windows.Forms;
using DevExpress.DashboardWin;

namespace DevExpress.ExpressApp.Dashboards.Win
{
    public class DashboardDesignerManager
    {
        public event EventHandler<DashboardDesignerShownEventArgs> DashboardDesignerCreated;

        /// <summary>Creates a designer for the dashboard, raises <see cref="DashboardDesignerCreated"/> and shows it modally.</summary>
        public DialogResult ShowDesigner(DevExpress.DashboardCommon.Dashboard dashboard)
        {
            using (var form = new Form())
            using (var designer = new DashboardDesigner { Dock = DockStyle.Fill })
            {
                DashboardDesignerCreated?.Invoke(this, new DashboardDesignerShownEventArgs(designer));
                designer.Dashboard = dashboard;
                form.Controls.Add(designer);
                return form.ShowDialog();
            }
        }
    }
}
