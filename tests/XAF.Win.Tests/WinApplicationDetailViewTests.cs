/*
 * Walks the users' list from the navigation tree to a detail view and saves an edit there. The
 * test finds the tree node whose item shortcut names the users' list view, executes it, and
 * records the list editor's type. It then selects admin's row and raises the double click. From
 * the detail view it records each property editor as "id:editor type:control type:value", changes
 * the user name in its control, saves, and checks the renamed row in the database.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void A_navigation_item_lists_its_objects_in_the_grid_list_editor_and_their_detail_view_saves_a_changed_value()
    {
        RecreateDatabase();
        var items = new List<string>();
        string? listEditor = null;
        RunAsAdmin(app =>
        {
            // the users' navigation item opens their list view
            var tree = ControlsOf(Application.OpenForms.OfType<MainRibbonForm>().Single()).OfType<TreeView>().Single();
            // Only the children of the top-level nodes are searched, and each of them carries its
            // action item in Tag; First throws if no child holds the users' shortcut.
            var users = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => (((ChoiceActionItem)n.Tag).Data as ViewShortcut)?.ViewId == "PermissionPolicyUser_ListView");
            app.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction.DoExecute((ChoiceActionItem)users.Tag);
            var listView = (DevExpress.ExpressApp.ListView)app.ShowViewStrategy.Windows.Last().View!;
            listEditor = listView.Editor?.GetType().Name;
            // a double click on admin's row opens its detail view
            var list = ControlsOf((Control)listView.Control!).OfType<System.Windows.Forms.ListView>().Single();
            list.Items.Cast<ListViewItem>().First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text.Contains("admin"))).Selected = true;
            // OnDoubleClick is protected on Control, so it is invoked by reflection with
            // EventArgs.Empty to raise the same DoubleClick event a real double click would.
            typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(list, new object[] { EventArgs.Empty });
            var window = app.ShowViewStrategy.Windows.Last();
            var detail = (DetailView)window.View!;
            // Each entry has the form "id:editor:control:value", for example
            // "UserName:StringPropertyEditor:StringEdit:admin", which the assertions match exactly
            // or by prefix.
            items.AddRange(detail.GetItems<PropertyEditor>().Select(i => $"{i.Id}:{i.GetType().Name}:{i.Control?.GetType().Name}:{i.ControlValue}"));
            // a string value changed in its editor control, then the Save action of the detail view's window
            var editor = detail.GetItems<PropertyEditor>().First(i => i.Id == "UserName");
            ((DevExpress.XtraEditors.BaseEdit)editor.Control!).EditValue = "admin2";
            // The new value is set on the control's EditValue rather than on the object, so it
            // must pass through the editor before Save writes it and the count of "admin2" becomes
            // 1.
            window.GetController<ModificationsController>().SaveAction.DoExecute();
        });

        Assert.Equal("ElrivioGridListEditor", listEditor);
        Assert.Contains("UserName:StringPropertyEditor:StringEdit:admin", items);
        Assert.Contains(items, i => i.StartsWith("TabHeaderLocation:ElrivioEnumPropertyEditor:ElrivioEnumEdit:"));
        Assert.Contains(items, i => i.StartsWith("DateInsert:DateTimePropertyEditor:"));
        Assert.Equal(1L, Execute(database, "select count(*) from \"PermissionPolicyUser\" where \"UserName\" = 'admin2'"));
    }
}
