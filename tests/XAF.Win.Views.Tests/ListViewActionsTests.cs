/*
 * Exercises the general list view controller's actions on the task job grid, and the refusal of
 * multi edit for system users. ShowListView executes the navigation item whose shortcut names the
 * view and returns the newest window. ClickRow selects a row in the WinForms list found among the
 * list control's children. The first test selects, inverts, sorts, clears, copies with headers and
 * multi edits the four task jobs after making them non-system. The second test expects a multi
 * edit over all users to throw and to write nothing.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraGrid;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.AutoRefresh;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    // opens the list view of a navigation item as the user does it, and returns its window
    private static Frame ShowListView(XafApplication app, string viewId)
    {
        var navigation = app.MainWindow!.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
        // Only the top items and their direct children are searched, and First throws when no
        // item's shortcut names the view.
        navigation.DoExecute(navigation.Items.SelectMany(i => new[] { i }.Concat(i.Items)).First(i => (i.Data as ViewShortcut)?.ViewId == viewId));
        return app.ShowViewStrategy.Windows.Last();
    }

    // the user clicks a row of the list view's grid
    private static void ClickRow(DevExpress.ExpressApp.ListView view, int row) =>
        ControlsOf((Control)view.Control!).OfType<System.Windows.Forms.ListView>().Single().Items[row].Selected = true;

    [Fact]
    public void The_grid_list_actions_select_all_invert_clear_sorting_copy_and_multi_edit_the_selected_rows()
    {
        RecreateDatabase();
        // the seeded task jobs are system objects, which no user may change: here they are the user's own
        Execute(database, "update \"TaskJob\" set \"IsSystemObject\" = false");
        int selected = 0, inverted = -1, sortedAfterClear = -1;
        string? clipboard = null;
        RunAsAdmin(app =>
        {
            var window = ShowListView(app, "TaskJob_ListView");
            var view = (DevExpress.ExpressApp.ListView)window.View!;
            var controller = window.GetController<GeneralListViewController>();
            // Row 1 is clicked first so that the selection is partial before Select All, which
            // must still reach all four rows.
            ClickRow(view, 1);
            controller.SelectAllAction.DoExecute();
            selected = view.SelectedObjects.Count;
            controller.InvertSelectionAction.DoExecute();
            // Inverting a full selection of four leaves none selected, so the count is expected to
            // be 0.
            inverted = view.SelectedObjects.Count;

            // the user sorts by a column (its header), then clears the sorting
            var grid = (GridControl)view.Editor.Control;
            ((DevExpress.XtraGrid.Views.Base.ColumnView)grid.MainView).Columns.First(c => c.FieldName == "Name").SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
            controller.ClearSortingAction.DoExecute();
            sortedAfterClear = ((DevExpress.XtraGrid.Views.Base.ColumnView)grid.MainView).SortedColumns.Count;

            // All rows are selected again because the inversion left none, and the copy takes only
            // the selected rows.
            controller.SelectAllAction.DoExecute();
            var copy = controller.CopyToClipBoardListViewAction;
            // With headers, the clipboard holds one header line plus four rows, so splitting on
            // the newline gives 5 lines, with tab-separated header cells that include Name.
            copy.DoExecute(copy.Items.First(i => i.Caption == "Row with header"));
            clipboard = Clipboard.GetText();

            // multi edit: the first selected row in the popup, its changed value goes to every selected row
            Assert.True(controller.MultiEditAction.Enabled.ResultValue);
            var popup = controller.MultiEditAction.ShowPopupWindow();
            ((VELTETOR.Enterprise.BusinessModelling.TaskJob)popup.View!.CurrentObject).Description = "edited together";
            controller.MultiEditAction.DoExecute(popup);
        });

        Assert.Equal(4L, Execute(database, "select count(*) from \"TaskJob\""));
        Assert.Equal(4, selected);
        Assert.Equal(0, inverted);
        Assert.Equal(0, sortedAfterClear);
        var lines = clipboard!.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        Assert.Equal(5, lines.Length);
        Assert.Contains("Name", lines[0].Split('\t'));
        Assert.Contains((string)Execute(database, "select min(\"Name\") from \"TaskJob\"")!, clipboard);
        Assert.Equal(4L, Execute(database, "select count(*) from \"TaskJob\" where \"Description\" = 'edited together'"));
    }
}

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Multi_edit_leaves_system_users_unchanged_with_the_code_s_refusal()
    {
        RecreateDatabase();
        string? refused = null;
        RunAsAdmin(app =>
        {
            var window = ShowListView(app, "PermissionPolicyUser_ListView");
            var view = (DevExpress.ExpressApp.ListView)window.View!;
            var controller = window.GetController<GeneralListViewController>();
            var multiEdit = controller.MultiEditAction;

            // all users selected: the system accounts among them may not be changed
            controller.SelectAllAction.DoExecute();
            var popup = multiEdit.ShowPopupWindow();
            ((VELTETOR.Enterprise.BusinessModelling.PermissionPolicyUser)popup.View!.CurrentObject).ResetLayoutOnStartup = true;
            // Any exception type is accepted, and only its message prefix is asserted.
            refused = Assert.ThrowsAny<Exception>(() => multiEdit.DoExecute(popup)).Message;
        });

        Assert.StartsWith("The current object cannot be modified because the system object manipulation prevention feature is enabled", refused);
        // No user carries the flag afterwards, so the refusal wrote none of the selected users.
        Assert.Equal(0L, Execute(database, "select count(*) from \"PermissionPolicyUser\" where \"ResetLayoutOnStartup\""));
    }
}
