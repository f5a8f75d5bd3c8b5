/*
 * Checks two things in a frame: controllers switched off for one list view become active again
 * when the same frame shows a Metric list, and a new Metric commits when opened through the
 * general view controller in a frame without a window template controller. Both tests use the
 * shared helpers CreateDatabase, CreateApplication and Open.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Controllers;
using Xunit;
using static VELTETOR.Enterprise.Xaf.Tests.XafModuleTests;

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>A frame that shows one list after another: what a controller switches off for its list stays off for no other.</summary>
public class FrameViewChangeTests
{
    [Fact]
    public void ListOfMetricsShownAfterAReportVisibilityLinkOrAuditRecordListInTheSameFrameCanOpenCreateDeleteAndLink()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var process = application.CreateController<ListViewProcessCurrentObjectController>();
        var newObject = application.CreateController<NewObjectViewController>();
        var delete = application.CreateController<DeleteObjectsViewController>();
        var link = application.CreateController<LinkUnlinkController>();
        // The general, report and visibility link controllers are in the frame so that their view
        // handling runs on every SetView, next to the four standard controllers being watched.
        using var frame = new Frame(application, [process, newObject, delete, link, application.CreateController<GeneralViewController>(),
            application.CreateController<ReportViewController>(), application.CreateController<VisibilityLinkViewController>()]);

        // Each row gives a list type and the controllers that must be inactive while it is shown.
        // For example, the AuditRecord list turns off link and delete.
        foreach (var (type, switchedOff) in new (Type, Controller[])[]
        {
            (typeof(ApplicationReport), [process]),
            (typeof(VisibilityLink), [process, newObject, delete]),
            (typeof(AuditRecord), [link, delete]),
        })
        {
            frame.SetView(application.CreateListView(application.CreateObjectSpace(type), type, true));
            Assert.All(switchedOff, c => Assert.False(c.Active));
            frame.SetView(application.CreateListView(application.CreateObjectSpace(typeof(Metric)), typeof(Metric), true));
            // The same four controllers must be active on every Metric list, whichever list came
            // before. The message names the controller and the previous list type.
            Assert.All(new Controller[] { process, newObject, delete, link }, c => Assert.True(c.Active, $"{c.GetType().Name} after the {type.Name} list"));
        }
    }

    [Fact]
    public void NewMetricSavesInAFrameWithoutAWindowTemplateController()
    {
        using var application = CreateApplication(CreateDatabase());
        var objectSpace = application.CreateObjectSpace(typeof(Metric));
        var metric = objectSpace.CreateObject<Metric>();
        (metric.Code, metric.Name) = ("M1", "Metric 1");
        Open<GeneralViewController>(application, objectSpace, metric);
        objectSpace.CommitChanges();
        // The object is no longer new after the commit, which shows it was saved.
        Assert.False(objectSpace.IsNewObject(metric));
    }
}
