/*
 * Checks what users see of their own account and role. The system administrator window controller
 * is present for the sysadmin account only. The My Details entries in the tool strip and in the
 * navigation both open the logged-on user's own detail view.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;
using PermissionPolicyUser = VELTETOR.Enterprise.BusinessModelling.PermissionPolicyUser;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Only_a_system_account_gets_the_system_administrator_controllers()
    {
        RecreateDatabase();
        bool? admin = null, sysadmin = null;
        // GetController returns null when the controller is not part of the frame, so each flag
        // records whether that account has it.
        RunAs("admin", app => admin = app.MainWindow.GetController<SysAdminWinWindowController>() != null);
        RunAs("sysadmin", app => sysadmin = app.MainWindow.GetController<SysAdminWinWindowController>() != null);

        Assert.False(admin);
        Assert.True(sysadmin);
    }

    [Fact]
    public void My_details_in_the_tool_strip_and_the_navigation_open_the_current_users_own_detail_view()
    {
        RecreateDatabase();
        string? clicked = null, navigated = null;
        RunAsAdmin(app =>
        {
            ControlsOf(((WinWindow)app.MainWindow).Form).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>())
                .First(item => item.Text == "My Details" && item.Available).PerformClick();
            clicked = ((PermissionPolicyUser)app.ShowViewStrategy.Windows.Last().View!.CurrentObject).UserName;

            var navigation = app.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
            // The item is searched for recursively through the navigation tree, among leaves only.
            navigation.DoExecute(navigation.Items.Find("MyDetails", ChoiceActionItemFindType.Recursive, ChoiceActionItemFindTarget.Leaf));
            navigated = ((PermissionPolicyUser)app.ShowViewStrategy.Windows.Last().View!.CurrentObject).UserName;
        });

        Assert.Equal("admin", clicked);
        Assert.Equal("admin", navigated);
    }
}
