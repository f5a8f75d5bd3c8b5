/*
 * Runs the system administrator's actions against a fresh database and checks their effects there.
 * The window controller's actions serialize and restore system roles, toggle the XPO logger,
 * report disabled mail sending, write missing type records and save model differences. The view
 * controller's action compiles stored scripts. Changes go in through units of work from the
 * factory, and each check reads back in a new unit of work.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using Xunit;
using static VELTETOR.Enterprise.Xaf.Tests.XafModuleTests;

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>The system administrator's window and view actions.</summary>
public class SysAdminTests
{
    [Fact]
    public void WindowActionsSerializeAndRestoreRolesToggleTheXpoLoggerAndSendNoMailWhileDisabled()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var controller = application.CreateController<SysAdminWindowController>();
        using var window = new Window(application, TemplateContext.ApplicationWindow, [controller], true);
        window.SetView(application.CreateListView(application.CreateObjectSpace(typeof(PermissionPolicyRole)), typeof(PermissionPolicyRole), true));
        string code, name;
        using (var uow = factory.CreateUnitOfWork())
        {
            // The first role by code is marked as a system object so that serialization includes
            // it. Its code and original name are kept for the checks after the restore.
            var role = uow.Query<PermissionPolicyRole>().OrderBy(r => r.Code).First();
            (code, name, role.IsSystemObject) = (role.Code, role.Name, true);
            uow.CommitChanges();
        }

        ((SimpleAction)controller.Actions["SerializeSystemRolesAction"]).DoExecute();
        // application.Folder must hold exactly one file, and that file must contain the role's
        // code.
        Assert.Contains(code, File.ReadAllText(Assert.Single(Directory.GetFiles(application.Folder))));
        using (var uow = factory.CreateUnitOfWork())
        {
            // The rename is committed, so the deserialize action must bring back the serialized
            // name.
            uow.Query<PermissionPolicyRole>().Single(r => r.Code == code).Name = "Renamed";
            uow.CommitChanges();
        }

        ((SimpleAction)controller.Actions["DeserializeSystemRolesAction"]).DoExecute();
        using (var uow = factory.CreateUnitOfWork())
        {
            Assert.Equal(name, uow.Query<PermissionPolicyRole>().Single(r => r.Code == code).Name);
        }

        controller.XpoLoggerAction.DoExecute();
        // Each execution flips the caption, so two runs return it to "Enable XPO Logger".
        Assert.Equal("Disable XPO Logger", controller.XpoLoggerAction.Caption);
        controller.XpoLoggerAction.DoExecute();
        Assert.Equal("Enable XPO Logger", controller.XpoLoggerAction.Caption);

        ((SimpleAction)controller.Actions["SendAllEmailMessagesAction"]).DoExecute();
        Assert.Contains("Email sending is disabled in the configuration!", application.Messages);
    }

    [Fact]
    public void UpdateSchemaActionWritesMissingTypeRecordsAndSaveModelActionStoresTheModelDifferences()
    {
        var factory = CreateDatabase();
        var criteria = CriteriaOperator.Parse("TypeName = ?", typeof(Metric).FullName);
        using (var uow = factory.CreateUnitOfWork())
        {
            // Deleting Metric's type record creates the case that UpdateSchemaAction must repair.
            uow.Session.Delete(uow.Session.FindObject<XPObjectType>(criteria));
            uow.CommitChanges();
        }

        using var application = CreateApplication(factory);
        // The "Win" context registered here is the ContextId the stored difference is looked up
        // by.
        XafApplicationHelper.RegisterModelDifferenceStore(application, "Win");
        var controller = application.CreateController<SysAdminWindowController>();
        using var window = new Window(application, TemplateContext.ApplicationWindow, [controller], true);
        window.SetView(application.CreateListView(application.CreateObjectSpace(typeof(Metric)), typeof(Metric), true));

        ((SimpleAction)controller.Actions["UpdateSchemaAction"]).DoExecute();
        using (var uow = factory.CreateUnitOfWork())
        {
            Assert.NotNull(uow.Session.FindObject<XPObjectType>(criteria));
        }

        application.Model.Views["Metric_ListView"]!.Caption = "Measured values";
        ((SimpleAction)controller.Actions["SaveApplicationModelToStoreAction"]).DoExecute();
        using var check = factory.CreateUnitOfWork();
        var difference = check.Query<ModelDifference>().Single(d => d.ContextId == "Win");
        // The difference is stored under the current security user's id.
        Assert.Equal(SecuritySystem.CurrentUserId.ToString(), difference.UserId);
        Assert.Contains("Caption=\"Measured values\"", difference.Aspects.Single().Xml);
    }

    [Fact]
    public void UpdateScriptCacheActionCompilesTheStoredScripts()
    {
        var factory = CreateDatabase();
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            // The script is enabled and has a job event with a cron expression, so the cache
            // action has a stored script to compile.
            var script = new Script(uow.Session) { Name = "Tagging", Code = "TAGGING", ScriptEvent = ScriptEvent.Job, IsEnabled = true, CronExpression = "0 0 * * * ?", SourceCode = "var x = 1;" };
            uow.CommitChanges();
            id = script.Id;
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(Script));
        var (controller, _) = Open<ScriptProviderSysAdminViewController>(application, objectSpace, objectSpace.GetObjectByKey<Script>(id));
        var action = (SimpleAction)controller.Actions["UpdateScriptCacheAction"];
        action.DoExecute();
        // Success is checked by a message starting with the given prefix.
        Assert.Contains(application.Messages, m => m.StartsWith("Všechny skripty"));
    }

    [Fact]
    public void UpdateScriptCacheActionRegisteredBeforeTheControllerHasAViewStaysEnabled()
    {
        // The controller has no application and no view. Registering the criteria must leave the
        // action enabled.
        var action = (SimpleAction)new ScriptProviderSysAdminViewController().Actions["UpdateScriptCacheAction"];
        action.RegisterSavedObjectSpaceCriteria();
        Assert.True(action.Enabled);
    }
}
