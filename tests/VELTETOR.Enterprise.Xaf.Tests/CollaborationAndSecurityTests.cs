/*
 * Drives the collaboration and security controllers the way a user would. Each test seeds a fresh
 * database through the factory and opens the object in a view with Open from XafModuleTests. It
 * then executes an action and reads the outcome back through a separate unit of work, so only
 * committed data counts. Save is the shared seeding step: it creates one object in its own unit of
 * work, commits it and returns its integer key so a later object space can reload it. Popup
 * actions run in two steps: ShowPopupWindow fills the dialog, then DoExecute with that window
 * accepts it.
 */
using DevExpress.ExpressApp;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xaf.Controllers;
using DevExpress.ExpressApp.SystemModule;
using Xunit;
using static VELTETOR.Enterprise.Xaf.Tests.XafModuleTests;

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>Collaboration and data actions run on a detail view, as the Win application runs them.</summary>
public class CollaborationActionTests
{
    /// <summary>
    /// Reads the key only after CommitChanges, so the value is the one the database holds; the int
    /// cast throws InvalidCastException for a type whose key is not an int.
    /// </summary>
    private static int Save<T>(IUnitOfWorkFactory factory, Func<DevExpress.Xpo.Session, T> create) where T : ElrivioBaseObject
    {
        using var uow = factory.CreateUnitOfWork();
        var obj = create(uow.Session);
        uow.CommitChanges();
        return (int)uow.Session.GetKeyValue(obj);
    }

    [Fact]
    public void SafeDeleteAndRestoreMarkTheMetric()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        int id = Save(factory, s => new Metric(s) { Code = "M1", Name = "Metric 1" });

        var objectSpace = application.CreateObjectSpace(typeof(Metric));
        // The metric is fetched through the same object space the view uses, so the controller
        // acts on the instance the view shows.
        var (controller, _) = Open<SafeDeletingViewController>(application, objectSpace, objectSpace.GetObjectByKey<Metric>(id));
        Assert.True(controller.SafeDeleteAction.Enabled);
        controller.SafeDeleteAction.DoExecute();
        // Exactly one question is raised by the safe delete before the metric is marked.
        Assert.Single(application.Questions);
        // A fresh unit of work proves the mark was committed and not only set on the view's
        // object.
        using (var check = factory.CreateUnitOfWork())
        {
            Assert.NotNull(check.Session.GetObjectByKey<Metric>(id).DateSafelyDeleted);
        }

