using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.BOMES.Persistent;
using XAF.Module.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// The BOMES Win module's metrics view (issue 17 job 3): a metric's values modified in its modal modify view, saved when
/// the dialog is accepted.
/// </summary>
public sealed partial class WinApplicationTests
{
    [Fact]
    public void Metric_values_added_in_the_modal_modify_view_are_saved_when_it_is_accepted()
    {
        RecreateDatabase();
        string? shown = null;
        int metricId = 0;
        RunAsAdmin(app =>
        {
            var frame = OpenList<Metric>(app);
            var metric = (Metric)((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List[0]!;
            metricId = metric.Id;
            SelectRow(frame, metric);
            using (CloseWhenShown<Form>(form =>
            {
                var dialog = app.ShowViewStrategy.Windows.Last();
                var view = (DetailView)dialog.View;
                var edited = (Metric)view.CurrentObject;
                shown = $"{view.Id}: {edited.Id} {view.AllowEdit.ResultValue}";
                // the user adds a value to the metric's values in the dialog, then accepts it
                var value = view.ObjectSpace.CreateObject<MetricValue>();
                (value.Metric, value.Value, value.Timestamp) = (edited, 42.5, new DateTime(2026, 1, 2, 3, 4, 5));
                dialog.GetController<DialogController>().AcceptAction.DoExecute();
            }))
                frame.GetController<MetricViewController>().ModifyValuesAction.DoExecute();
        });

        Assert.Equal($"Metric_Modify_DetailView: {metricId} True", shown);
        Assert.Equal(42.5, Execute(database, $"select \"Value\" from \"MetricValue\" where \"Metric\" = {metricId}"));
    }
}
