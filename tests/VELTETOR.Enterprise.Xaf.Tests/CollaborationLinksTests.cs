/*
 * Covers two controllers that act on objects related to the one shown. The first test builds an
 * audit record that points at a metric by Guid and type and follows it with the go-to action. It
 * then deletes the metric and follows the link again, expecting a message instead of a view. The
 * second test hosts a dashboard's visibility links in a nested list view, as a property editor
 * would. application.User picks a role in the lookup dialog, and the test checks that linking and
 * unlinking change the committed links.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using Xunit;
using static VELTETOR.Enterprise.Xaf.Tests.XafModuleTests;

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>Linked objects and visibility links.</summary>
public class CollaborationLinksTests
{
    [Fact]
    public void GoToLinkedObjectOpensTheAuditedObjectAndWarnsWhenItIsGone()
    {
        var factory = CreateDatabase();
        long recordId;
        Guid metricGuid;
        using (var uow = factory.CreateUnitOfWork())
        {
            var metric = new Metric(uow.Session) { Code = "M1", Name = "Metric 1" };
            // Audit records are made by the auditing (their constructor is internal to it).
            var record = (AuditRecord)uow.Session.GetClassInfo(typeof(AuditRecord)).CreateNewObject(uow.Session);
            (record.OwnerId, record.OwnerType, record.Name) = (metric.Guid, BusinessModelType.Get<Metric>(), "Changed");
            // OwnerId and OwnerType are the only link from the record to the metric, so both are
            // set before the commit.
            uow.CommitChanges();
            (recordId, metricGuid) = (record.Id, metric.Guid);
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(AuditRecord));
        var (controller, _) = Open<LinkedObjectViewController>(application, objectSpace, objectSpace.GetObjectByKey<AuditRecord>(recordId));
        // The action is looked up by its id string, so renaming that id breaks this test.
        var action = controller.Actions["GoToLinkedObjectAction"];
        Assert.True(action.Enabled);
        ((DevExpress.ExpressApp.Actions.SimpleAction)action).DoExecute();
        // The opened window is the last one in ShowViewStrategy.Windows; matching by Guid ties it
        // to the record's OwnerId.
        Assert.Equal(metricGuid, Assert.IsType<Metric>(application.ShowViewStrategy.Windows.Last().View.CurrentObject).Guid);

        using (var uow = factory.CreateUnitOfWork())
        {
            // Deleting in a separate unit of work leaves the record pointing at a metric that no
            // longer exists.
            uow.Query<Metric>().Single(m => m.Guid == metricGuid).Delete();
            uow.CommitChanges();
        }

        ((DevExpress.ExpressApp.Actions.SimpleAction)action).DoExecute();
        // Running the same action again now produces one message and opens no view.
        Assert.Single(application.Messages);
    }

    [Fact]
    public void LinkAndUnlinkActionsShareTheDashboardWithARole()
    {
        var factory = CreateDatabase();
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            var created = new DashboardData(uow.Session) { Name = "Shop floor" };
            uow.CommitChanges();
            id = created.Id;
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(DashboardData));
        var dashboard = objectSpace.GetObjectByKey<DashboardData>(id);
        // The member is the VisibilityLinks collection, so the list view below shows the links of
        // this one dashboard.
        var member = objectSpace.TypesInfo.FindTypeInfo(typeof(DashboardData)).FindMember(DashboardData.VisibilityLinksPropertyName);
        var view = application.CreateListView((string)null!, application.CreatePropertyCollectionSource(objectSpace, typeof(DashboardData), dashboard, member, null, CollectionSourceMode.Normal), false);
        var controller = application.CreateController<VisibilityLinkViewController>();
        using var frame = new NestedFrame(application, null!, [controller]);
        frame.SetView(view);
        PermissionPolicyRole? role = null;
        // application.User answers the lookup window the action shows: it takes the first role in
        // the list, keeps it for the later Same check and accepts the dialog.
        application.User = window =>
        {
            window.View.CurrentObject = role = (PermissionPolicyRole)((ListView)window.View).CollectionSource.List.Cast<object>().First();
            window.GetController<DialogController>().AcceptAction.DoExecute();
        };

        // The item with id Role selects the role variant of the link, executed the way a dropdown
        // choice would be.
        controller.AddVisibilityLinkAction.DoExecute(controller.AddVisibilityLinkAction.Items.First(i => i.Id == "Role"));
        var link = Assert.Single(dashboard.VisibilityLinks);
        Assert.Same(role, link.Role);
        // Committing between add and remove makes the removal delete a stored link and not an
        // unsaved one.
        objectSpace.CommitChanges();

        // Remove acts on the view's current object, so the link is selected first.
        view.CurrentObject = link;
        controller.RemoveVisibilityLinkAction.DoExecute();
        Assert.Single(application.Questions);
        objectSpace.CommitChanges();
        using var check = factory.CreateUnitOfWork();
        Assert.Empty(check.Session.GetObjectByKey<DashboardData>(id).VisibilityLinks);
    }
}
