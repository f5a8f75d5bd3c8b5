// Stands in for DevExpress.ExpressApp.ReportsV2.Win.EditReportController (opens the report designer for the selected
// report), written from this project's callers (027 ReportWinViewLogic, which enables its action by the selection).
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.ReportsV2.Win
{
    public class EditReportController : ViewController
    {
        public EditReportController()
        {
            ShowReportDesignerAction = new SimpleAction(this, "ShowReportDesigner", DevExpress.ExpressApp.SystemModule.PredefinedCategory.RecordEdit);
        }

        public SimpleAction ShowReportDesignerAction { get; }
    }
}
