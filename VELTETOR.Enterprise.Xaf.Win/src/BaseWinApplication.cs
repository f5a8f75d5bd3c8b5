using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.DMS.Cache;
using VELTETOR.Enterprise.ErrorReporter;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.DBUpdater;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Win.Editors.Tree;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf.Win;

/// <summary>
/// The WinForms XAF application of the platform: a <see cref="WinApplication"/> that is an
/// <see cref="IElrivioXafApplication"/>. Its object spaces come from the <see cref="UnitOfWorkFactory"/> the launcher
/// sets from the data layer; the application link it was started with is kept until the main window handles it.
/// </summary>
public class BaseWinApplication : WinApplication, IXafApplicationUriHandler, IMessageDialogSupported, IOpenFileDialogSupported,
    ISaveFileDialogSupported, IFolderBrowserDialogSupported
{
    private ApplicationUri? _applicationUriOnStartUp;
    private XafTreeConfiguration? _xafTreeConfiguration;

    /// <summary>
    /// The action access rules are read from the database each time a user logs on.
    /// </summary>
    public BaseWinApplication()
    {
        InitializeXafComponents();
        SetupComplete += (sender, e) => WriteFinalizedApplicationFiles();
        LoggedOn += (sender, e) =>
        {
            // the factory shares the application's security: its sessions now act for the user the logon authenticated
            UnitOfWorkFactory.LoginUser(SecuritySystem.CurrentUserName, null);
            using IElrivioObjectSpace objectSpace = this.CreateElrivioObjectSpace();
            ReloadActionRules(objectSpace);
        };
    }

    /// <summary>
    /// Sets the application-wide parts of the Win application: the action manager that knows the ribbon and bar
    /// actions, the factory of the views' Win tags and the factory of its window templates.
    /// </summary>
    protected virtual void InitializeXafComponents()
    {
        FrameTemplateFactory = new TemplateFactory(this);
        VELTETOR.Enterprise.Xaf.Code.Tags.ViewTagManager.ChangeFactory(new VELTETOR.Enterprise.Xaf.Win.ViewManagement.WinViewTagFactory());
        VELTETOR.Enterprise.Xaf.Actions.ActionManager.ChangeInstance(new WinActionManager(this));
    }

    /// <inheritdoc />
    public void ShowInfo(string text, string caption) =>
        DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

    /// <inheritdoc />
    public void ShowWarning(string text, string caption) =>
        DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

    /// <inheritdoc />
    public GeneralDialogResult ShowQuestion(string text, string caption, MessageDialogButtons buttons = MessageDialogButtons.YesNo) =>
        (GeneralDialogResult)DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, buttons switch
        {
            MessageDialogButtons.OK => System.Windows.Forms.MessageBoxButtons.OK,
            MessageDialogButtons.OKCancel => System.Windows.Forms.MessageBoxButtons.OKCancel,
            MessageDialogButtons.YesNoCancel => System.Windows.Forms.MessageBoxButtons.YesNoCancel,
            _ => System.Windows.Forms.MessageBoxButtons.YesNo,
        }, System.Windows.Forms.MessageBoxIcon.Question);

    /// <inheritdoc />
    public IOpenFileDialog CreateOpenFileDialog() => new WinOpenFileDialog();

    /// <inheritdoc />
    public ISaveFileDialog CreateSaveFileDialog() => new WinSaveFileDialog();

    /// <inheritdoc />
    public IFolderBrowserDialog CreateFolderBrowserDialog() => new WinFolderBrowserDialog();

    /// <inheritdoc />
    public ILogger Logger { get; } = ElrivioLogger.Get(typeof(BaseWinApplication));

    /// <inheritdoc />
    public IUnitOfWorkFactory UnitOfWorkFactory { get; set; }

    /// <inheritdoc />
    public IContextHelpManager? ContextHelpManager { get; set; }

    /// <summary>
    /// The local cache of the documents opened from the DMS.
    /// </summary>
    public DocumentMetadataCache DocumentMetadataCache { get; } = new DocumentMetadataCache();

    /// <summary>
    /// The tree settings of the hierarchical types, made once by <see cref="CreateXafTreeConfiguration"/>.
    /// </summary>
    public XafTreeConfiguration XafTreeConfiguration => _xafTreeConfiguration ??= CreateXafTreeConfiguration();

    /// <summary>
    /// The enabled action access rules by action id, each rule with its criteria and message.
    /// </summary>
    public Dictionary<string, List<ActionRule>> ActionRules { get; } = new Dictionary<string, List<ActionRule>>();

    /// <summary>
    /// The non-persistent wizard shown on the first start; it is made with a constructor taking the session.
    /// </summary>
    public Type XafStartupWizardType { get; set; } = typeof(ElrivioStartupWizard);

    /// <summary>
    /// Changes the exception reporter's configuration before it is loaded.
    /// </summary>
    public Action<IExceptionReporterConfiguration>? CustomizeExceptionReporterConfigurationBeforeLoad { get; set; }

    /// <summary>
    /// Changes the exception reporter's configuration after it is loaded.
    /// </summary>
    public Action<IExceptionReporterConfiguration>? CustomizeExceptionReporterConfigurationAfterLoad { get; set; }

    /// <summary>
    /// Whether the finalizing of the application generates the application model cache too.
    /// </summary>
    public bool ForceModelCacheCreation { get; set; }

    /// <summary>
    /// The directory of the application the finalizing writes its files for; null for the running one.
    /// </summary>
    public string? CustomModuleDirectory { get; set; }

    /// <summary>
    /// When finalizing (<see cref="CustomModuleDirectory"/> set), writes the files of the set-up application into that
    /// directory: the model's node classes (ModelAssembly.dll), the modules with their versions (ModulesVersionInfo)
    /// and, with <see cref="ForceModelCacheCreation"/>, the generated model (Model.Cache.xafml).
    /// </summary>
    private void WriteFinalizedApplicationFiles()
    {
        if (CustomModuleDirectory == null)
        {
            return;
        }

        Directory.CreateDirectory(CustomModuleDirectory);
        ModelNodeFactory.SaveModelAssembly(Path.Combine(CustomModuleDirectory, "ModelAssembly.dll"));
        File.WriteAllLines(Path.Combine(CustomModuleDirectory, "ModulesVersionInfo"), Modules.Select(module => $"{module.Name} {module.Version}"));
        if (ForceModelCacheCreation)
        {
            ((ModelNode)Model).GetDifferences(withGeneratedValues: true).Save(Path.Combine(CustomModuleDirectory, "Model.Cache.xafml"));
        }
    }

    /// <inheritdoc />
    public ElrivioXafModules ElrivioModules { get; } = new ElrivioXafModules();

    /// <inheritdoc />
    public TranslationOptions GetTranslationOptions() => new TranslationOptions(null, Array.Empty<string>());

    /// <inheritdoc />
    public IElrivioSecurityUser GetCurrentUserFromSecurity() => UnitOfWorkFactory?.GetCurrentUserFromSecurity();

    /// <inheritdoc />
    public IReadOnlyCollection<Controller> GetControllers() => (MainWindow?.Controllers ?? Enumerable.Empty<Controller>()).ToList();

    /// <inheritdoc />
    public void RegisterApplicationUriOnStartUp(ApplicationUri uri) => _applicationUriOnStartUp = uri;

    /// <inheritdoc />
    public ApplicationUri? GetApplicationUriOnStartUp() => _applicationUriOnStartUp;

    /// <summary>
    /// Handles an application link: before the main window exists it is kept as the start-up link.
    /// </summary>
    public virtual void HandleApplicationUri(ApplicationUri applicationUri)
    {
        if (MainWindow == null)
        {
            RegisterApplicationUriOnStartUp(applicationUri);
            return;
        }

        Logger.LogDebug($"Application uri {applicationUri} ({applicationUri?.OperationType})");
    }

    /// <summary>
    /// The languages the application can be switched to.
    /// </summary>
    public IReadOnlyList<ElrivioLanguage> GetSupportedLanguages() => XpoCache.Localization.SupportedLanguages;

    /// <summary>
    /// Registers the tree settings of the hierarchical types; an override adds its types with
    /// <see cref="XafTreeConfiguration.FindOrCreateTypeConfiguration{T}"/>.
    /// </summary>
    protected virtual XafTreeConfiguration CreateXafTreeConfiguration() => new XafTreeConfiguration();

    /// <summary>
    /// Lets an application change the recurrence dialog before it is shown for a member of an object.
    /// </summary>
    public virtual void CustomizeRecurrenceInfoDialog(ElrivioRecurrenceInfoDialog dialog, object currentObject, ElrivioMemberInfo memberInfo)
    {
    }

    /// <summary>
    /// Reads the enabled action access rules again and keeps them by the ids of the actions they name.
    /// </summary>
    public void ReloadActionRules(IElrivioObjectSpace objectSpace)
    {
        ActionRules.Clear();
        foreach (XafActionAccessRule accessRule in objectSpace.Query<XafActionAccessRule>().Where(x => x.IsEnabled).ToList())
        {
            var rule = new ActionRule
            {
                Id = accessRule.Id,
                Criteria = accessRule.Criteria,
                Message = accessRule.Message,
                TargetObjectType = accessRule.TargetObjectType
            };
            foreach (string actionId in ObjectInStringCollection.ParseObjetIdsFromStorageValue(accessRule.Actions))
            {
                if (!ActionRules.TryGetValue(actionId, out List<ActionRule> rules))
                {
                    rules = new List<ActionRule>();
                    ActionRules[actionId] = rules;
                }

                rules.Add(rule);
            }
        }
    }

    /// <summary>
    /// Opens an object in its detail view. A window already showing it is brought to the front; with
    /// <paramref name="forceNestedObjectSpace"/> the view works in a nested object space of
    /// <paramref name="objectSpace"/> and is modal, otherwise in an object space of its own.
    /// </summary>
    public virtual void OpenRelatedObject(IElrivioObjectSpace objectSpace, object obj, bool forceNestedObjectSpace, Frame? sourceFrame)
    {
        string detailViewId = FindDetailViewId(obj.GetType());
        if (!forceNestedObjectSpace && obj is IGuidIdentifiedObject guidObject)
        {
            WinWindow? window = this.FindWindowByViewIdAndObjectGuid(guidObject.Guid, detailViewId);
            if (window?.Form != null)
            {
                window.Form.Activate();
                return;
            }
        }

        IObjectSpace viewObjectSpace = forceNestedObjectSpace ? objectSpace.CreateNestedObjectSpace() : CreateObjectSpace(obj.GetType());
        DetailView view = CreateDetailView(viewObjectSpace, detailViewId, true, viewObjectSpace.GetObject(obj));
        var parameters = new ShowViewParameters(view)
        {
            TargetWindow = forceNestedObjectSpace ? TargetWindow.NewModalWindow : TargetWindow.NewWindow
        };
        ShowViewStrategy.ShowView(parameters, new ShowViewSource(sourceFrame ?? MainWindow, null));
    }

    /// <summary>
    /// Opens the view of the model with the id: a detail view shows the object with the Guid
    /// <paramref name="objectId"/> (a new object for <see cref="Guid.Empty"/>), a list view all objects.
    /// A window already showing it is brought to the front and its view returned.
    /// </summary>
    public virtual View OpenView(string viewId, Guid objectId)
    {
        var modelView = Model.Views[viewId] as IModelObjectView
                        ?? throw new ArgumentException($"View '{viewId}' was not found in the application model.", nameof(viewId));
        Type objectType = modelView.ModelClass.TypeInfo.Type;

        WinWindow? window = modelView is IModelDetailView && objectId != Guid.Empty
            ? this.FindWindowByViewIdAndObjectGuid(objectId, viewId)
            : modelView is IModelListView ? this.FindWindowByViewId(viewId) : null;
        if (window?.Form != null)
        {
            window.Form.Activate();
            return window.View;
        }

        IObjectSpace objectSpace = CreateObjectSpace(objectType);
        View view;
        if (modelView is IModelListView)
        {
            view = CreateListView(viewId, CreateCollectionSource(objectSpace, objectType, viewId), true);
        }
        else
        {
            object obj = objectId == Guid.Empty
                ? objectSpace.CreateObject(objectType)
                : objectSpace.FindObject(objectType, new BinaryOperator(nameof(IGuidIdentifiedObject.Guid), objectId))
                  ?? throw new InvalidOperationException($"Object '{objectId}' of type '{objectType.Name}' was not found.");
            view = CreateDetailView(objectSpace, viewId, true, obj);
        }

        ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(MainWindow, null));
        return view;
    }

    /// <summary>
    /// Runs the database updater with the given console arguments ("-update", "-quiet") and returns
    /// its result without ending the process; failures are thrown. With
    /// <paramref name="withModulesUpdater"/> the modules' updaters bring the schema and data up to
    /// date; the Win application holds no update scripts, so <paramref name="withScripts"/> adds none.
    /// With <paramref name="alterModulesTableSchemaWhenDBUpdaterFinishesSuccessfully"/> the ModuleInfo
    /// table gets the versions of the modules after a run without error.
    /// </summary>
    public DBUpdaterExitCode RunDBUpdater(string[] args, bool withModulesUpdater, bool withScripts, bool alterModulesTableSchemaWhenDBUpdaterFinishesSuccessfully)
    {
        DBUpdaterExitCode exitCode = withModulesUpdater
            ? DBUpdaterExtension.RunDBUpdater(this, args, throwExceptionOutside: true, exitOnFinish: false)
            : DBUpdaterExitCode.UpdateNotNeeded;

        if (alterModulesTableSchemaWhenDBUpdaterFinishesSuccessfully && exitCode != DBUpdaterExitCode.UpdateError)
        {
            using IObjectSpace objectSpace = CreateObjectSpace(typeof(ModuleInfo));
            ModuleInfoHelper.UpdateModuleInfo(this, objectSpace);
            objectSpace.CommitChanges();
        }

        return exitCode;
    }

    /// <summary>
    /// Each new frame's controllers pass the platform's filter: excluded controllers are not created for anyone, and
    /// system-administrator ones only for a user with a System account.
    /// </summary>
    public override List<Controller> CreateFrameControllers(IEnumerable<Controller> controllers, bool createAllControllers) =>
        XafApplicationHelper.FilterXafControllers(this, base.CreateFrameControllers(controllers, createAllControllers), null);

    /// <summary>
    /// Object spaces are made over the application's unit of work factory.
    /// </summary>
    protected override void CreateDefaultObjectSpaceProvider(CreateCustomObjectSpaceProviderEventArgs args)
    {
        args.ObjectSpaceProviders.Add(ElrivioObjectSpaceProvider.Create(UnitOfWorkFactory, args.ConnectionString, null));
    }
}
