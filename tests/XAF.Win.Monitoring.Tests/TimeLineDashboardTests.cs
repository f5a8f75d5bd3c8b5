/*
 * Stores two functions and a dashboard whose XML has an object data source over the function type
 * and a custom time line item that maps the columns. It then opens that dashboard from the
 * Dashboards list. Both the stored rows and the scheduler's appointments are turned into sorted
 * "resource: subject start" strings, so the comparison does not depend on order.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraScheduler;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// The BOMES Win module's TimeLine dashboard item: a stored dashboard with a TimeLine item bound to the
/// stored functions, opened from the Dashboards list, shows the item's scheduler with an appointment per function.
/// </summary>
public sealed partial class WinApplicationTests
{
    [Fact]
    public void Dashboard_with_a_time_line_item_opened_from_its_list_shows_the_scheduler_with_an_appointment_per_row()
    {
        RecreateDatabase();
        string[]? expected = null;
        string[]? shown = null;
        string? view = null;
        RunAsAdmin(app =>
        {
            var objectSpace = app.CreateObjectSpace(typeof(DashboardData));
            foreach (var code in new[] { "PLAN", "RUN" })
            {
                var function = objectSpace.CreateObject<StoredFunction>();
                (function.Code, function.Name, function.Script) = (code, code + " function", "return 1;");
            }
            var dashboard = objectSpace.CreateObject<DashboardData>();
            dashboard.Name = "Functions";
            // as the designer stores it: the object data source of the type, the item of the registered metadata type
            dashboard.Content = $@"<Dashboard>
  <DataSources><ObjectDataSource Name=""Functions"" DataSource=""{typeof(StoredFunction).AssemblyQualifiedName}"" /></DataSources>
  <Items>
    <CustomItem ComponentName=""timeLine1"" Name=""Time line"" DataSource=""Functions"" CustomItemType=""TimeLineMetadataItem"">
      <CustomMetadata>
        <IdColumn DataMember=""Guid"" /><ResourceId DataMember=""Guid"" /><ResourceCaption DataMember=""Code"" /><TextColumn DataMember=""Name"" />
        <StartDateColumn DataMember=""DateInsert"" /><EndDateColumn DataMember=""DateUpdate"" />
      </CustomMetadata>
    </CustomItem>
  </Items>
</Dashboard>";
            objectSpace.CommitChanges();
            // The expected strings follow the item's mapping: Code as the resource caption, Name
            // as the text, and DateInsert as the start in "s" format. They are read after
            // CommitChanges.
            expected = objectSpace.GetObjects<StoredFunction>().Select(f => f.Code + ": " + f.Name + " " + f.DateInsert.ToString("s")).OrderBy(s => s).ToArray();

            var frame = OpenList<DashboardData>(app);
            SelectRow(frame, ((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List.Cast<DashboardData>().Single(d => d.Name == "Functions"));
            frame.GetController<ListViewProcessCurrentObjectController>().ProcessCurrentObjectAction.DoExecute();
            // The dashboard's window is found as the last one whose detail view shows a
            // DashboardData object.
            var detail = app.ShowViewStrategy.Windows.Last(w => w.View is DetailView { CurrentObject: DashboardData });
            view = detail.View.Id;
            // Single fails if the item shows no scheduler or more than one.
            var scheduler = ControlsOf((Control)detail.View.Control!).OfType<SchedulerControl>().Single();
            // Appointments carry only a resource id, so the Code part is rebuilt by looking up
            // each resource's caption by its id.
            var resources = scheduler.DataStorage.Resources.ToDictionary(r => r.Id, r => r.Caption);
            shown = scheduler.DataStorage.Appointments.Select(a => resources[a.ResourceId] + ": " + a.Subject + " " + a.Start.ToString("s")).OrderBy(s => s).ToArray();
        });

        Assert.Equal("DashboardData_DetailView", view);
        // Guards against an empty comparison: the expected side must hold the PLAN row.
        Assert.Contains(expected!, e => e.StartsWith("PLAN: PLAN function "));
        Assert.Equal(expected, shown);
    }
}
