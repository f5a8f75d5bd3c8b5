/*
 * Checks that the main window's dashboard action is switched off while a board designer window is
 * open and back on once that window closes. Record is called before the designer opens, after it
 * opens, and as the step after the close.
 */
using DevExpress.ExpressApp;
using VELTETOR.BOMES.Persistent.Dialogs;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>The board designer of 036 turns the main window's dashboards off while it is open, and on again when it closes.</summary>
public sealed partial class WinApplicationTests
{
    [Fact]
    public void The_main_window_dashboards_are_off_while_a_board_designer_is_open_and_on_again_after_it_is_closed()
    {
        RecreateDatabase();
        Window designer = null!;
        var active = new List<bool>();
        // Reads the Active result of the main window's dashboard action and appends it, so each
        // call adds one entry to the list.
        void Record(XafApplication app) => active.Add(app.MainWindow.GetController<GeneralWinMainWindowController>().DashboardAction.Active.ResultValue);
        RunStepsAsAdmin(app =>
        {
            Record(app);
            var boards = Navigate(app, "MonitoringBoard_ListView");
            using (Accept<NewBoardComponent>(app, dialog => dialog.Name = "Designed"))
                boards.GetController<MonitoringBoardViewController>().NewMonitoringBoardAction.DoExecute();
            // The designer is taken as the last shown window right after the new-board action, and
            // kept for the closing step.
            designer = (Window)app.ShowViewStrategy.Windows.Last();
            Record(app);
        }, app =>
        {
            designer.Close();
        }, Record);

        // Expected order: on before opening, off while the designer is open, on again after Close.
        Assert.Equal([true, false, true], active);
    }
}
