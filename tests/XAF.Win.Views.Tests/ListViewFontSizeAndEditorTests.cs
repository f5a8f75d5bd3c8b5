/*
 * Checks the font size items and the list editor switch on the task job list. Picking the 130%
 * item must add 3 to the font size of the WinForms list, matching the changer's delta. Choosing
 * the pivot grid editor must replace the view's editor and write that type into the view's model.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void A_list_s_font_size_grows_the_grid_s_font_and_its_editor_is_changed_to_the_pivot_table()
    {
        RecreateDatabase();
        float before = 0, after = 0;
        int delta = 0, sizes = 0;
        string[] editors = [];
        Type? editorType = null, modelEditorType = null;
        RunAsAdmin(app =>
        {
            var window = ShowListView(app, "TaskJob_ListView");
            var controller = window.GetController<GeneralListViewController>();
            var rows = ControlsOf((Control)((DevExpress.ExpressApp.ListView)window.View!).Control!).OfType<System.Windows.Forms.ListView>().Single();

            // the user picks 130% from the font size items (the model enables them for every list by default)
            sizes = controller.FontSizeChangeAction.Items.Count;
            before = rows.Font.Size;
            controller.FontSizeChangeAction.DoExecute(controller.FontSizeChangeAction.Items.First(i => i.Caption == "130%"));
            // The size is read from the same list control after the change; whatever the starting
            // size, the result must be that size plus 3.
            after = rows.Font.Size;
            delta = controller.FontSizeChanger.FontSizeDelta;

            // then the pivot table from the editors the list offers
            var change = controller.ChangeListEditorAction;
            // Only active items are counted, and more than one editor must be offered for this
            // list.
            editors = change.Items.Where(i => i.Active.ResultValue).Select(i => i.Caption).ToArray();
            // Each editor item's id is the full name of its editor type, so the pivot grid item is
            // found by typeof(...).FullName.
            change.DoExecute(change.Items.First(i => i.Id == typeof(PivotGridListEditor).FullName));
            // The view is read again from the window after the change, and both its editor and its
            // model's EditorType must now be the pivot grid editor.
            var view = (DevExpress.ExpressApp.ListView)window.View!;
            editorType = view.Editor.GetType();
            modelEditorType = view.Model.EditorType;
        });

        Assert.Equal(10, sizes);
        Assert.Equal(before + 3, after);
        Assert.Equal(3, delta);
        Assert.True(editors.Length > 1);
        Assert.True(typeof(PivotGridListEditor).IsAssignableFrom(editorType));
        Assert.Equal(typeof(PivotGridListEditor), modelEditorType);
    }
}
