/*
 * Tests two grid actions of the task jobs' list, each run inside a started application as admin.
 * The multi edit test checks that the action is enabled only once two rows are selected. It then
 * sets a description on the popup's object and checks in the database that exactly the selected
 * jobs, compared by name, received it. The copy test switches the list editor's wrapper between
 * cell copy with a header and plain cell copy, and reads the clipboard after each grid copy.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Multi_edit_needs_two_selected_rows_and_changes_only_the_selected_ones()
    {
        RecreateDatabase();
        // Every job is set to a non-system object in the database before the application starts,
        // so the rows clicked below are not system objects.
        Execute(database, "update \"TaskJob\" set \"IsSystemObject\" = false");
        // Both flags start at the opposite of what the assertions expect, so an act that never
        // runs fails the test.
        bool enabledForOne = true, enabledForTwo = false;
        var edited = new List<string>();
        RunAsAdmin(app =>
        {
            var window = ShowListView(app, "TaskJob_ListView");
            var view = (DevExpress.ExpressApp.ListView)window.View!;
            var multiEdit = window.GetController<GeneralListViewController>().MultiEditAction;

            // one clicked row: multi edit waits for a second one
            ClickRow(view, 0);
            enabledForOne = multiEdit.Enabled.ResultValue;
            // Ctrl+click adds a second row to the selection
            ((DevExpress.XtraGrid.Views.Base.ColumnView)((DevExpress.XtraGrid.GridControl)view.Editor.Control).MainView).SelectRow(2);
            enabledForTwo = multiEdit.Enabled.ResultValue;
            // The names are captured before the edit so the database checks below can find exactly
            // these jobs.
            edited.AddRange(view.SelectedObjects.Cast<VELTETOR.Enterprise.BusinessModelling.TaskJob>().Select(j => j.Name));

            var popup = multiEdit.ShowPopupWindow();
            ((VELTETOR.Enterprise.BusinessModelling.TaskJob)popup.View!.CurrentObject).Description = "two edited";
            multiEdit.DoExecute(popup);
        });

        Assert.False(enabledForOne);
        Assert.True(enabledForTwo);
        Assert.Equal(2, edited.Count);
        // Exactly two rows carry the new description, so no unselected job was changed.
        Assert.Equal(2L, Execute(database, "select count(*) from \"TaskJob\" where \"Description\" = 'two edited'"));
        foreach (var name in edited)
        {
            // Single quotes are doubled so that a name containing an apostrophe still forms a
            // valid SQL literal.
            Assert.Equal("two edited", Execute(database, $"select \"Description\" from \"TaskJob\" where \"Name\" = '{name.Replace("'", "''")}'"));
        }
    }

    [Fact]
    public void Cell_copy_with_header_copies_the_column_captions_and_plain_cell_copy_does_not()
    {
        RecreateDatabase();
        string withHeader = "", plain = "";
        RunAsAdmin(app =>
        {
            var view = (DevExpress.ExpressApp.ListView)ShowListView(app, "TaskJob_ListView").View!;
            var wrapper = (VELTETOR.Enterprise.Xaf.Win.Editors.Wrappers.BaseGridLikeWrapper)VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioEditorManagerWin.GetListEditorWrapper(view)!;
            var gridView = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)view.Editor.Control).MainView;
            ClickRow(view, 0);
            wrapper.EnableCellCopyWithHeader();
            gridView.CopyToClipboard();
            withHeader = System.Windows.Forms.Clipboard.GetText();
            wrapper.EnableCellCopy();
            gridView.CopyToClipboard();
            plain = System.Windows.Forms.Clipboard.GetText();
        });

        // The header line is split at tabs, and one of its cells must be the caption Name.
        Assert.Contains("Name", withHeader.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0].Split('\t'));
        // Without a header, copying the one clicked row gives a single line.
        Assert.Single(plain.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
    }
}
