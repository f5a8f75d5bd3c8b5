using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void A_navigation_item_lists_its_objects_in_the_grid_list_editor_and_their_detail_view_saves_a_changed_value()
    {
        RecreateDatabase();
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        var items = new List<string>();
        string? listEditor = null;
        var step = 0;

        var timer = new System.Windows.Forms.Timer { Interval = 500 };
        timer.Tick += (sender, e) =>
        {
            var forms = Application.OpenForms.Cast<Form>().ToList();
            if (forms.OfType<LogonPopupForm>().FirstOrDefault() is { } logon)
            {
                var boxes = ControlsOf(logon).OfType<TextBox>().ToList();
                boxes[0].Text = "admin";
                boxes[1].Text = "";
                ControlsOf(logon).OfType<Button>().First(b => b.Text == "Log On").PerformClick();
            }
            else if (step == 0 && forms.OfType<MainRibbonForm>().FirstOrDefault() is { } main)
            {
                step = 1;
                var tree = ControlsOf(main).OfType<TreeView>().Single();
                var users = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => (((ChoiceActionItem)n.Tag).Data as ViewShortcut)?.ViewId == "PermissionPolicyUser_ListView");
                launcher.Application.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction.DoExecute((ChoiceActionItem)users.Tag);
            }
            else if (step == 1)
            {
                step = 2;
                var listView = (DevExpress.ExpressApp.ListView)launcher.Application.ShowViewStrategy.Windows.Last().View!;
                listEditor = listView.Editor?.GetType().Name;
                var list = ControlsOf((Control)listView.Control!).OfType<System.Windows.Forms.ListView>().Single();
                var admin = list.Items.Cast<ListViewItem>().First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text.Contains("admin")));
                admin.Selected = true;
                try
                {
                    typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(list, new object[] { EventArgs.Empty });
                }
                catch (Exception exception)
                {
                    items.Add(exception.ToString());
                    timer.Stop();
                    forms.ForEach(f => f.Close());
                }
            }
            else if (step == 2)
            {
                step = 3;
                timer.Stop();
                try
                {
                    var window = launcher.Application.ShowViewStrategy.Windows.Last();
                    var detail = (DetailView)window.View!;
                    items.AddRange(detail.GetItems<PropertyEditor>().Select(i => $"{i.Id}:{i.GetType().Name}:{i.Control?.GetType().Name}:{i.ControlValue}"));
                    // a string value changed in its editor control, then the Save action of the detail view's window
                    var editor = detail.GetItems<PropertyEditor>().First(i => i.Id == "UserName");
                    ((DevExpress.XtraEditors.BaseEdit)editor.Control!).EditValue = "admin2";
                    window.GetController<ModificationsController>().SaveAction.DoExecute();
                }
                catch (Exception exception)
                {
                    items.Add(exception.ToString());
                }
                finally
                {
                    forms.ForEach(f => f.Close());
                }
            }
        };
        timer.Start();

        Assert.Equal(0, launcher.Start([]));
        Assert.Equal("ElrivioGridListEditor", listEditor);
        Assert.Contains("UserName:StringPropertyEditor:StringEdit:admin", items);
        Assert.Contains("Language:ElrivioEnumPropertyEditor:ElrivioEnumEdit:EN", items);
        Assert.Contains(items, i => i.StartsWith("DateInsert:DateTimePropertyEditor:ElrivioDateTimeEdit:"));
        Assert.Equal(1L, Execute(database, "select count(*) from \"PermissionPolicyUser\" where \"UserName\" = 'admin2'"));
    }
}
