/*
 * Builds an in-memory BOMES database and an XAF application over it without windows, then checks
 * that the modules are set up and that the enable/disable controller writes its change back to
 * storage. CreateDatabase configures the settings, recreates the database through TestDataBuilder,
 * imports the initial data and logs in the system user. CreateApplication adds the modules and
 * installs the user show-view strategy before calling Setup. TestApplication records questions,
 * messages and alerts in lists, answers every question with Yes, and gives file dialogs a
 * TestFileDialog bound to its temporary folder. After each view is shown, the User callback acts
 * on the newest window.
 */
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using Microsoft.Extensions.Configuration;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.UI.XafTemplates;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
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
    /// <summary>
    /// Writes the ApplicationSetup configuration with a mail address, a JWT issuer and a currency
    /// symbol, and commits it in its own unit of work.
    /// </summary>
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<ApplicationSetup>(uow, false);
        setup.Mail_OutgoingMailAddress = "bomes@example.com";
        setup.Authentication_JwtIssuer = "WebApi";
        setup.General_CurrencySymbol = "EUR";
        uow.CommitChanges();
    }

    /// <summary>
    /// Only system users and roles are created here, and the assembly and language arguments are
    /// not used. Whether an administrator is added follows createSysAdmin, which CreateDatabase
    /// passes as true.
    /// </summary>
    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>The application as the Win application builds it, without windows: its objects come from the BOMES data layer.</summary>
public sealed class TestApplication(IUnitOfWorkFactory factory) : XafApplication, IElrivioXafApplication, IMessageDialogSupported, ISaveFileDialogSupported, IOpenFileDialogSupported, IAlertControlSupported
{
    /// <summary>
    /// This is the same factory that CreateDefaultObjectSpaceProvider hands to the object space
    /// provider, so units of work opened by a test and the application's object spaces go through
    /// one data layer.
    /// </summary>
    public IUnitOfWorkFactory UnitOfWorkFactory => factory;

    public ILogger Logger { get; } = ElrivioLogger.Get<TestApplication>();

    public IContextHelpManager? ContextHelpManager { get; set; }

    public ElrivioXafModules ElrivioModules { get; } = new();

    /// <summary>
    /// Returns options built from null and an empty collection.
    /// </summary>
    public TranslationOptions GetTranslationOptions() => new(null, []);

    /// <summary>
    /// Application URIs are ignored.
    /// </summary>
    public void HandleApplicationUri(ApplicationUri applicationUri) { }

    /// <summary>
    /// A plain reference cast: a null current user comes back as null, and a user of another type
    /// throws InvalidCastException.
    /// </summary>
    public IElrivioSecurityUser GetCurrentUserFromSecurity() => (IElrivioSecurityUser)DevExpress.ExpressApp.SecuritySystem.CurrentUser;

    public IReadOnlyCollection<Controller> GetControllers() => [];

    /// <summary>
    /// Every object space provider is built from the injected factory and the connection string
    /// passed to Setup.
    /// </summary>
    protected override void CreateDefaultObjectSpaceProvider(CreateCustomObjectSpaceProviderEventArgs args)
        => args.ObjectSpaceProviders.Add(ElrivioObjectSpaceProvider.Create(factory, args.ConnectionString, null));

    /// <summary>The questions asked; the user answers each with Yes.</summary>
    public List<string> Questions { get; } = [];

    /// <summary>The infos and warnings shown.</summary>
    public List<string> Messages { get; } = [];

    /// <summary>The folder the user picks in file dialogs (the file name the program offers is kept).</summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("vt_xaf_files_").FullName;

    /// <summary>What the user does in each window shown (a modal dialog is answered before ShowView returns).</summary>
    public Action<Window>? User { get; set; }

    /// <summary>Shows views as the stand-in does, then lets the user act in the new window.</summary>
    private sealed class UserShowViewStrategy(TestApplication application) : ShowViewStrategyBase(application)
    {
        /// <summary>
        /// Shows the view through the base strategy first, so the new window exists before the user
        /// callback runs.
        /// </summary>
        public override void ShowView(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            base.ShowView(parameters, showViewSource);
            // Guards both a null parameter set and a call that created no view, so User runs only
            // when a view was actually shown.
            if (parameters?.CreatedView != null)
            {
                // Takes the most recently added window. Last throws InvalidOperationException if
                // the strategy holds no windows.
                application.User?.Invoke(Windows.Last());
            }
        }
    }

    /// <summary>
    /// Replaces the show-view strategy. CreateApplication calls this before Setup, and it returns
    /// the application so the call can be chained.
    /// </summary>
    public TestApplication UseUser()
    {
        ShowViewStrategy = new UserShowViewStrategy(this);
        return this;
    }

    /// <summary>
    /// The caption is dropped, and infos and warnings land in the same list, so a test cannot tell
    /// them apart.
    /// </summary>
    public void ShowInfo(string text, string caption) => Messages.Add(text);

    public void ShowWarning(string text, string caption) => Messages.Add(text);

    /// <summary>The alerts shown.</summary>
    public List<ElrivioAlertInfo> Alerts { get; } = [];

    /// <summary>
    /// formID and throwExceptionWhenTextExceed are ignored. The info is built with the caption
    /// first and the message second.
    /// </summary>
    public void ShowAlert(string message, string caption = "", ElrivioAlertLevel level = ElrivioAlertLevel.Information, bool throwExceptionWhenTextExceed = true, string? formID = null)
        => Alerts.Add(new ElrivioAlertInfo(caption, message, level));

