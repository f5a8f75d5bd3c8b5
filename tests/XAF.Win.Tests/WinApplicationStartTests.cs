/*
 * Starts the application's launcher and plays the user with a WinForms timer whose ticks act on
 * the open forms while Start runs. On the logon form the first tick types admin with a wrong
 * password and records the visible labels. A later tick logs on with an empty password. On the
 * main form the tick records the top navigation nodes and opens the first child item. A later tick
 * records the opened view's id and closes every form, after which Start must return 0.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Start_refuses_a_wrong_password_then_logs_admin_on_and_opens_the_navigation_and_a_list_view()
    {
        RecreateDatabase();
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        string? refused = null, opened = null;
        var navigation = new List<string>();

        // the user: types into the logon window, then opens a navigation item of the main window and closes it all
        var timer = new System.Windows.Forms.Timer { Interval = 500 };
        timer.Tick += (sender, e) =>
        {
            var forms = Application.OpenForms.Cast<Form>().ToList();
            if (forms.OfType<LogonPopupForm>().FirstOrDefault() is { } logon)
            {
                var boxes = ControlsOf(logon).OfType<TextBox>().ToList();
                boxes[0].Text = "admin";
                // The password is "wrong" only while no refusal has been recorded, so the second
                // logon form tick uses an empty password, which the test expects to log admin on.
                boxes[1].Text = refused == null ? "wrong" : "";
                var logOn = ControlsOf(logon).OfType<Button>().First(b => b.Text == "Log On");
                if (refused == null)
                {
                    logOn.PerformClick();
                    // The visible labels are read right after the click and joined with "|", and
                    // the refusal message is expected among them.
                    refused = string.Join("|", ControlsOf(logon).OfType<Label>().Where(l => l.Visible).Select(l => l.Text));
                }
                else
                {
                    logOn.PerformClick();
                }
            }
            else if (forms.OfType<MainRibbonForm>().FirstOrDefault() is { } main && navigation.Count == 0)
            {
                var tree = ControlsOf(main).OfType<TreeView>().Single();
                navigation.AddRange(tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                var action = launcher.Application.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
                // The first child of the first top-level node is opened; with the nodes in the
                // asserted order this is expected to be the monitoring board list.
                action.DoExecute((ChoiceActionItem)tree.Nodes[0].Nodes[0].Tag);
            }
            else if (navigation.Count > 0)
            {
                opened = launcher.Application.ShowViewStrategy.Windows.Last().View?.Id;
                // The timer stops before the forms close, so no later tick runs against closed
                // forms.
                timer.Stop();
                CloseForms(forms);
            }
        };
        timer.Start();

        Assert.Equal(0, launcher.Start([]));
        Assert.Contains("Login failed. Make sure your user name and password are correct.", refused);
        Assert.Equal(new[] { "Monitoring", "Administration", "My Space", "Reports" }, navigation);
        Assert.Equal("MonitoringBoard_ListView", opened);
    }
}
