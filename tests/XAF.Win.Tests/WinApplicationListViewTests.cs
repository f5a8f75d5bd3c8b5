using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void The_custom_column_dialog_takes_an_unfinished_expression_and_derives_the_type_of_a_finished_one()
    {
        RecreateDatabase();
        string? unfinished = "not read", finished = null;
        RunAsAdmin(app =>
        {
            // the users' list view, then its Add Custom Column popup with an expression as the source
            var users = app.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
            users.DoExecute(users.Items.SelectMany(i => i.Items).First(i => (i.Data as DevExpress.ExpressApp.ViewShortcut)?.ViewId == "PermissionPolicyUser_ListView"));
            var popup = app.ShowViewStrategy.Windows.Last().GetController<GeneralListViewController>().AddCustomColumnAction.ShowPopupWindow();
            var dialog = (AddCustomColumnDialog)popup.View!.CurrentObject;
            dialog.Source = CustomColumnSource.Expression;

            // the user types the expression a character at a time: on the way it does not parse yet
            dialog.Expression = "Len([UserName]";
            unfinished = dialog.ExpressionResult?.ToString();
            dialog.Expression = "Len([UserName])";
            finished = dialog.ExpressionResult?.ToString();
        });

        Assert.Null(unfinished);
        Assert.Equal("Integer", finished);
    }
}