    public void ShowAlert(ElrivioAlertInfo alertInfo, bool throwExceptionWhenTextExceed = true) => Alerts.Add(alertInfo);

    public void ShowAlert(ElrivioAlertInfo alertInfo, string formID, bool throwExceptionWhenTextExceed = true) => Alerts.Add(alertInfo);

    /// <summary>
    /// Each call returns a new dialog that resolves file names inside Folder.
    /// </summary>
    public ISaveFileDialog CreateSaveFileDialog() => new TestFileDialog(Folder);

    public IOpenFileDialog CreateOpenFileDialog() => new TestFileDialog(Folder);

    /// <summary>
    /// Records the text and answers Yes whatever buttons are requested, even when Yes is not one of
    /// them.
    /// </summary>
    public GeneralDialogResult ShowQuestion(string text, string caption, MessageDialogButtons buttons = MessageDialogButtons.YesNo)
    {
        Questions.Add(text);
        return GeneralDialogResult.Yes;
    }
}

/// <summary>A file dialog whose user confirms the offered file name in the folder of the test.</summary>
public sealed class TestFileDialog(string folder) : ISaveFileDialog, IOpenFileDialog
{
    public string Title { get; set; } = "";
    public string Filter { get; set; } = "";
    public string FileName { get; set; } = "";
    /// <summary>
    /// Always a one-element array holding FileName, even when MultiSelect is set.
    /// </summary>
    public string[] FileNames => [FileName];
    public bool AddExtension { get; set; }
    public bool CheckPathExists { get; set; }
    public string InitialDirectory { get; set; } = "";
    public bool RestoreDirectory { get; set; }
    public bool SupportMultiDottedExtensions { get; set; }
    public bool CreatePrompt { get; set; }
    public bool OverwritePrompt { get; set; }
    public bool MultiSelect { get; set; }
    public string SafeFileName => Path.GetFileName(FileName);
    public string[] SafeFileNames => [SafeFileName];

    /// <summary>
    /// Clears only FileName; the other settings keep their values.
    /// </summary>
    public void Reset() => FileName = "";

    public GeneralDialogResult ShowDialog()
    {
        // If FileName has a name part, that name is kept and moved into the folder; for example,
        // "C:\out\report.xlsx" becomes Folder\report.xlsx. An empty name takes the first file that
        // GetFiles returns, which throws InvalidOperationException when the folder is empty.
        FileName = Path.Combine(folder, Path.GetFileName(FileName) is { Length: > 0 } name ? name : Directory.GetFiles(folder).Select(Path.GetFileName).First()!);
        // The dialog is never cancelled.
        return GeneralDialogResult.OK;
    }

    public void Dispose() { }
}

public class XafModuleTests
{
    /// <summary>
    /// Every call makes a fresh app-data folder from eight hex digits of a new Guid. It then drops
    /// and recreates the in-memory database, imports English/US data with an administrator, and
    /// finishes with the system user logged in.
    /// </summary>
    internal static IUnitOfWorkFactory CreateDatabase()
    {
        // Connection string encryption is off, so the XPO connection string below is used as
        // written. It names the same in-memory provider that CreateApplication passes to Setup.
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

    /// <summary>
    /// Modules must be added before Setup, because Setup uses the module list to build the model
    /// and controllers.
    /// </summary>
    internal static TestApplication CreateApplication(IUnitOfWorkFactory factory)
    {
        var application = new TestApplication(factory);
        application.Modules.Add(new GeneralModule());
        application.Modules.Add(new XAFModule());
        application.UseUser().Setup("BOMES", "XpoProvider=ElrivioInMemoryDataStoreProvider;");
        return application;
    }

    /// <summary>A detail view of the object in a frame with the controller, as the Win application opens it.</summary>
    internal static (T Controller, DetailView View) Open<T>(XafApplication application, IObjectSpace objectSpace, object? obj, Type? type = null) where T : Controller, new()
    {
        // The detail view ID comes from type when it is given, otherwise from the runtime type of
        // obj. If both are null, obj! throws NullReferenceException.
        var view = application.CreateDetailView(objectSpace, application.FindDetailViewId(type ?? obj!.GetType()), true, obj);
        var controller = application.CreateController<T>();
        // The frame holds only the requested controller, so no other controller reacts to the
        // view.
        var frame = new Frame(application, [controller]);
        frame.SetView(view);
        return (controller, view);
    }

    [Fact]
    public void ModulesSetUpAndEnableDisableActionChangesTheCurrentObject()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);

        // Checks that the reports module was set up with ApplicationReport, that the controller
        // type was collected, and that the dialog class reached the application model.
        Assert.Equal(typeof(ApplicationReport), application.Modules.FindModule<ReportsModuleV2>().ReportDataType);
        Assert.Contains(application.ControllerTypes, t => t == typeof(EnableDisableViewController));
        Assert.NotNull(application.FindModelClass(typeof(VELTETOR.BOMES.Persistent.Dialogs.TransformJsonDialog)));

        int id;
        // The setting is committed in a separate unit of work, so the object space loads it as a
        // stored object. Its Id is read only after CommitChanges.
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
        // For an enabled setting, only Disable is available.
        Assert.True(controller.DisableAction.Enabled);
        Assert.False(controller.EnableAction.Enabled);

        // The result is then read through a new unit of work, which proves the change was
        // committed and not only held in the object space.
        controller.DisableAction.DoExecute();

        using var check = factory.CreateUnitOfWork();
        Assert.False(check.Session.GetObjectByKey<ReindexTypeSetting>(id).IsEnabled);
    }
}
