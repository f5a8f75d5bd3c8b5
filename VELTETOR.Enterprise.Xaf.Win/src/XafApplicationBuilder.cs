/*
 * Builds and starts a DevExpress XAF WinForms application through a fluent builder.
 * XafApplicationBuilder queues pre-build and build steps: URI options, setup options and module
 * registrations from XafModuleBuilder. BuildLauncher runs these steps through BuildApplication and
 * stores the result in an XafApplicationLauncher. The builder, its XafModuleBuilder and the
 * launcher share one ElrivioXafModulesOptions instance, so module activators set by build steps
 * are read later by Start. Start checks the gathered options, wires the data layer and security,
 * decides module activation from the database and runs the application. A failed build yields an
 * empty launcher whose Start returns at once.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Design;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Localization;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Utils.File;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xaf.Modules.ApplicationBuilder;
using VELTETOR.Enterprise.Xaf.Security;
using VELTETOR.Enterprise.Xaf.Win.ApplicationBuilder;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xpo.Globalization;
using VELTETOR.Enterprise.Xpo.Logging;
using VELTETOR.Utils;
using VELTETOR.Utils.ApplicationBuilder;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf.Win;

/// <summary>
/// Generic builder fixed to BuildLauncher's BaseWinApplication; as a design-time factory, Create
/// builds through the console path instead of BuildLauncher.
/// </summary>
public class XafApplicationBuilder : GeneralApplicationBuilder<BaseWinApplication>, IDesignTimeApplicationFactory
{
    /// <summary>
    /// Created in the constructor and returned by BuildLauncher; queued steps write their options
    /// into this instance, so the object that is configured is the one later started.
    /// </summary>
    private XafApplicationLauncher AppLauncher { get; set; }

    /// <summary>
    /// Steps collected here run after the base build steps, in the order they were added.
    /// </summary>
    public XafModuleBuilder Modules { get; }

    /// <summary>
    /// RegisterEsentSkinPatch
    /// </summary>
    protected virtual bool RegisterEsentSkinPatch => true;

    /// <inheritdoc />
    public XafApplicationBuilder()
    {
        // File logging stays off while building; Start turns it back on only after the
        // single-instance check, so an instance that just activates an already running window
        // exits without enabling it.
        FileLogSink.IsEnabled = false;

        AppLauncher = new XafApplicationLauncher();
        // Passing the launcher's module options means the AddWorkflows, AddLocalization and
        // AddCustomProperties steps change the object that Start later asks for activators.
        Modules = new XafModuleBuilder(AppLauncher.ElrivioModulesOptions);

        SecurityModule.UsedExportedTypes = (UsedExportedTypes)2;

        // This virtual property is read inside this constructor, so a derived override runs before
        // the derived constructor body and cannot rely on values that body sets.
        if (RegisterEsentSkinPatch)
        {
            // The patch file is looked for next to the executable; when it is absent nothing is
            // registered and no error is raised.
            var skinpatchDestination = Path.Combine(System.Windows.Forms.Application.StartupPath, "wxi-skin-patch.skinpatch");
            if (Path.Exists(skinpatchDestination))
            {
                DevExpress.Skins.SkinManager.Default.RegisterSkinPatch(skinpatchDestination, false);
            }
        }
    }

    /// <inheritdoc />
    protected sealed override void AfterBuildSteps(BaseWinApplication application)
    {
        base.AfterBuildSteps(application);

        // These steps run after base.AfterBuildSteps; each one either adds a module to
        // application.Modules or sets an activator on the shared module options.
        foreach (Action<BaseWinApplication> buildStep in Modules.GetBuildSteps())
        {
            buildStep(application);
        }
    }

    /// <inheritdoc />
    protected sealed override void AfterPreBuildSteps()
    {
        base.AfterPreBuildSteps();
    }

    /// <inheritdoc />
    protected sealed override void BeforeBuildSteps(BaseWinApplication application)
    {
        base.BeforeBuildSteps(application);
    }

    /// <inheritdoc />
    protected sealed override void BeforePreBuildSteps()
    {
        base.BeforePreBuildSteps();
    }

    /// <summary>
    /// Queues a pre-build step that creates fresh URI options, seeds
    /// RegisterApplicationUriOnStartup from the app setting (true when missing), lets the caller
    /// override it and stores the result on the launcher. Without this call the launcher's
    /// ApplicationUriOptions stay null and Start skips registration.
    /// </summary>
    public XafApplicationBuilder ConfigureApplicationUri(Action<ApplicationUriOptions> options)
    {
        return this.AddPrebuildStep((Action)delegate
                                                                   {
                                                                       ApplicationUriOptions options2 = new ApplicationUriOptions
                                                                       {
                                                                           RegisterApplicationUriOnStartup = AppConfigManager.GetAppSettings().Get("RegisterApplicationUriOnStartup", defaultValue: true)
                                                                       };
                                                                       options(options2);
                                                                       AppLauncher.ApplicationUriOptions = options2;
                                                                   });
    }

    /// <summary>
    /// The delegate runs later as a build step, not during this call, and edits the launcher's
    /// existing XafSetupOptions in place, so every call applies to the same object.
    /// </summary>
    public XafApplicationBuilder ConfigureSetup(Action<XafSetupOptions> options)
    {
        return this.AddBuildStep((Action<BaseWinApplication>)delegate
                                                                                          {
                                                                                              options(AppLauncher.XafSetupOptions);
                                                                                          });
    }

    /// <summary>
    /// Hook called after the application is built, with the launcher's startup options; start
    /// actions added there run in Start before Application.Setup.
    /// </summary>
    protected virtual void SetupLauncher(LauncherStartupOptions launcherOptions)
    {
    }

    /// <summary>
    /// Hook run inside BuildLauncher before BuildApplication, so steps queued here take part in the
    /// build.
    /// </summary>
    protected virtual void SetupBuilder()
    {
    }

    /// <summary>
    /// Counterpart of SetupBuilder for BuildApplicationForConsoleCommand, called before that path
    /// builds.
    /// </summary>
    protected virtual void SetupBuilderForConsoleApplication()
    {
    }

    /// <summary>
    /// Builds the application and returns the launcher; any exception is turned into a message box
    /// and an empty launcher, whose Start returns 1000 without running anything.
    /// </summary>
    public XafApplicationLauncher BuildLauncher()
    {
        try
        {
            // Initialize defaults
            ValueManager.ValueManagerType = typeof(SimpleValueManager<>).GetGenericTypeDefinition();

            // Queued before SetupBuilder runs, so this step is registered ahead of any steps that
            // hook adds.
            this.AddBuildStep(delegate (BaseWinApplication application)
                         {
                             application.ResourcesExportedToModel.Add(typeof(DocumentManagerControlLocalizer));
                         });

            SetupBuilder();

            // The tracer flag is cleared only while BuildApplication runs; it is set back to true
            // after a successful build, and an exception skips that reset.
            ElrivioTracer.InternalSemaphore = false;

            AppLauncher.Application = BuildApplication();

            ElrivioTracer.InternalSemaphore = true;

            // SetupLauncher runs after the application exists, so it can no longer change the
            // build, only what Start does.
            SetupLauncher(AppLauncher.StartupOptions);

            return AppLauncher;
        }
        catch (LoggingFileAlreadyInUseException e)
        {
            string message = LocalizationResource.LoggingToTheSameFileMessage;
            string caption = LocalizationResource.LoggingToTheSameFileError;

            // The format text receives the newline as argument 0 and the locked file path as
            // argument 1.
            XtraMessageBox.Show(string.Format(message, Environment.NewLine, e.Path), caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            return new XafApplicationLauncher
                       {
                           IsEmpty = true
                       };
        }
        catch (Exception e)
        {
            var errorMessage = new StringBuilder();
            errorMessage.AppendLine("Unexpected exception occurred!");
            errorMessage.AppendLine();
            errorMessage.AppendLine(e.ToString());
            string message = errorMessage.ToString();
            // A 620-character text becomes its first 497 characters plus "...", so the shown
            // message is exactly 500 characters.
            if (message.Length > 500)
            {
                message = message[..497] + "...";
            }

            XtraMessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            // The full exception is logged here, while the message box may show only a truncated
            // stack trace.
            ElrivioLogger.Get(typeof(XafApplicationBuilder)).LogError(e, "Error while building the Xaf application");

            return new XafApplicationLauncher
                       {
                           IsEmpty = true
                       };
        }
    }

    /// <summary>
    /// Call from <see cref="IDesignTimeApplicationFactory.Create" />
    /// </summary>
    public BaseWinApplication BuildApplicationForConsoleCommand()
    {
        // Unlike BuildLauncher, this path has no exception handling, does not queue the localizer
        // step, set ValueManagerType or touch the tracer flag, and returns the application without
        // a launcher.
        SetupBuilderForConsoleApplication();

        return BuildApplication();
    }

    /// <inheritdoc />
    XafApplication IDesignTimeApplicationFactory.Create()
    {
        var application = (XafApplication)BuildApplicationForConsoleCommand();
        // Replaces whatever connection string the build set with XAF's design-time connection
        // string.
        application.ConnectionString = XafApplication.DesignTimeConnectionString;
        return application;
    }
}

/// <summary>
/// Holds the built application and the options gathered by the builder's steps; Start reads them to
/// configure and run the application.
/// </summary>
public class XafApplicationLauncher : IApplicationLauncher<BaseWinApplication>
{
    /// <inheritdoc />
    public BaseWinApplication Application { get; internal set; }

    internal XafSetupOptions XafSetupOptions { get; }

    internal ApplicationUriOptions ApplicationUriOptions { get; set; }

    internal LauncherStartupOptions StartupOptions { get; }

    /// <summary>
    /// Set by BuildLauncher when the build failed; Start then returns 1000 immediately.
    /// </summary>
    public bool IsEmpty { get; internal set; }

    /// <summary>
    /// Shared with XafModuleBuilder through the builder's constructor.
    /// </summary>
    internal ElrivioXafModulesOptions ElrivioModulesOptions { get; } = new();

    internal XafApplicationLauncher()
    {
        XafSetupOptions = new XafSetupOptions();
        StartupOptions = new LauncherStartupOptions();
    }

    public int Start(string[] args)
    {
        if (IsEmpty)
        {
            return 1000;
        }

        try
        {
            var appUriOptions = ApplicationUriOptions;
            // The property pattern is false when the options are null, which is the case when
            // ConfigureApplicationUri was never called.
            if (appUriOptions is { RegisterApplicationUriOnStartup: true })
            {
                if (string.IsNullOrWhiteSpace(ApplicationUriOptions.ApplicationUri))
                {
                    // Thrown inside the try, so it ends in the general catch: HandleException is
                    // called and Start returns 1.
                    throw new InvalidOperationException("ApplicationUri is empty and cannot be registered!");
                }

                ApplicationUriRegisterManager.Register(ApplicationUriOptions.ApplicationUri, "URL:VELTETOR Development Framework Protocol");
            }

            // When the startup arguments are handled as an application URI, all setup below and
            // Application.Start are skipped, and Start returns 0 after the shutdown call.
            if (!Application.HandleApplicationUriOnStartUp(args))
            {
                // Single-instance mode applies only when neither the setup option nor the
                // AllowConcurrentExecution app setting (default false) allows concurrency; if
                // another process is found, the main window of the first one is restored and
                // brought to the front, and Start returns 0.
                if (!XafSetupOptions.AllowConcurrentExecution && !AppConfigManager.GetAppSettings().GetBoolean("AllowConcurrentExecution", false))
                {
                    // Do Not Allow Concurrent Execution
                    var concurrentProcesses = NativeFormMethods.GetConcurrentProcesses();
                    if (concurrentProcesses.Length > 0)
                    {
                        NativeFormMethods.MaximizeWindowIfMinimized(concurrentProcesses[0].MainWindowHandle);
                        NativeFormMethods.SetForegroundWindow(concurrentProcesses[0].MainWindowHandle);
                        return 0;
                    }
                }

                FileLogSink.IsEnabled = true;
                if (ElrivioLogger.IsLoggingEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                {
                    ElrivioLogger.Get(typeof(XafApplicationLauncher)).LogDebug("FileLogSink.IsEnabled = true;");
                }

                // Exclude is a static flag on the controller type, so this setting applies
                // process-wide rather than per view.
                ElrivioObjectMethodActionsViewController.Exclude = !XafSetupOptions.UseObjectMethodActions;

                if (XafSetupOptions.UseSvgImages)
                {
                    ImageLoader.Instance.UseSvgImages = true;
                }

                if (XafSetupOptions.EnableDirectXAcceleration)
                {
                    Application.EnableDirectXAcceleration();
                }
                if (XafSetupOptions.EnableMultiCoreJIT)
                {
                    Application.EnableMulticoreJit("Profile");
                }

                if (XafSetupOptions.UseDefaultDatabaseVersionMismatch)
                {
                    Application.RegisterDefaultDatabaseVersionMismatchHandling();
                }

                Application.ContextHelpManager = XafSetupOptions.ContextHelpManager;

                // Language handling runs twice: once with true before the splash screen, and again
                // with false after the application language is set from the XPO localization
                // cache.
                Application.HandleLanguage(true);

                Application.SplashScreen = Application.CreateSplashScreenCore();
                Application.StartSplash();

                // The connection string is checked only after the splash screen has started, so a
                // missing value fails with the splash already shown.
                if (string.IsNullOrWhiteSpace(XafSetupOptions.ConnectionString))
                {
                    throw new InvalidOperationException("Empty ConnectionString! Use ConfigureSetup to set ConnectionString manually or change the connectionstrings.json file!");
                }

                if (XafSetupOptions.UseDefaultDisableCustomCheckCompatibility)
                {
                    Application.RegisterDefaultCheckCompatibilityHandling();
                }

                Application.RegisterModelDifferenceStore("Win");

                Application.ConnectionString = XafSetupOptions.ConnectionString;
                // A data layer factory is required; without it, or when it yields no unit-of-work
                // factory, Start ends in the general catch and returns 1.
                if (XafSetupOptions.CreateDataLayerFactory == null)
                {
                    throw new InvalidOperationException();
                }

                Application.UnitOfWorkFactory = XafSetupOptions.CreateDataLayerFactory().CreateUnitOfWorkFactory();
                if (Application.UnitOfWorkFactory is null)
                {
                    throw new InvalidOperationException();
                }

                // With this unit-of-work factory the security must already be an
                // ElrivioSecurityStrategy here, before Application.Setup, because the factory is
                // switched over to that strategy.
                if (Application.UnitOfWorkFactory is ElrivioUnitOfWorkFactoryImpl elrivioUnitOfWorkFactoryImpl)
                {
                    if (Application.Security is not ElrivioSecurityStrategy elrivioSecurityStrategy)
                    {
                        throw new InvalidOperationException("XAF application does not have a ElrivioSecurityStrategy! Call UseXafSecurity within XafApplicationBuilder.");
                    }

                    elrivioUnitOfWorkFactoryImpl.ChangeSecurityStrategy(elrivioSecurityStrategy);
                }

                Application.SetupDefaultWinApplication();

                Application.LinkNewObjectToParentImmediately = XafSetupOptions.LinkNewObjectToParentImmediately;

                // The handler is attached on each Start call and reports process-launch errors
                // through the application.
                ProcessUtils.RunApplicationByOpenVerbWin32Exception += ProcessUtils_RunApplicationByOpenVerbWin32Exception;

                // Start actions run in list order, before the language is set and before
                // Application.Setup.
                if (StartupOptions != null)
                {
                    foreach (Action<BaseWinApplication> startAction in StartupOptions.StartActions)
                    {
                        startAction(Application);
                    }
                }

                GlobalizationManager.SetApplicationLanguage(Xpo.XpoCache.Localization.LocalLanguage, Xpo.XpoCache.Localization.LocalRegionalFormat);
                Application.HandleLanguage(false);

                Application.Setup();

                // After Setup the security object is checked again: it must exist, be an
                // ElrivioSecurityStrategy and carry an XAFAuthentication, otherwise Start returns
                // 1 through the general catch.
                if (Application.Security == null)
                {
                    throw new InvalidOperationException("Application does not have a Security! Call UseXafSecurity method in the XafApplicationBuilder!");
                }

                if (Application.Security is not ElrivioSecurityStrategy elrivioSecurityStrategy2)
                {
                    throw new InvalidOperationException($"Application.Security must be of type ElrivioSecurityStrategy! Actual type {Application.Security.GetType()}. Call UseXafSecurity method in the XafApplicationBuilder!");
                }

                if (elrivioSecurityStrategy2.Authentication is not XAFAuthentication xafAuthentication2)
                {
                    throw new InvalidOperationException("Application.<SecurityStrategyBase>Security.Authentication is NULL! Call UseXafSecurity method in the XafApplicationBuilder!");
                }

                using (var space = Application.CreateElrivioObjectSpace())
                {
                    // Only the two authentication flags of the row whose Guid equals
                    // SystemSetup.Identifier are projected; with no such row systemSetup is null
                    // and the SSO branch is not taken.
                    var systemSetup = space.ElrivioSession.Query<SystemSetup>().Where(x => x.Guid == SystemSetup.Identifier).Select(x => new { UseSSOLogonInXAF = x.Authentication_UseSSOLogonInXAF, IsLDAPAuthenticationEnabled = x.Authentication_IsLDAPAuthenticationEnabled }).FirstOrDefault();

                    // SSO logon comes first; the custom autologon is used only when SSO is off or
                    // no setup row exists.
                    if (systemSetup?.UseSSOLogonInXAF == true)
                    {
                        xafAuthentication2.SSOLogonBeforeDialog(space, systemSetup?.IsLDAPAuthenticationEnabled ?? false);
                    }
                    else if (elrivioSecurityStrategy2.CustomAutologon != null)
                    {
                        xafAuthentication2.LogonBeforeDialog(space, elrivioSecurityStrategy2.CustomAutologon);
                    }

                    // Activation is decided per module from the object space, using the activator
                    // a build step stored: the Add methods set a DefaultModuleActivator created
                    // with true, which the caller's options delegate may replace.
                    var isWorkflowModuleActive = ElrivioModulesOptions.Workflow.Activator.IsActive(space);
                    Application.ElrivioModules.Workflow.IsActive = isWorkflowModuleActive;

                    var isLocalizationModuleActive = ElrivioModulesOptions.Localization.Activator.IsActive(space);
                    Application.ElrivioModules.Localization.IsActive = isLocalizationModuleActive;

                    var isCustomPropertiesModuleActive = ((ElrivioXafModuleOptions)ElrivioModulesOptions.CustomProperties).Activator.IsActive(space);
                    ((ElrivioXafModule)Application.ElrivioModules.CustomProperties).IsActive = isCustomPropertiesModuleActive;

                    Application.ElrivioModules.CustomProperties.CalculatedJsonEnabled = ElrivioModulesOptions.CustomProperties.CalculatedJsonEnabled;
                    // The lambda reads the current flag on each call, so later changes to
                    // CalculatedJsonEnabled are seen by CustomProperty.
                    CustomProperty.EnableCalculatedJsonInXafFunction = () => Application.ElrivioModules.CustomProperties.CalculatedJsonEnabled;

                    // The types of an inactive module are hidden through the security strategy
                    // before Application.Start runs.
                    if (!isWorkflowModuleActive)
                    {
                        foreach (var workflowModule in WorkflowXpoHelper.ModuleTypes)
                        {
                            elrivioSecurityStrategy2.HideTypeInApplication(workflowModule);
                        }
                    }

                    if (!isCustomPropertiesModuleActive)
                    {
                        foreach (var customProperyModule in CustomPropertiesXpoHelper.ModuleTypes)
                        {
                            elrivioSecurityStrategy2.HideTypeInApplication(customProperyModule);
                        }
                    }
                }

                Application.Start();
            }

#pragma warning disable CS4014
            ProcessUtils.SafetyShutDownJobsAndThreads(120);
#pragma warning restore CS4014
        }
        catch (XafStartCanceledException exc)
        {
            return exc.ReturnCode;
        }
        catch (Exception exc)
        {
            Application.HandleException(exc);
            return 1;
        }

        return 0;
    }

    private void ProcessUtils_RunApplicationByOpenVerbWin32Exception(string fileName, string arguments, Exception ex, EventArgs e)
    {
        // An error is shown only once Application exists and an exception was passed in.
        if (Application != null && ex != null)
        {
            IndependentMessageBox.Show(Application, ex.Message);
        }
    }
}

/// <summary>
/// Collects module-related build steps; nothing is created until
/// XafApplicationBuilder.AfterBuildSteps invokes the steps on the built application.
/// </summary>
public class XafModuleBuilder
{
    private readonly ElrivioXafModulesOptions _modulesOptions;

    private List<Action<BaseWinApplication>> _buildSteps { get; }

    public XafModuleBuilder(ElrivioXafModulesOptions modulesOptions)
    {
        _buildSteps = new List<Action<BaseWinApplication>>(10);

        _modulesOptions = modulesOptions;
    }

    /// <summary>
    /// Returns the list itself, not a copy, so steps added after this call are still seen by
    /// whoever enumerates it.
    /// </summary>
    public IEnumerable<Action<BaseWinApplication>> GetBuildSteps()
    {
        return _buildSteps;
    }

    /// <summary>
    /// Wraps the optional setup action into a factory that creates the module and configures it;
    /// the module is created when the step runs, not when Add is called.
    /// </summary>
    public XafModuleBuilder Add<TModule>(Action<TModule> setupModule = null) where TModule : ModuleBase, new()
    {
        return Add<TModule>(delegate
                            {
                                var module = new TModule();

                                setupModule?.Invoke(module);

                                return module;
                            });
    }

    /// <summary>
    /// Each call queues its own step, so adding the same module type twice creates two instances,
    /// each passed to application.Modules.Add.
    /// </summary>
    public XafModuleBuilder Add<TModule>(Func<TModule> createModuleDelegate) where TModule : ModuleBase, new()
    {
        _buildSteps.Add(delegate (BaseWinApplication application)
                        {
                            var module = createModuleDelegate();
                            if (module == null)
                            {
                                throw new InvalidOperationException("The createModuleDelegate delegate must not return null");
                            }

                            application.Modules.Add(module);
                        });

        return this;
    }

    /// <summary>
    /// Like AddWorkflows and AddCustomProperties, the step first sets a DefaultModuleActivator
    /// created with true and then lets the caller's options override it; Start later asks that
    /// activator whether the module is active.
    /// </summary>
    public XafModuleBuilder AddLocalization(Action<ElrivioXafModuleOptions> options = null)
    {
        _buildSteps.Add(delegate (BaseWinApplication application)
                        {
                            var workflowOptions = _modulesOptions.Localization;
                            workflowOptions.Activator = new DefaultModuleActivator(true);
                            options?.Invoke(workflowOptions);
                        });

        return this;
    }

    public XafModuleBuilder AddWorkflows(Action<ElrivioXafModuleOptions> options = null)
    {
        _buildSteps.Add(delegate (BaseWinApplication application)
                        {
                            var workflowOptions = _modulesOptions.Workflow;
                            workflowOptions.Activator = new DefaultModuleActivator(true);
                            options?.Invoke(workflowOptions);
                        });

        return this;
    }

    /// <summary>
    /// Settings made here, including CalculatedJsonEnabled, are read in Start and copied to the
    /// running custom properties module.
    /// </summary>
    public XafModuleBuilder AddCustomProperties(Action<ElrivioCustomSchemaModuleOptions> options = null)
    {
        _buildSteps.Add(delegate (BaseWinApplication application)
                        {
                            var cpOptions = _modulesOptions.CustomProperties;
                            cpOptions.Activator = new DefaultModuleActivator(true);
                            options?.Invoke(cpOptions);
                        });

        return this;
    }
}