        // Once the metric is marked, safe delete turns off and restore becomes both active and
        // enabled; restore is run only after that state change.
        Assert.False(controller.SafeDeleteAction.Enabled);
        Assert.True(controller.RestoreSafelyDeletedObjectAction.Active && controller.RestoreSafelyDeletedObjectAction.Enabled);
        controller.RestoreSafelyDeletedObjectAction.DoExecute();
        using var restored = factory.CreateUnitOfWork();
        Assert.Null(restored.Session.GetObjectByKey<Metric>(id).DateSafelyDeleted);
    }

    [Fact]
    public void AddCommentActionCommitsTheCommentOfTheParty()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        int id = Save(factory, s => new Person(s) { FirstName = "Ada", LastName = "Lovelace" });

        var objectSpace = application.CreateObjectSpace(typeof(Person));
        var person = objectSpace.GetObjectByKey<Person>(id);
        var (controller, _) = Open<CommentSupportedViewController>(application, objectSpace, person);
        // The popup holds a new Comment whose message is filled in before DoExecute accepts the
        // popup, as a user would type and confirm.
        var popup = controller.AddCommentAction.ShowPopupWindow();
        ((Comment)popup.View.CurrentObject).Message = "checked";
        controller.AddCommentAction.DoExecute(popup);

        using var check = factory.CreateUnitOfWork();
        // Assert.Single also proves that exactly one comment was attached to the person.
        Assert.Equal("checked", Assert.Single(((ICommentsSupported)check.Session.GetObjectByKey<Person>(id)).Comments).Message);
    }

    [Fact]
    public void CloneActionOpensACopyOfTheCurrentObject()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        // The rule carries a message, a target type and a criteria string so the copy has values
        // to compare.
        int id = Save(factory, s => new XafActionAccessRule(s) { Message = "Rule", TargetObjectType = BusinessModelType.Get<Person>(), Criteria = "[Id] > 0" });

        var objectSpace = application.CreateObjectSpace(typeof(XafActionAccessRule));
        var rule = objectSpace.GetObjectByKey<XafActionAccessRule>(id);
        var (controller, _) = Open<ElrivioCloneObjectViewController>(application, objectSpace, rule);
        Assert.True(controller.CloneObjectAction.Active && controller.CloneObjectAction.Enabled);
        View? created = null;
        // The copy opens as a new view in ShowViewParameters, so it is captured from the Executed
        // event rather than read from the current frame.
        controller.CloneObjectAction.Executed += (_, e) => created = e.ShowViewParameters.CreatedView;
        controller.CloneObjectAction.DoExecute();

        var copy = Assert.IsType<XafActionAccessRule>(created!.CurrentObject);
        // A different instance carrying the same Message shows that values were copied into a new
        // object.
        Assert.NotSame(rule, copy);
        Assert.Equal("Rule", copy.Message);
    }

    [Fact]
    public void ActionsOnAViewWithoutCurrentObjectAreDisabled()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(Metric));

        // Passing null with an explicit type opens a view with no current object, and both actions
        // must then stay disabled.
        Assert.False(Open<SafeDeletingViewController>(application, objectSpace, null, typeof(Metric)).Controller.SafeDeleteAction.Enabled);
        Assert.False(Open<CommentSupportedViewController>(application, objectSpace, null, typeof(Person)).Controller.AddCommentAction.Enabled);
    }
}

/// <summary>Security and users.</summary>
public class SecurityActionTests
{
    [Fact]
    public void CreateApiTokenActionStoresTheGeneratedToken()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(PermissionPolicyUser));
        var admin = objectSpace.GetObjectsQuery<PermissionPolicyUser>().Single(u => u.UserName == "admin");
        var (controller, _) = Open<PermissionPolicyUserViewController>(application, objectSpace, admin);

        var popup = controller.CreateApiTokenAction.ShowPopupWindow();
        var dialog = Assert.IsType<CreateApiTokenDialog>(popup.View.CurrentObject);
        dialog.Identifier = "ci";
        var generate = application.CreateController<CreateApiTokenDialogViewController>();
        using var dialogFrame = new Frame(application, [generate]);
        dialogFrame.SetView(popup.View);
        generate.GenerateApiTokenAction.DoExecute();
        Assert.False(string.IsNullOrWhiteSpace(dialog.GeneratedApiToken));
        Assert.False(generate.GenerateApiTokenAction.Enabled);
        controller.CreateApiTokenAction.DoExecute(popup);

        using var check = factory.CreateUnitOfWork();
        Assert.Contains(check.Query<ApiToken>(), t => t.Name == "ci");
    }

    [Fact]
    public void RevokingTheRoleOfTheLastAdministratorIsRefusedOnSave()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(PermissionPolicyUser));
        var admin = objectSpace.GetObjectsQuery<PermissionPolicyUser>().Single(u => u.UserName == "admin");
        var (controller, _) = Open<ModificationsController>(application, objectSpace, admin);

        foreach (var role in admin.Roles.ToArray())
        {
            admin.Roles.Remove(role);
        }
        var error = Assert.ThrowsAny<Exception>(() => controller.SaveAction.DoExecute());
        Assert.Contains("dministrator", error.Message);
        using var check = factory.CreateUnitOfWork();
        Assert.NotEmpty(check.Query<PermissionPolicyUser>().Single(u => u.UserName == "admin").Roles);
    }
}
