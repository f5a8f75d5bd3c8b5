/*
 * Applies two stored data sets in turn to the task jobs' grid: first one whose filter selects a
 * single job by name, then one whose filter text stops after the operator. After each, the test
 * records the keys of the collection source's criteria, and after the broken one it also records
 * the grid's active stored data set. The valid set must add a criterion under the key
 * StoredDataSet, and the broken one must leave no active set and no criteria at all.
 */
using DevExpress.XtraGrid;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void A_stored_data_set_whose_filter_does_not_parse_clears_the_data_set_that_was_active_before()
    {
        RecreateDatabase();
        // The smallest name belongs to an existing job, so the first filter matches at least one
        // row.
        var name = (string)Execute(database, "select min(\"Name\") from \"TaskJob\"")!;
        string? criteriaWithSet = null, criteriaAfterBrokenSet = null;
        StoredViewData? activeAfterBrokenSet = null;
        RunAsAdmin(app =>
        {
            var view = (DevExpress.ExpressApp.ListView)ShowListView(app, "TaskJob_ListView").View!;
            var gridView = (ElrivioGridView)((GridControl)view.Editor.Control).MainView;

            // the user applies a stored data set of one task job, then one whose filter text is broken
            gridView.UpdateStoredDataSet(new StoredViewData { Name = "One job", DataSet = new StoredDataSetData { Filter = $"[Name] = '{name}'" } });
            criteriaWithSet = string.Join(",", view.CollectionSource.Criteria.Keys);
            gridView.UpdateStoredDataSet(new StoredViewData { Name = "Broken", DataSet = new StoredDataSetData { Filter = "[Name] = " } });
            activeAfterBrokenSet = gridView.GetActiveStoredDataSet();
            criteriaAfterBrokenSet = string.Join(",", view.CollectionSource.Criteria.Keys);
        });

        Assert.Equal("StoredDataSet", criteriaWithSet);
        Assert.Null(activeAfterBrokenSet);
        Assert.Equal("", criteriaAfterBrokenSet);
    }
}
