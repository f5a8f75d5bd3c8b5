/*
 * Checks, in one admin run, the list actions whose availability follows the grid's state: clear
 * filter, expand and collapse, add custom column and hide preview column. Each action's Active or
 * Enabled result is read before and after the grid change it depends on, and all the results are
 * asserted after the run.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void A_grid_filter_is_cleared_grouping_offers_expand_and_collapse_a_preview_column_is_hidden_and_custom_columns_wait_for_their_module()
    {
        RecreateDatabase();
        // The smallest task job name is one existing name, so filtering on it is expected to leave
        // 1 of the 4 rows.
        var name = (string)Execute(database, "select min(\"Name\") from \"TaskJob\"")!;
        int filteredRows = 0, rowsAfterClear = 0;
        bool clearEnabledBeforeFilter = true, clearEnabledWithFilter = false, clearEnabledAfterClear = true;
        bool expandBeforeGrouping = true, expandGrouped = false, collapseGrouped = false;
        bool hidePreviewActive = false, hidePreviewActiveAfter = true, previewInModelAfter = true;
        bool customColumnEnabled = true, customColumnRefusedByModule = false;
        RunAsAdmin(app =>
        {
            // the user's list layout keeps the Name column in the preview row
            var model = app.Model.Views["TaskJob_ListView"];
            ((IModelListViewPreviewColumn)model).PreviewColumnName = ((DevExpress.ExpressApp.Model.IModelListView)model).Columns.First(c => c.PropertyName == "Name");
            var window = ShowListView(app, "TaskJob_ListView");
            var view = (DevExpress.ExpressApp.ListView)window.View!;
            var controller = window.GetController<GeneralListViewController>();
            var gridView = (ColumnView)((GridControl)view.Editor.Control).MainView;

            // the user filters the grid to one task job, then clears the active filter
            clearEnabledBeforeFilter = controller.ClearActiveFilterAction.Enabled.ResultValue;
            // The filter string is set on the grid view as the user's filter would be, and
            // clearing it must bring the row count back to 4.
            gridView.ActiveFilterString = $"[Name] = '{name}'";
            filteredRows = RowsOf(view).Count;
            // The action must be both active and enabled while the filter holds, and it must be
            // disabled again once the filter is cleared.
            clearEnabledWithFilter = controller.ClearActiveFilterAction.Active.ResultValue && controller.ClearActiveFilterAction.Enabled.ResultValue;
            controller.ClearActiveFilterAction.DoExecute();
            rowsAfterClear = RowsOf(view).Count;
            clearEnabledAfterClear = controller.ClearActiveFilterAction.Enabled.ResultValue;

            // the user groups the rows by a column (drags its header to the group panel)
            expandBeforeGrouping = controller.ExpandAllAction.Active.ResultValue;
            // GroupIndex 0 makes Name the first grouping level, and only from then on are expand
            // and collapse expected to be active.
            gridView.Columns.First(c => c.FieldName == "Name").GroupIndex = 0;
            expandGrouped = controller.ExpandAllAction.Active.ResultValue;
            collapseGrouped = controller.CollapseAllAction.Active.ResultValue;

            // custom columns come with the custom properties module, which this application does not activate
            var moduleInactive = controller.ElrivioApplication.ElrivioModules.CustomProperties.GetInactiveMessage();
            customColumnEnabled = controller.AddCustomColumnAction.Enabled.ResultValue;
            customColumnRefusedByModule = controller.AddCustomColumnAction.Enabled.Contains(moduleInactive) && !controller.AddCustomColumnAction.Enabled[moduleInactive];

            hidePreviewActive = controller.HidePreviewColumnAction.Active.ResultValue;
            controller.HidePreviewColumnAction.DoExecute();
            // After the action runs, the model's preview column is null and the action is no
            // longer active, because there is nothing left to hide.
            previewInModelAfter = ((IModelListViewPreviewColumn)view.Model).PreviewColumnName != null;
            hidePreviewActiveAfter = controller.HidePreviewColumnAction.Active.ResultValue;
        });

        Assert.False(clearEnabledBeforeFilter);
        Assert.Equal(1, filteredRows);
        Assert.True(clearEnabledWithFilter);
        Assert.Equal(4, rowsAfterClear);
        Assert.False(clearEnabledAfterClear);
        Assert.False(expandBeforeGrouping);
        Assert.True(expandGrouped);
        Assert.True(collapseGrouped);
        Assert.False(customColumnEnabled);
        Assert.True(customColumnRefusedByModule);
        Assert.True(hidePreviewActive);
        Assert.False(previewInModelAfter);
        Assert.False(hidePreviewActiveAfter);
    }
}
