using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.AutoRefresh;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    // the rows the list view's grid shows, each as its cells' text
    private static List<string> RowsOf(DevExpress.ExpressApp.ListView view) =>
        ControlsOf((Control)view.Control!).OfType<System.Windows.Forms.ListView>().Single().Items.Cast<ListViewItem>()
            .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToList();

    // the application runs (its timers tick) until the list shows the text or the seconds have passed
    private static bool ShowsWithin(DevExpress.ExpressApp.ListView view, string text, double seconds)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            if (RowsOf(view).Any(r => r.Contains(text))) return true;
            Application.DoEvents();
            Thread.Sleep(50);
        }
        return RowsOf(view).Any(r => r.Contains(text));
    }

    [Fact]
    public void An_open_list_with_auto_refresh_shows_a_row_changed_in_the_database_while_it_is_the_active_document_and_waits_behind_another()
    {
        RecreateDatabase();
        var name = (string)Execute(database, "select min(\"Name\") from \"TaskJob\"")!;
        bool isDocument = false, shownAtOnce = true, shownInBackground = true, shownActive = false;
        RunAsAdmin(app =>
        {
            // the list's auto refresh on, every second (the list view's model settings)
            var settings = ((IModelAutoRefreshModuleListView)app.Model.Views["TaskJob_ListView"]).AutoRefreshModuleListViewSettings;
            settings.IsAutoRefreshEnabled = true;
            settings.AutoRefreshIntervals = "-1;1";
            settings.CurrentAutoRefreshIntervalIndex = 1;
            var window = (WinWindow)ShowListView(app, "TaskJob_ListView");
            var view = (DevExpress.ExpressApp.ListView)window.View!;
            var main = ((WinWindow)app.MainWindow!).Form;
            isDocument = window.Form.MdiParent == main && main.ActiveMdiChild == window.Form;

            Execute(database, $"update \"TaskJob\" set \"Description\" = 'changed outside' where \"Name\" = '{name}'");
            shownAtOnce = RowsOf(view).Any(r => r.Contains("changed outside"));
            shownActive = ShowsWithin(view, "changed outside", 5);

            // another document in front: the list waits (its timer stops until it is the active document again)
            ShowListView(app, "PermissionPolicyUser_ListView");
            Execute(database, $"update \"TaskJob\" set \"Description\" = 'changed again' where \"Name\" = '{name}'");
            shownInBackground = ShowsWithin(view, "changed again", 3);
        });

        // a document of the main form; not refreshed at once, refreshed after the interval; paused in the background
        Assert.Equal((true, false, true, false), (isDocument, shownAtOnce, shownActive, shownInBackground));
    }
}
