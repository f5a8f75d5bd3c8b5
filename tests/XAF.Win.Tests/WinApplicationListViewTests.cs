using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void A_navigation_item_lists_its_objects_in_the_grid_list_editor_and_a_double_click_opens_the_detail_view()
    {
        Succeeds("RecreateDatabase", "-m=DropDatabase", "-l=en", "-sc");
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        string? editor = null, detail = null;
        var rows = new List<string>();
        var step = 0;

        // the user logs on as admin, opens Administration's users, double-clicks the admin row, then closes it all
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
                var window = launcher.Application.ShowViewStrategy.Windows.Last();
                var listView = (DevExpress.ExpressApp.ListView)window.View!;
                editor = listView.Editor?.GetType().Name;
                var list = ControlsOf((Control)listView.Control!).OfType<System.Windows.Forms.ListView>().Single();
                rows.AddRange(list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
                var admin = list.Items.Cast<ListViewItem>().First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text.Contains("admin")));
                admin.Selected = true;
                typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(list, new object[] { EventArgs.Empty });
            }
            else if (step == 2)
            {
                detail = launcher.Application.ShowViewStrategy.Windows.Last().View?.Id;
                timer.Stop();
                forms.ForEach(f => f.Close());
            }
        };
        timer.Start();

        Assert.Equal(0, launcher.Start([]));
        Assert.Equal(nameof(ElrivioGridListEditor), editor);
        Assert.Contains(rows, r => r.Contains("admin"));
        Assert.EndsWith("_DetailView", detail);
    }
}
