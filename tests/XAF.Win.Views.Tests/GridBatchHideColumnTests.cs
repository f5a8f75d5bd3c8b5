using DevExpress.ExpressApp;
using DevExpress.XtraGrid;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Sysadmin_batch_hides_the_list_s_rightmost_columns_down_to_the_number_typed()
    {
        RecreateDatabase();
        List<string>? before = null, after = null;
        RunAs("sysadmin", app =>
        {
            // a list of the product's own objects: the platform's may be designed only in its samples project
            var window = ShowListView(app, "MonitoringService_ListView");
            var view = (DevExpress.ExpressApp.ListView)window.View!;
            var grid = (DevExpress.XtraGrid.Views.Base.ColumnView)((GridControl)view.Editor.Control).MainView;
            before = grid.VisibleColumns.Select(c => c.FieldName).ToList();

            // the sysadmin types 2 into the action's box
            var action = (DevExpress.ExpressApp.Actions.ParametrizedAction)window.GetController<SysAdminWinViewController>().Actions["GridBatchHideColumnAction"];
            action.DoExecute(2);
            after = grid.VisibleColumns.Select(c => c.FieldName).ToList();
        });

        Assert.True(before!.Count > 2, string.Join(",", before));
        Assert.Equal(before.Take(2), after);
    }
}
