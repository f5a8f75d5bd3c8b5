using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.BOMES.Persistent;
using XAF.Module.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// The BOMES Win module's metrics view: a metric's values modified in its modal modify view, saved when
/// the dialog is accepted; a data source's availability metric opened from the data sources' list.
/// </summary>
public sealed partial class WinApplicationTests
{
    [Fact]
    public void Metric_values_added_in_the_modal_modify_view_are_saved_when_it_is_accepted_and_a_data_sources_availability_metric_opens_from_its_list()
    {
        RecreateDatabase();
        string? shown = null;
        int metricId = 0;
        string? availabilityShown = null;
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

            // a data source with the availability metric a board's deployment keeps for it: its action opens that metric
            var objectSpace = app.CreateObjectSpace(typeof(SqlDataSource));
            var source = objectSpace.CreateObject<SqlDataSource>();
            (source.Code, source.Name, source.DatabaseEngine, source.UseCurrentApplicationConnection) = ("DB", "DB", DatabaseEngine.PostgreSql, true);
            var availability = objectSpace.CreateObject<Metric>();
            (availability.MetricType, availability.Code, availability.Name, availability.SystemIdentificator) = (MetricType.Availability, "DEFAULT-DB-availability", "DB", "DEFAULT-DB-availability");
            objectSpace.CommitChanges();
            var sources = OpenList<DataSource>(app);
            SelectRow(sources, ((DevExpress.ExpressApp.ListView)sources.View).CollectionSource.List.Cast<DataSource>().Single());
            sources.GetController<DataSourceViewController>().ShowAvailabilityMetricAction.DoExecute();
            var shownMetric = app.ShowViewStrategy.Windows.Last().View;
            availabilityShown = $"{shownMetric.Id}: {((Metric)shownMetric.CurrentObject).SystemIdentificator}";
        });

        Assert.Equal($"Metric_Modify_DetailView: {metricId} True", shown);
        Assert.Equal(42.5, Execute(database, $"select \"Value\" from \"MetricValue\" where \"Metric\" = {metricId}"));
        Assert.Equal("Metric_DetailView: DEFAULT-DB-availability", availabilityShown);
    }
}
