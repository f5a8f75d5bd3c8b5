using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using Microsoft.Extensions.Configuration;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using XAF.Module;
using Xunit;

// The data layer factory and the XPO metadata cache are process-wide: the tests build them one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>The data builder of the BOMES programs (009 in the product): the configuration and the system users.</summary>
public sealed class TestDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<ApplicationSetup>(uow, false);
        setup.Mail_OutgoingMailAddress = "bomes@example.com";
        setup.Authentication_JwtIssuer = "WebApi";
        setup.General_CurrencySymbol = "EUR";
        uow.CommitChanges();
    }

    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>The application as the Win application builds it, without windows: its objects come from the BOMES data layer.</summary>
public sealed class TestApplication(IUnitOfWorkFactory factory) : XafApplication, IMessageDialogSupported
{
    protected override void CreateDefaultObjectSpaceProvider(CreateCustomObjectSpaceProviderEventArgs args)
        => args.ObjectSpaceProviders.Add(ElrivioObjectSpaceProvider.Create(factory, args.ConnectionString, null));

    /// <summary>The questions asked; the user answers each with Yes.</summary>
    public List<string> Questions { get; } = [];

    public void ShowInfo(string text, string caption) { }

    public void ShowWarning(string text, string caption) { }

    public GeneralDialogResult ShowQuestion(string text, string caption, MessageDialogButtons buttons = MessageDialogButtons.YesNo)
    {
        Questions.Add(text);
        return GeneralDialogResult.Yes;
    }
}

public class XafModuleTests
{
    internal static IUnitOfWorkFactory CreateDatabase()
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_xaf_" + Guid.NewGuid().ToString("N").Substring(0, 8)),
            ["ConnectionString:ConnectionString"] = "XpoProvider=ElrivioInMemoryDataStoreProvider;",
            ["ConnectionString:ProviderName"] = "InMemoryDataStore",
        }));
        var factory = ElrivioDataLayerFactory.Create<DataLayerFactory>().CreateUnitOfWorkFactory();
        var builder = new TestDataBuilder(factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        factory.LoginSystemUser();
        return factory;
    }

    internal static TestApplication CreateApplication(IUnitOfWorkFactory factory)
    {
        var application = new TestApplication(factory);
        application.Modules.Add(new GeneralModule());
        application.Modules.Add(new XAFModule());
        application.Setup("BOMES", "XpoProvider=ElrivioInMemoryDataStoreProvider;");
        return application;
    }

    /// <summary>A detail view of the object in a frame with the controller, as the Win application opens it.</summary>
    internal static (T Controller, DetailView View) Open<T>(XafApplication application, IObjectSpace objectSpace, object? obj, Type? type = null) where T : Controller, new()
    {
        var view = application.CreateDetailView(objectSpace, application.FindDetailViewId(type ?? obj!.GetType()), true, obj);
        var controller = application.CreateController<T>();
        var frame = new Frame(application, [controller]);
        frame.SetView(view);
        return (controller, view);
    }

    [Fact]
    public void ModulesSetUpAndEnableDisableActionChangesTheCurrentObject()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);

        Assert.Equal(typeof(ApplicationReport), application.Modules.FindModule<ReportsModuleV2>().ReportDataType);
        Assert.Contains(application.ControllerTypes, t => t == typeof(EnableDisableViewController));
        Assert.NotNull(application.FindModelClass(typeof(VELTETOR.BOMES.Persistent.Dialogs.TransformJsonDialog)));

        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            var setting = new ReindexTypeSetting(uow.Session) { PersistentType = BusinessModelType.Get<ApplicationReport>(), IsEnabled = true };
            uow.CommitChanges();
            id = setting.Id;
        }

        var objectSpace = application.CreateObjectSpace(typeof(ReindexTypeSetting));
        var view = application.CreateDetailView(objectSpace, objectSpace.GetObjectByKey<ReindexTypeSetting>(id));
        var controller = application.CreateController<EnableDisableViewController>();
        using var frame = new Frame(application, [controller]);
        frame.SetView(view);
        Assert.True(controller.DisableAction.Enabled);
        Assert.False(controller.EnableAction.Enabled);

        controller.DisableAction.DoExecute();

        using var check = factory.CreateUnitOfWork();
        Assert.False(check.Session.GetObjectByKey<ReindexTypeSetting>(id).IsEnabled);
    }
}
