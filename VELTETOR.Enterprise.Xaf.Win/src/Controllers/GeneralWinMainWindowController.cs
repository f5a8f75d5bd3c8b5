/*
 * Provides the main window's shell-level features for the Windows Forms application: a help link,
 * language and regional-format menus, tab appearance menus, dashboards, window resizing, feedback,
 * desktop options, an exit prompt, navigation expansion and a startup wizard. Actions are created
 * by the fluent builder in CreateActionsCore and by InitializeComponent, then filled in
 * OnActivated. Handlers that apply a user choice write it to the current user's database record
 * before applying it to the running window. OnWindowChanging subscribes one-shot TemplateChanged
 * handlers that run the startup wizard and the client/database time check once the main template
 * exists. An application-wide exception hook shows validation errors in a modal dialog, and
 * OnDeactivated removes the subscriptions made during activation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Templates.Navigation;
using DevExpress.Persistent.Validation;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraNavBar;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Configuration;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Core.ErrorReporter;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NavigationItemSettings;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Security;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Controllers.Base;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using VELTETOR.Enterprise.Xaf.Win.UI;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Globalization;
using VELTETOR.Utils.Exceptions;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

//General Main Window Controller
public class GeneralWinMainWindowController : ElrivioWinWindowController
{
    /// <summary>
    /// Data value of the "manage dashboards" menu item. DashboardAction_Execute compares
    /// Data.ToString() with this string to tell that item apart from dashboard items, whose Data is
    /// a Guid.
    /// </summary>
    private const string DASHBOARDS_ACTION_MANAGE_ID = "MANAGE_DASHBOARDS_ACTION_ID";

    /// <summary>
    /// Data of the developer-language menu item. GetCurrentAspectFromModel returns this same key
    /// when the model aspect is blank, so the developer item can be matched as the current
    /// selection.
    /// </summary>
    public const string DEFAULT_LANGUAGE_KEY = "default";

    /// <summary>
    /// Taken from the window template on every TemplateChanged event. It stays null until the first
    /// template arrives, which is why the language and regional-format handlers use ?. on it.
    /// </summary>
    private DocumentManager _docManager;
    /// <summary>
    /// Owns the four actions created in InitializeComponent. It is disposed in Dispose.
    /// </summary>
    private IContainer components;
    public SingleChoiceAction ResizeWindowAction;
    public SingleChoiceAction DashboardAction;
    public PopupWindowShowAction ShowDesktopApplicationSettingsAction;
    private SimpleAction FeedbackFormAction;

    /// <summary>
    /// Builds the help, language, regional-format and three tab-appearance actions and stores each
    /// Build() result in a property. None of these actions get items here: OnActivated and
    /// ReloadTabActionItems fill them later.
    /// </summary>
    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);
        //Open online documentation
        OpenOnlineDocumentationAction = factory.CreateHyperLinkAction(
                nameof(OpenOnlineDocumentationAction), SecurityMode.Default)
            .SetCategory("Documentation")
            .SetCaption("Online Documentation")
            .SetGetUrlDelegate(() =>
            {
                // Stays null unless the options implement IElrivioModelOptions, a help manager
                // exists, and the generated URL is non-null and valid. For example, a URL object
                // whose IsValid is false yields null.
                string result = null;

                if (Application.Model?.Options is IElrivioModelOptions options
                    && ElrivioApplication.ContextHelpManager != null)
                {
                    var url = ElrivioApplication.ContextHelpManager.GenerateUrl(options);
                    if (url != null && url.IsValid)
                    {
                        result = url.Url;
                    }
                }

                return result;
            })
            .Build();

        //Change language
        LanguageAction = factory.CreateSingleChoiceAction(nameof(LanguageAction), SecurityMode.Default)
            .SetCategory("LanguageAndFormat")
            .SetConfirmationMessage(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_ChooseLanguageDialogDescription)
            .ShowItemsOnClick()
            .WithoutCurrentSelection()
            .SetEmptyItemsBehavior(EmptyItemsBehavior.Deactivate)
            .OnExecute(LanguageActionActionOnExecute)
            .Build();

        //Change regional format
        RegionalFormatAction = factory.CreateSingleChoiceAction(nameof(RegionalFormatAction), SecurityMode.Default)
            .SetCategory("LanguageAndFormat")
            .SetConfirmationMessage(
                LocalizationResource
                    .VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_RegionActionConfirmation)
            .ShowItemsOnClick()
            .WithoutCurrentSelection()
            .SetEmptyItemsBehavior(EmptyItemsBehavior.Deactivate)
            .OnExecute(RegionalFormatActionOnExecute)
            .Build();

        //Set tab header location
        TabHeaderLocationAction = factory.CreateSingleChoiceAction(
                nameof(TabHeaderLocationAction), SecurityMode.Default)
            .SetCategory("Appearance")
            .SetImageSize(XafActionImageSize.Medium)
            .SetPaintStyle(ActionItemPaintStyle.Image)
            .ShowItemsOnClick()
            .WithoutCurrentSelection()
            .OnExecute(TabHeaderLocationActionOnExecute)
            .Build();

        //Set tab header orientation
        TabHeaderOrientationAction = factory.CreateSingleChoiceAction(
                nameof(TabHeaderOrientationAction), SecurityMode.Default)
            .SetCategory("Appearance")
            .SetImageSize(XafActionImageSize.Medium)
            .SetPaintStyle(ActionItemPaintStyle.Image)
            .ShowItemsOnClick()
            .WithoutCurrentSelection()
            .OnExecute(TabHeaderOrientationActionOnExecute)
            .Build();

        //Set new tab position
        NewTabPositionAction = factory.CreateSingleChoiceAction(nameof(NewTabPositionAction), SecurityMode.Default)
            .SetCategory("Appearance")
            .SetImageSize(XafActionImageSize.Medium)
            .SetPaintStyle(ActionItemPaintStyle.Image)
            .ShowItemsOnClick()
            .WithoutCurrentSelection()
            .OnExecute(NewTabPositionActionOnExecute)
            .Build();
    }

    public override bool ShowActionsInPermissionLookup => false;

    /// <summary>
    /// Set once in CreateActionsCore. The private setters keep callers outside this class from
    /// replacing the actions.
    /// </summary>
    public ElrivioHyperlinkAction OpenOnlineDocumentationAction { get; private set; }
    public ElrivioSingleChoiceAction LanguageAction { get; private set; }
    public ElrivioSingleChoiceAction RegionalFormatAction { get; private set; }
    public ElrivioSingleChoiceAction TabHeaderLocationAction { get; private set; }
    public ElrivioSingleChoiceAction TabHeaderOrientationAction { get; private set; }
    public ElrivioSingleChoiceAction NewTabPositionAction { get; private set; }

    /// <summary>
    /// Each validation exception is compared with this value before its dialog is shown. The
    /// exception handler sets it back to null at the end of every main-window pass.
    /// </summary>
    ValidationException lastShownException;
    /// <summary>
    /// InitializeComponent must run first, so that components already holds the four
    /// designer-created actions when RegisterActions receives it.
    /// </summary>
    public GeneralWinMainWindowController()
    {
        InitializeComponent();
        RegisterActions(components);
    }

    /// <summary>
    /// Order matters here. Editor handlers are reset before modules re-register theirs, the
    /// language and regional menus are filled, the exception hook is attached, permissions are
    /// applied, the menus are loaded, and the help action is deactivated under named conditions.
    /// The helper hooks and the timer come last.
    /// </summary>
    protected override void OnActivated()
    {
        base.OnActivated();
		// Clearing first means each activation starts from the handlers of the loaded modules, so
		// repeated activations do not register the same handler twice.
		ElrivioEditorManagerWin.ClearEditorHandlers();
		HandleLanguageActionOnActivated(ElrivioApplication, LanguageAction, LanguageXafActionType.LanguageAction);
        HandleRegionalFormatActionOnActivated(ElrivioApplication, RegionalFormatAction, RegionalFormatXafActionType.RegionalFormatAction);

        // Modules whose GetEditorHandlerWin returns null contribute nothing.
        foreach (var module in Application.Modules.OfType<IElrivioXafModuleWin>())
        {
            var editorHandler = module.GetEditorHandlerWin();
            if (editorHandler != null)
            {
                ElrivioEditorManagerWin.RegisterEditorHandler(editorHandler);
            }
        }

        ((WinApplication)Application).CustomHandleException += GeneralWinMainWindowController_CustomHandleException;

        PermissionHelper.SetActiveByActionPermissions(DashboardAction);
        PermissionHelper.SetActiveByActionPermissions(ResizeWindowAction);
        // Passing false reads dashboards from StoredObjectCacheManager without rebuilding the
        // cache from the database.
        ReloadDashboardItems(forceDatabaseReload: false);
        ReloadWindowResizeMenuItems();

        // Each OpenViewAction is activated or deactivated according to type-level security.
        Actions.OfType<OpenViewAction>().SetActiveByTypeSecurity();

        // Each Active key names the condition that failed, and a false value under any key
        // deactivates the action. For example, a ConfluenceUrl of "   " is treated as blank and
        // sets the "...ConfluenceUrl is not empty" key to false.
        if (Application.Model?.Options is IElrivioModelOptions model)
        {
            if (string.IsNullOrWhiteSpace(model.ConfluenceUrl))
            {
                OpenOnlineDocumentationAction.Active[$"{nameof(IElrivioModelOptions)}.{nameof(IElrivioModelOptions.ConfluenceUrl)} is not empty"] = false;
            }
        }
        else
        {
            OpenOnlineDocumentationAction.Active[$"{nameof(Application)}.{nameof(Application.Model)}.{nameof(Application.Model.Options)} is not of type {nameof(IElrivioModelOptions)}"] = false;
        }

        // Checked independently of the options test above, so both keys can be false at the same
        // time.
        if (ElrivioApplication.ContextHelpManager == null)
        {
            OpenOnlineDocumentationAction.Active[$"{nameof(ElrivioApplication)}.{nameof(ElrivioApplication.ContextHelpManager)} is not null"] = false;
        }

        PromptOnExitActivated();
        NavbarChangingActivated();
        ReloadTabActionItems();
        // Keeps _docManager current whenever the window template is replaced.
        Window.TemplateChanged += Window_TemplateChanged;
        XafTimer.Activate(this);
        // Adds a separate Active key on top of the one set by SetActiveByActionPermissions above.
        // The action shows only if both are true.
        DashboardAction.Active[$"Has read permission for {nameof(DashboardData)} type"] = PermissionHelper.HasReadPermission(typeof(DashboardData));
    }

    private void Window_TemplateChanged(object sender, EventArgs e)
    {
        // The template is cast to IDocumentsHostWindow, so a main template that does not implement
        // it throws InvalidCastException here.
        LoadDataFromWindowTemplateForLanguageAction();
    }

    protected override void OnDeactivated()
    {
		// Detaches what OnActivated and its helpers attached. The model-dependent cache is cleared
		// before base.OnDeactivated runs.
		Window.TemplateChanged -= Window_TemplateChanged;
		XafTimer.Deactivate(this);
		WinXafCache.ClearModelDependentCache();
		((WinApplication)Application).CustomHandleException -= GeneralWinMainWindowController_CustomHandleException;
		PromptOnExitDeactivated();
		NavbarChangingDeactivated();

		base.OnDeactivated();
	}

    /// <summary>
    /// Walks the exception's InnerException chain to the first ValidationException. If that
    /// exception carries an Error outcome and nobody has handled it yet, it shows the result dialog
    /// and marks the event handled. For example, a wrapper exception whose inner exception is a
    /// ValidationException is found after one loop step.
    /// </summary>
    private void GeneralWinMainWindowController_CustomHandleException(object sender, CustomHandleExceptionEventArgs e)
    {
        if (Application != null)
        {
            // Handles the event only when this controller belongs to the main window, or when no
            // main window exists yet, so that one dialog is shown per exception.
            if (Window == Application.MainWindow || Application.MainWindow == null)
            {
                var ve = e.Exception as ValidationException;
                var exception = e.Exception;
                // When e.Exception is itself a ValidationException, the loop body never runs.
                // Otherwise the loop stops at the first validation exception or at the end of the
                // chain.
                while (ve == null && exception.InnerException != null)
                {
                    exception = exception.InnerException;
                    if (exception is ValidationException innerValidationException)
                    {
                        ve = innerValidationException;
                    }
                }

                // Results with warning or information outcomes fall through, and e.Handled stays
                // unchanged.
                if (ve != null && !e.Handled && ve.Result != null
                    && ve.Result.ValidationOutcome == ValidationOutcome.Error)
                {
                    if (!ve.Equals(lastShownException))
                    {
                        ShowValidationError(ve);
                    }

                    e.Handled = true;
                }

                lastShownException = null;
            }
        }
    }

    /// <summary>
    /// Wraps the validation result in a ValidationResultDialog object in a new object space and
    /// opens its detail view as a modal popup. The popup has only a Close button: the accept action
    /// is hidden and the cancel action is relabelled.
    /// </summary>
    private void ShowValidationError(ValidationException validationException)
    {
        var os = Application.CreateElrivioObjectSpace();
        ValidationResultDialog dialog = new ValidationResultDialog(validationException.Result, os.ElrivioUnitOfWork);
        DetailView view = Application.CreateDetailView(os, dialog);

        var showViewParameters = new ShowViewParameters(view);
        showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
        showViewParameters.Context = TemplateContext.PopupWindow;

        var dialogController = new DialogController();
        // Uses the localized "Close" text from the "DialogButtons" group, with "Close" as the
        // fallback, and reuses it as the tooltip.
        dialogController.CancelAction.Caption = CaptionHelper.GetLocalizedText("DialogButtons", "Close", "Close");
        dialogController.CancelAction.ToolTip = dialogController.CancelAction.Caption;
        // The |= keeps any existing meaning flags and adds Cancel.
        dialogController.CancelAction.ActionMeaning |= ActionMeaning.Cancel;
        dialogController.AcceptAction.Active.SetItemValue("Showing validation results", false);
        showViewParameters.Controllers.Add(dialogController);

        // Both handlers are local functions that capture view. View_Disposing removes both, so the
        // view releases them when it is disposed.
        view.ControlsCreated += View_ControlsCreated;
        view.Disposing += View_Disposing;

        Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(Frame, null));

        void View_ControlsCreated(object sender, EventArgs e)
        {
            // Applies only when the "StaticImage" item is an image editor backed by a PictureEdit:
            // the SVG is shown at 48x48 on a transparent background.
            if (view.FindItem("StaticImage") is ImagePropertyEditor imageEditor
                && imageEditor.Control is PictureEdit pictureEdit)
            {
                pictureEdit.SvgImageSize = new Size(48, 48);
                pictureEdit.BorderStyle = BorderStyles.Default;
                pictureEdit.BackColor = Color.Transparent;
            }
        }

        void View_Disposing(object sender, CancelEventArgs e)
        {
            var disposingView = (DetailView)sender;
            disposingView.Disposing -= View_Disposing;
            disposingView.ControlsCreated -= View_ControlsCreated;
        }
    }

    /// <summary>
    /// Subscribed by CheckDatabaseTime only when the comparison is enabled. Each system time change
    /// re-reads the configuration in a fresh object space. On a mismatch it shows a message and
    /// queues Application.Exit through BeginInvoke on the main form's UI thread.
    /// </summary>
    private void SystemEvents_TimeChanged(object sender, EventArgs e)
    {
        if (Application != null)
        {
            using var objectSpace = Application.CreateElrivioObjectSpace();
            var timeCompare = FindClientAndDatabaseTimeCompareConfiguration(objectSpace);
            if (timeCompare != null)
            {
                if (timeCompare.IsClientAndDatabaseTimeCompareEnabled &&
                    DiffClientAndDatabaseTime.IsClientTimeDiffrentThanDatabase(
                        objectSpace.ElrivioUnitOfWork, timeCompare))
                {
                    XtraMessageBox.Show(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_SystemEventsTimeChanged_InvalidTime,
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_SystemEventsTimeChanged_DifferentTime,
                        MessageBoxButtons.OK);
                    // If the template is not a Form, the message is shown but the application
                    // keeps running.
                    if (Window.Template is Form mainForm)
                    {
                        mainForm.BeginInvoke(
                            new MethodInvoker(System.Windows.Forms.Application.Exit));
                    }
                }
            }
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself on the first main-window template change, so the
    /// database time check runs once per main window.
    /// </summary>
    private void Window_ClientAndDatabaseTemplateChanged(object sender, EventArgs e)
    {
        var window = (Window)sender;
        if (window.IsMain)
        {
            window.TemplateChanged -= Window_ClientAndDatabaseTemplateChanged;
            if (!CheckDatabaseTime())
            {
                ShutDownApplicationAfterStart();
            }
        }
    }

    /// <summary>
    /// BeginInvoke needs a window handle, so the exit is queued from HandleCreated instead of being
    /// invoked directly. This lets it run while the form is still being built.
    /// </summary>
    private void ShutDownApplicationAfterStart()
    {
        // Code to turn off the application
        var mainForm = Window.Template as Form;
        if (mainForm != null)
        {
            mainForm.HandleCreated += (s, args) => { mainForm.BeginInvoke(new MethodInvoker(System.Windows.Forms.Application.Exit)); };
        }
    }

    /// <summary>
    /// Finds the module by exact type equality, so a subclass of GeneralWindowsFormsModule does not
    /// match. When the module has no configuration type, it shows a message and returns null.
    /// </summary>
    private Type FindClientAndDatabaseTimeCompareConfigurationType()
    {
        GeneralWindowsFormsModule module =
            (GeneralWindowsFormsModule)Application.Modules.FirstOrDefault(m => m.GetType() ==
                typeof(GeneralWindowsFormsModule));
        if (module.ClientAndDatabaseTimeCompareConfigurationType == null)
        {
            XtraMessageBox.Show(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_FindClientAndDatabaseTimeCompareConfigurationType_Message,
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_FindClientAndDatabaseTimeCompareConfigurationType_MissingController,
                MessageBoxButtons.OK);
        }

        return module.ClientAndDatabaseTimeCompareConfigurationType;
    }

    /// <summary>
    /// Returns the first stored object of the configured type. It returns null when no type is
    /// configured, when no object exists, or when the object does not implement the interface.
    /// </summary>
    private IClientAndDatabaseTimeCompareConfiguration FindClientAndDatabaseTimeCompareConfiguration(
        IObjectSpace objectSpace)
    {
        IClientAndDatabaseTimeCompareConfiguration timeCompare = null;

        var type = FindClientAndDatabaseTimeCompareConfigurationType();
        if (type != null)
        {
            timeCompare = objectSpace.FindObject(type, null) as IClientAndDatabaseTimeCompareConfiguration;
        }

        return timeCompare;
    }

    /// <summary>
    /// Returns true unless the comparison is enabled and the client and database times differ. The
    /// TimeChanged subscription is made whenever the comparison is enabled, even when the first
    /// check already fails. With no configuration object the result is true and nothing is
    /// subscribed.
    /// </summary>
    private bool CheckDatabaseTime()
    {
        var dbTimeOK = true;

        using var objectSpace = Application.CreateElrivioObjectSpace();
        var timeCompare = FindClientAndDatabaseTimeCompareConfiguration(objectSpace);
        if (timeCompare != null)
        {
            if (timeCompare.IsClientAndDatabaseTimeCompareEnabled)
            {
                SystemEvents.TimeChanged += SystemEvents_TimeChanged;
                dbTimeOK = !DiffClientAndDatabaseTime.IsClientTimeDiffrentThanDatabase(
                    objectSpace.ElrivioUnitOfWork, timeCompare);
                if (!dbTimeOK)
                {
                    XtraMessageBox.Show(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_CheckDatabaseTime_Message,
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_CheckDatabaseTime_DifferentTime,
                        MessageBoxButtons.OK);
                }
            }
        }

        return dbTimeOK;
    }

    private void FeedbackFormActionn_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        ((BaseWinApplication)Application).ShowReporter(ErrorReporterType.User, null);
    }

    /// <summary>
    /// Copies the current option values from the application model into a new
    /// DesktopApplicationSettings object for the popup. Application.Model.Options must implement
    /// all four option interfaces, or the casts throw.
    /// </summary>
    private void ShowDesktopApplicationSettingsAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
    {
        var os = Application.CreateObjectSpace();
        var settings = os.CreateObject<DesktopApplicationSettings>();
        settings.IsPromptOnExitEnabled = ((IModelPromptOnExit)Application.Model.Options).IsPromptOnExitEnabled;
        settings.IsDiagnosticInfoEnabled = ((IModelDiagnosticInfo)Application.Model.Options).IsDiagnosticInfoEnabled;
        settings.IsNotificationAlerterEnabled = ((IModelNotificationAlerter)Application.Model.Options).IsNotificationAlerterEnabled;
        settings.AutomaticRefreshEnabled = ((IModelRefreshOptions)Application.Model.Options).GlobalAutomaticRefreshEnabled;
        settings.AutomaticRefreshIntervalInMinutes = ((IModelRefreshOptions)Application.Model.Options).GlobalAutomaticRefreshIntervalInMinutes;

        var view = Application.CreateDetailView(os, settings);

        e.View = view;
    }

    private void ShowDesktopApplicationSettingsAction_Execute(object sender, PopupWindowShowActionExecuteEventArgs e)
    {
        // Writes the popup values back to the application model options. Nothing is committed to
        // the database here.
        var settings = (DesktopApplicationSettings)e.PopupWindowViewCurrentObject;

        ((IModelPromptOnExit)Application.Model.Options).IsPromptOnExitEnabled = settings.IsPromptOnExitEnabled;
        ((IModelDiagnosticInfo)Application.Model.Options).IsDiagnosticInfoEnabled = settings.IsDiagnosticInfoEnabled;
        ((IModelNotificationAlerter)Application.Model.Options).IsNotificationAlerterEnabled = settings.IsNotificationAlerterEnabled;
        ((IModelRefreshOptions)Application.Model.Options).GlobalAutomaticRefreshEnabled = settings.AutomaticRefreshEnabled;
        ((IModelRefreshOptions)Application.Model.Options).GlobalAutomaticRefreshIntervalInMinutes = settings.AutomaticRefreshIntervalInMinutes;
    }

    /// <summary>
    /// Runs when a window is assigned, before its template exists. Only main windows get the two
    /// one-shot startup handlers. The wizard handler is subscribed first, so it is invoked before
    /// the time check. Every window gets the prompt-on-exit hook.
    /// </summary>
    protected override void OnWindowChanging(Window window)
    {
        base.OnWindowChanging(window);
        if (window.IsMain)
        {
            window.TemplateChanged += Window_ConfigurationWizardStartup_TemplateChanged;
            window.TemplateChanged += Window_ClientAndDatabaseTemplateChanged;
        }

        PromptOnExitWindowChanging(window);
    }

    private void TabHeaderLocationActionOnExecute(SingleChoiceExecuteContext context)
    {
        // The selected location is saved on the user's database record and committed before it is
        // applied to the window through the template controller.
        var layoutLocation = context.GetSelectedItemData<ElrivioLayoutLocation>();
        using (var unitOfWork = ElrivioApplication.CreateUnitOfWork())
        {
            var user = unitOfWork.GetCurrentUserFromDatabase();
            user.TabHeaderLocation = layoutLocation;
            unitOfWork.CommitChanges();
        }

        Window.GetController<ElrivioWinWindowTemplateController>().SetTabHeaderLocation(layoutLocation);
    }

    /// <summary>
    /// Rebuilds all three tab menus from the enum values with translated captions. Image names
    /// follow "Enum_&lt;Type&gt;_&lt;Value&gt;", for example "Enum_ElrivioPosition_Left".
    /// </summary>
    private void ReloadTabActionItems()
    {
        // All three actions stay in update mode while they are rebuilt. The finally block ends the
        // updates in reverse order, even if a translation lookup throws.
        try
        {
            TabHeaderLocationAction.BeginUpdate();
            TabHeaderOrientationAction.BeginUpdate();
            NewTabPositionAction.BeginUpdate();
            TabHeaderLocationAction.Items.Clear();
            TabHeaderOrientationAction.Items.Clear();
            NewTabPositionAction.Items.Clear();

            foreach (ElrivioLayoutLocation location in Enum.GetValues<ElrivioLayoutLocation>())
            {
                string caption = XpoCache.FindTranslation(location);
                string imageName = $"Enum_{nameof(ElrivioLayoutLocation)}_{location}";
                TabHeaderLocationAction.AddItem(
                    location.ToString(),
                    caption,
                    location,
                    imageName: imageName);
            }

            foreach (ElrivioOrientation orientation in Enum.GetValues<ElrivioOrientation>())
            {
                string caption = XpoCache.FindTranslation(orientation);
                string imageName = $"Enum_{nameof(ElrivioOrientation)}_{orientation}";
                TabHeaderOrientationAction.AddItem(
                    orientation.ToString(),
                    caption,
                    orientation,
                    imageName: imageName);
            }

            foreach (ElrivioPosition position in Enum.GetValues<ElrivioPosition>())
            {
                string caption = XpoCache.FindTranslation(position);
                string imageName = $"Enum_{nameof(ElrivioPosition)}_{position}";
                NewTabPositionAction.AddItem(
                    position.ToString(),
                    caption,
                    position,
                    imageName: imageName);
            }
        }
        finally
        {
            NewTabPositionAction.EndUpdate();
            TabHeaderOrientationAction.EndUpdate();
            TabHeaderLocationAction.EndUpdate();
        }
    }

    private void TabHeaderOrientationActionOnExecute(SingleChoiceExecuteContext context)
    {
        // Same save-then-apply pattern as the tab header location, for the orientation.
        var orientaion = context.GetSelectedItemData<ElrivioOrientation>();
        using (var unitOfWork = ElrivioApplication.CreateUnitOfWork())
        {
            var user = unitOfWork.GetCurrentUserFromDatabase();
            user.TabHeaderOrientation = orientaion;
            unitOfWork.CommitChanges();
        }

        Window.GetController<ElrivioWinWindowTemplateController>().SetTabHeaderOrientation(orientaion);
    }

    private void NewTabPositionActionOnExecute(SingleChoiceExecuteContext context)
    {
        // Same save-then-apply pattern, for the position where new tabs open.
        var position = context.GetSelectedItemData<ElrivioPosition>();
        using (var unitOfWork = ElrivioApplication.CreateUnitOfWork())
        {
            var user = unitOfWork.GetCurrentUserFromDatabase();
            user.NewTabPosition = position;
            unitOfWork.CommitChanges();
        }

        Window.GetController<ElrivioWinWindowTemplateController>().SetNewTabPosition(position);
    }

    /// <summary>
    /// Rebuilds the dashboard menu. The manage item comes first, followed by every cached dashboard
    /// sorted by caption, with a separator before the first dashboard. For example, dashboards
    /// "Sales" and "Costs" give Manage, then Costs with BeginGroup set, then Sales. When
    /// forceDatabaseReload is true, the dashboard cache is first rebuilt from a new session.
    /// </summary>
    public void ReloadDashboardItems(bool forceDatabaseReload)
    {
        try
        {
            DashboardAction.BeginUpdate();
            DashboardAction.Items.Clear();
            var actionCaption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_Dashboard_Win_Controllers_DashboardWindowController_ReloadDashboardItems_ManageDashboardsCaption;
            // The manage item's caption comes from resources and its image from the action itself,
            // so it looks like the action button.
            DashboardAction.Items.Add(new ChoiceActionItem(actionCaption, DASHBOARDS_ACTION_MANAGE_ID)
            {
                ImageName = DashboardAction.ImageName
            });
            using IElrivioSession os = UnitOfWorkFactory.CreateSession();

            if (forceDatabaseReload)
            {
                VELTETOR.Enterprise.Xaf.Code.StoredObjects.StoredObjectCacheManager.RecraeteCache(os, VELTETOR.Enterprise.Xaf.Code.StoredObjects.StoredObjectType.Dashboard);
            }

            var dashboards = VELTETOR.Enterprise.Xaf.Code.StoredObjects.StoredObjectCacheManager.GetStoredDashboards();
            List<ChoiceActionItem> items = new List<ChoiceActionItem>(dashboards.Length);
            foreach (var dashboard in dashboards)
            {
                // The item id is the Guid's string and its data is the Guid itself, which
                // DashboardAction_Execute recognizes by type.
                var item = new ChoiceActionItem(dashboard.Guid.ToString(), dashboard.Caption, dashboard.Guid);
                items.Add(item);
            }

            var isFirstItemInGroup = true;
            foreach (ChoiceActionItem item in items.OrderBy(x => x.Caption))
            {
                item.BeginGroup = isFirstItemInGroup;
                isFirstItemInGroup = false;
                DashboardAction.Items.Add(item);
            }
        }
        finally
        {
            DashboardAction.EndUpdate();
        }
    }

    /// <summary>
    /// The manage item opens the DashboardData list view in a new window. A Guid item loads that
    /// dashboard in a new object space and opens its detail view. If the Guid no longer exists, a
    /// user-facing exception with code 1001 is thrown.
    /// </summary>
    private void DashboardAction_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
    {
        if (e.SelectedChoiceActionItem != null)
        {
            // A Guid's string form never equals the manage id, so dashboard items always reach the
            // Guid branch.
            if (e.SelectedChoiceActionItem.Data.ToString() == DASHBOARDS_ACTION_MANAGE_ID)
            {
                DevExpress.ExpressApp.ListView view = Application.CreateListView(typeof(DashboardData), true);
                e.ShowViewParameters.CreatedView = view;
                e.ShowViewParameters.TargetWindow = TargetWindow.NewWindow;
                e.ShowViewParameters.CreateAllControllers = true;
            }
            else if (e.SelectedChoiceActionItem.Data is Guid guid)
            {
                var os = Application.CreateElrivioObjectSpace();
                var result = os.GetObjectByIdentifier<DashboardData>(guid);
                if (result == null)
                {
                    throw ResponsibleActorException.User(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_Dashboard_Win_Controllers_DashboardWindowController_DashboardAction_Execute_DashboardDeletedByAnotherUser, null, 1001);
                }

                DetailView view = Application.CreateDetailView(os, result);
                e.ShowViewParameters.CreatedView = view;
                e.ShowViewParameters.TargetWindow = TargetWindow.NewWindow;
                e.ShowViewParameters.CreateAllControllers = true;
            }
        }
    }

    /// <summary>
    /// Builds resize items from the comma-separated ResizerMenuItems option. For example,
    /// "1024x768,,1280x1024" gives two items, because the empty entry is skipped. When the option
    /// is blank or the options type differs, the existing items are left untouched.
    /// </summary>
    private void ReloadWindowResizeMenuItems()
    {
        if (Application.Model?.Options is IElrivioModelWinOptions settings)
        {
            if (!string.IsNullOrWhiteSpace(settings.ResizerMenuItems))
            {
                try
                {
                    ResizeWindowAction.BeginUpdate();
                    ResizeWindowAction.Items.Clear();
                    foreach (var size in settings.ResizerMenuItems.Split(','))
                    {
                        if (!string.IsNullOrEmpty(size))
                        {
                            var menuItem = new ChoiceActionItem();
                            menuItem.Caption = size;
                            menuItem.Data = size;

                            ResizeWindowAction.Items.Add(menuItem);
                        }
                    }
                }
                finally
                {
                    ResizeWindowAction.EndUpdate();
                }
            }
        }
    }

    /// <summary>
    /// The form is set back to Normal before its Size is changed, so the new size applies to the
    /// window as shown rather than only to its restore bounds. Items without data throw.
    /// </summary>
    private void ResizeWindowAction_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
    {
        var form = Frame.Template as Form;
        if (form != null)
        {
            if (e.SelectedChoiceActionItem.Data != null)
            {
                form.WindowState = FormWindowState.Normal;
                var mainFormSize = GetSizeFromString(e.SelectedChoiceActionItem.Data.ToString());
                form.Size = mainFormSize;
            }
            else
            {
                throw new InvalidOperationException("Selected choice action item has no data!");
            }
        }
    }

    /// <summary>
    /// Parses "WxH". For example, "1024x768" splits into "1024" and "768" and gives Size(1024,
    /// 768). "1024" or "1024X768" (capital X) yields one part and throws InvalidOperationException,
    /// while "1024xabc" makes int.Parse throw FormatException.
    /// </summary>
    private Size GetSizeFromString(string size)
    {
        var mainFormSize = Size.Empty;
        string[] ar = size.Split('x');
        if (ar.Length == 2)
        {
            var width = int.Parse(ar[0]);
            var height = int.Parse(ar[1]);
            mainFormSize = new Size(width, height);
        }
        else
        {
            throw new InvalidOperationException(
                "Could not parse a window size from the specified string: " +
                "'" + size + "'" + "! It is necessary to set the date to the size required in the format eg: '1024x768'");
        }

        return mainFormSize;
    }

    /// <summary>
    /// Raised by ReloadApplicationLocalization only when it receives a non-blank language code.
    /// </summary>
    public event EventHandler<LanguageChangedArgs> OnLanguageChanged;

    #region LanguageActions

    /// <summary>
    /// Open documents are closed before the switch. The default key switches to the developer
    /// language. Any other code is saved as the user's language, committed, and then applied.
    /// Finally the UI captions are reloaded with the selected code.
    /// </summary>
    private void LanguageActionActionOnExecute(SingleChoiceExecuteContext context)
    {
        var selectedLangCode = context.GetSelectedItem().Data?.ToString();
        if (string.IsNullOrWhiteSpace(selectedLangCode))
        {
            throw new InvalidOperationException("Selected choice action item has no data!");
        }

        _docManager?.View.Controller.CloseAll();

        if (selectedLangCode == DEFAULT_LANGUAGE_KEY)
        {
            XafLanguageHelper.HandleDeveloperLanguage(Application);
        }
        else
        {
            using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
            {
                PermissionPolicyUser user = unitOfWork.GetCurrentUserFromDatabase();
                // FromCode turns the item's code, produced earlier by ToCode, back into the
                // language value.
                user.Language = ElrivioLanguageExtension.FromCode(selectedLangCode);

                unitOfWork.CommitChanges();
                XafLanguageHelper.HandleLanguageForUser(Application, user);
            }
        }

        ReloadApplicationLocalization(selectedLangCode);
    }

    /// <summary>
    /// Saves the chosen format on the user record, then sets the application culture from the
    /// current local language combined with the new format. Only the captions of the existing items
    /// are refreshed afterwards.
    /// </summary>
    private void RegionalFormatActionOnExecute(SingleChoiceExecuteContext context)
    {
        ElrivioRegionalFormat newRegionalFormat = context.GetSelectedItemData<ElrivioRegionalFormat>();
        _docManager?.View.Controller.CloseAll();
        using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
        {
            PermissionPolicyUser user = unitOfWork.GetCurrentUserFromDatabase();
            user.RegionalFormat = newRegionalFormat;

            unitOfWork.CommitChanges();
            GlobalizationManager.SetApplicationLanguage(XpoCache.Localization.LocalLanguage, user.RegionalFormat);
            XafLanguageHelper.HandleLanguage(ElrivioApplication, false);
        }

        UpdateRegionalFormatActionItemsCaption(ElrivioApplication, RegionalFormatAction, RegionalFormatXafActionType.RegionalFormatAction);
    }

    /// <summary>
    /// A system account always gets the language menu. Other users need the localization module to
    /// be active and more than one supported language. For example, a single supported language for
    /// a normal user returns false, and the items are cleared.
    /// </summary>
    public static bool AreLanguageActionsEnabled(IElrivioXafApplication application)
    {
        return application.HasCurrentUserSystemAccount() 
               || (XpoCache.Localization.SupportedLanguages.Count > 1 
                   && application.ElrivioModules.Localization.IsActive);
    }

    /// <summary>
    /// Unlike languages, there is no minimum count: an active localization module is enough.
    /// </summary>
    public static bool AreRegionalFormatActionsEnabled(IElrivioXafApplication application)
    {
        return application.HasCurrentUserSystemAccount()
               || application.ElrivioModules.Localization.IsActive;
    }

    /// <summary>
    /// Rebuilds a language menu. For LanguageAction, a developer-language item comes first,
    /// followed by a separator and one item per supported language. The item whose data equals the
    /// current aspect is selected and gets the check image. LanguageAction reads the aspect from
    /// the model, and ChangeApplicationLanguageAction reads the global culture's two-letter name.
    /// </summary>
    public static void HandleLanguageActionOnActivated(BaseWinApplication application,
        SingleChoiceAction action, LanguageXafActionType languageActionType)
    {
        if (!AreLanguageActionsEnabled(application))
        {
            action.Items.Clear();
            return;
        }

        String currentAspect = null;
        if (languageActionType == LanguageXafActionType.LanguageAction)
        {
            currentAspect = GetCurrentAspectFromModel((ModelApplicationBase)application.Model);
        }
        else if (languageActionType == LanguageXafActionType.ChangeApplicationLanguageAction)
        {
            currentAspect = XpoCache.Localization.GlobalLanguageCulture.TwoLetterISOLanguageName;
        }

        var dataAndText = new List<(string, string)>();
        if (languageActionType == LanguageXafActionType.LanguageAction)
        {
            dataAndText.Add((DEFAULT_LANGUAGE_KEY, LocalizationResource.DeveloperLanguage));
        }

        foreach (var language in application.GetSupportedLanguages())
        {
            var languageName = GetLanguageCaption(language, languageActionType);
            dataAndText.Add((language.ToCode(), languageName));
        }

        try
        {
            action.BeginUpdate();
            if (languageActionType == LanguageXafActionType.LanguageAction)
            {
                action.ConfirmationMessage = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_ChooseLanguageDialogDescription;
            }
            action.Items.Clear();

            string previous = null;
            ChoiceActionItem current = null;
            foreach (var item in dataAndText)
            {
                var data = item.Item1;
                var text = item.Item2;

                var choiceActionItem = new ChoiceActionItem()
                {
                    Caption = text,
                    Data = data,
                    ImageName = null,
                    Shortcut = null,
                    ToolTip = null
                };

                // Only the item directly after the developer item gets BeginGroup, which draws a
                // single separator.
                if (previous == DEFAULT_LANGUAGE_KEY)
                {
                    choiceActionItem.BeginGroup = true;
                }

                action.Items.Add(choiceActionItem);

                // An item becomes current when its data equals currentAspect. A blank model aspect
                // has already been mapped to the default key, so the developer item matches in
                // that case.
                if (data == DEFAULT_LANGUAGE_KEY
                        && currentAspect == DEFAULT_LANGUAGE_KEY)
                {
                    current = choiceActionItem;
                }
                else if (data == currentAspect)
                {
                    current = choiceActionItem;
                }

                previous = data;
            }

            // Action types other than the two listed still get the selection, but without the
            // check image.
            if (current != null)
            {
                //LanguageXafActionType.LanguageAction is shown next to the username.
                //LanguageXafActionType.ChangeApplicationLanguageAction ist shown in the settings window (start page)
	            if (languageActionType == LanguageXafActionType.LanguageAction || languageActionType == LanguageXafActionType.ChangeApplicationLanguageAction)
	            {
                    current.ImageName = "General_Check";
                }
            }

            // SelectedItem is null when no item matched the current aspect.
            action.SelectedItem = current;
        }
        finally
        {
            action.EndUpdate();
        }
    }

    /// <summary>
    /// Refreshes UI text after a language or format change: ribbon captions, the transfer button,
    /// the cached win actions, the test-mode text and notification event codes. Tab items are
    /// rebuilt and OnLanguageChanged is raised only when a language code is passed. Language and
    /// regional captions, and the status message, are updated last.
    /// </summary>
    public void ReloadApplicationLocalization(string languageCode = null)
    {
        var mainForm = Window.Template as IRibbonFormTemplate;
        if (mainForm != null)
        {
            var factory = ElrivioApplication.FrameTemplateFactory as IElrivioTemplateFactory;
            factory?.RefreshRibbonCaptions(mainForm);

            var documentsTemplate = mainForm as IDocumentTransferTemplate;
            documentsTemplate?.CreateTransferButton();
            mainForm.Refresh();
        }

        var winActionManager = WinActionManager.GetActionManagerInstance();
        // The cached actions are copied to an array before ClearCache, so each one can be re-added
        // against the current model afterwards.
        var cachedActions = winActionManager.GetAllCachedWinActions().ToArray();
        winActionManager.ClearCache();
        foreach (var action in cachedActions)
        {
            winActionManager.UpdateActionCache(action.ActionId, Application.Model);
        }

        var ribbon = Frame.Template as MainRibbonForm;
        if (ribbon != null)
        {
            TemplateFactory.UpdateTestModeText(ribbon, ElrivioApplication);
        }

        NotificationManager.RefreshEventCodesTranslation();
        if (!string.IsNullOrWhiteSpace(languageCode))
        {
            OnLanguageChanged?.Invoke(this, new LanguageChangedArgs(languageCode));
            ReloadTabActionItems();
        }
        WinXafCache.ClearModelDependentCache();
        LanguageAction.ConfirmationMessage = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_ChooseLanguageDialogDescription;
        UpdateLanguageActionItemsCaption(ElrivioApplication, LanguageAction, LanguageXafActionType.LanguageAction);
        UpdateRegionalFormatActionItemsCaption(ElrivioApplication, RegionalFormatAction, RegionalFormatXafActionType.RegionalFormatAction);
        Frame.GetController<ElrivioWinWindowTemplateController>()?.UpdateWindowStatusMessage();
    }

    /// <summary>
    /// Returns the translated language name. The resource suffix is added in parentheses for the
    /// global language, except for ChangeApplicationLanguageAction. For example, if the global
    /// language is German, its item reads "&lt;German translation&gt; (&lt;suffix&gt;)".
    /// </summary>
    private static string GetLanguageCaption(ElrivioLanguage language, LanguageXafActionType type)
    {
        var captionSuffix = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_FillSingleChoiceActionWithKnownLanguages_Default;
        var result = XpoCache.FindTranslation(language);
        if (type != LanguageXafActionType.ChangeApplicationLanguageAction)
        {
            if (language == XpoCache.Localization.GlobalLanguage)
            {
                result += $" ({captionSuffix})";
            }
        }
        return result;
    }

    /// <summary>
    /// Same pattern as GetLanguageCaption, but the suffix is added for the global regional format
    /// only for RegionalFormatAction and ChangeUserRegionalFormatAction.
    /// </summary>
    private static string GetRegionCaption(ElrivioRegionalFormat region, RegionalFormatXafActionType type)
    {
        var captionSuffix = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_FillSingleChoiceActionWithKnownLanguages_Default;
        var result = XpoCache.FindTranslation(region);
        if (type == RegionalFormatXafActionType.RegionalFormatAction ||
            type == RegionalFormatXafActionType.ChangeUserRegionalFormatAction)
        {
            if (region == XpoCache.Localization.GlobalRegionalFormat)
            {
                result += $" ({captionSuffix})";
            }
        }

        return result;
    }

    /// <summary>
    /// Updates captions and check images in place without rebuilding the items, so the selection
    /// survives. The (string) cast relies on every item's Data being a string, which holds for
    /// items built by HandleLanguageActionOnActivated.
    /// </summary>
    public static void UpdateLanguageActionItemsCaption(BaseWinApplication application, SingleChoiceAction action,
        LanguageXafActionType languageActionType)
    {
        try
        {
            action.BeginUpdate();
            foreach (var language in application.GetSupportedLanguages())
            {
                var choiceActionItem = action.Items.FirstOrDefault(x => (string)x.Data == language.ToCode());
                if (choiceActionItem != null)
                {
                    var caption = GetLanguageCaption(language, languageActionType);
                    choiceActionItem.Caption = caption;
                    if (action.SelectedItem == choiceActionItem &&
                        (languageActionType == LanguageXafActionType.LanguageAction ||
                         languageActionType == LanguageXafActionType.ChangeApplicationLanguageAction))
                    {
                        choiceActionItem.ImageName = "General_Check";
                    }
                    else
                    {
                        choiceActionItem.ImageName = null;
                    }
                }
            }

            // The developer item is not among the supported languages, so its caption and check
            // image are refreshed separately.
            var choiceActionItem1 = action.Items.FirstOrDefault(x => (string)x.Data == DEFAULT_LANGUAGE_KEY);
            if (choiceActionItem1 != null)
            {
                choiceActionItem1.Caption = LocalizationResource.DeveloperLanguage;
                if (action.SelectedItem == choiceActionItem1 &&
                    (languageActionType == LanguageXafActionType.LanguageAction ||
                     languageActionType == LanguageXafActionType.ChangeApplicationLanguageAction))
                {
                    choiceActionItem1.ImageName = "General_Check";
                }
                else
                {
                    choiceActionItem1.ImageName = null;
                }
            }
        }
        finally
        {
            action.EndUpdate();
        }
    }

    /// <summary>
    /// For example, "" or "  " returns "default", and "de" returns "de".
    /// </summary>
    public static string GetCurrentAspectFromModel(ModelApplicationBase model)
    {
        var aspect = model.CurrentAspect;
        if (String.IsNullOrWhiteSpace(aspect))
        {
            return DEFAULT_LANGUAGE_KEY;
        }

        return aspect;
    }

    /// <summary>
    /// Stores the template's DocumentManager, which the language and regional handlers use to close
    /// all documents before a switch.
    /// </summary>
    private void LoadDataFromWindowTemplateForLanguageAction()
    {
        IFrameTemplate template = Window.Template;
        _docManager = ((IDocumentsHostWindow)template).DocumentManager;
    }
    #endregion
    #region RegionalFormatActions

    /// <summary>
    /// Rebuilds the regional-format menu from every enum value, sorted by translated caption, and
    /// selects the local format (RegionalFormatAction) or the global format
    /// (ChangeApplicationRegionalFormatAction). For other action types the start value stays
    /// default(ElrivioRegionalFormat), so the member with value zero, if there is one, is selected.
    /// </summary>
    public static void HandleRegionalFormatActionOnActivated(BaseWinApplication application,
        SingleChoiceAction action, RegionalFormatXafActionType regionActionType)
    {
        if (!AreRegionalFormatActionsEnabled(application))
        {
            action.Items.Clear();
            return;
        }

        ElrivioRegionalFormat? selectedRegionalFormat = default(ElrivioRegionalFormat);
        if (regionActionType == RegionalFormatXafActionType.RegionalFormatAction)
        {
            selectedRegionalFormat = XpoCache.Localization.LocalRegionalFormat;
        }
        else if (regionActionType == RegionalFormatXafActionType.ChangeApplicationRegionalFormatAction)
        {
            selectedRegionalFormat = XpoCache.Localization.GlobalRegionalFormat;
        }

        var dataAndText = new List<(ElrivioRegionalFormat, string)>();

        // Sorting by caption means the menu follows the translated names, not the enum order. For
        // example, captions "Austria" and "Germany" come first and second whatever their enum
        // values are.
        foreach (var region in Enum.GetValues<ElrivioRegionalFormat>().Select(x => (x, GetRegionCaption(x, regionActionType))).OrderBy(x => x.Item2))
        {
            var regionFormat = region.Item1;
            var format = region.Item2;
            dataAndText.Add((regionFormat, format));
        }


        try
        {
            action.BeginUpdate();

            if (regionActionType == RegionalFormatXafActionType.RegionalFormatAction)
            {
                action.ConfirmationMessage =
                    LocalizationResource
                        .VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_RegionActionConfirmation;
            }

            action.Items.Clear();

            ChoiceActionItem current = null;
            foreach (var item in dataAndText)
            {
                var data = item.Item1;
                var text = item.Item2;

                var choiceActionItem = new ChoiceActionItem()
                {
                    Caption = text,
                    Data = data,
                    ImageName = null,
                    Shortcut = null,
                    ToolTip = null
                };

                action.Items.Add(choiceActionItem);

                // The comparison is a lifted nullable equality. It is true only when
                // selectedRegionalFormat has a value equal to data.
                if (data == selectedRegionalFormat)
                {
                    current = choiceActionItem;
                }
            }

            if (current != null)
            {
                //LanguageXafActionType.RegionalFormatAction is shown next to the username.
                //LanguageXafActionType.ChangeApplicationRegionalFormatAction ist shown in the settings window (start page)
	            if (regionActionType == RegionalFormatXafActionType.RegionalFormatAction || regionActionType == RegionalFormatXafActionType.ChangeApplicationRegionalFormatAction)
	            {
                    current.ImageName = "General_Check";
                }
            }

            action.SelectedItem = current;
        }
        finally
        {
            action.EndUpdate();
        }
    }

    /// <summary>
    /// Refreshes regional captions and check images in place. Items are matched by enum value, and
    /// items not found for a value are skipped.
    /// </summary>
    public static void UpdateRegionalFormatActionItemsCaption(BaseWinApplication application, SingleChoiceAction action,
        RegionalFormatXafActionType regionActionType)
    {
        try
        {
            action.BeginUpdate();
            foreach (ElrivioRegionalFormat region in Enum.GetValues<ElrivioRegionalFormat>())
            {
                // The cast assumes every item's Data is an ElrivioRegionalFormat.
                var choiceActionItem =
                    action.Items.FirstOrDefault(x => (ElrivioRegionalFormat)x.Data == region);
                if (choiceActionItem != null)
                {
                    var format = GetRegionCaption(region, regionActionType);
                    choiceActionItem.Caption = format;
                    //LanguageXafActionType.RegionalFormatAction is shown next to the username.
                    //LanguageXafActionType.ChangeApplicationRegionalFormatAction ist shown in the settings window (start page)
                    if (action.SelectedItem == choiceActionItem &&
                        (regionActionType == RegionalFormatXafActionType.RegionalFormatAction || regionActionType == RegionalFormatXafActionType.ChangeApplicationRegionalFormatAction))
                    {
                        choiceActionItem.ImageName = "General_Check";
                    }
                    else
                    {
                        choiceActionItem.ImageName = null;
                    }
                }
            }
        }
        finally
        {
            action.EndUpdate();
        }
    }

    #endregion

    /// <summary>
    /// Disposes the container that owns the designer-created actions before the base class disposes
    /// itself.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the four designer-style actions inside components, sets their ids, images and
    /// handlers, and adds them to Actions. TargetWindowType = Main makes this controller apply only
    /// to main windows.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ResizeWindowAction = new SingleChoiceAction(components);
        DashboardAction = new SingleChoiceAction(components);
        FeedbackFormAction = new SimpleAction(components);
        ShowDesktopApplicationSettingsAction = new PopupWindowShowAction(components);
        // 
        // ShowDesktopApplicationSettingsAction
        // 
        ShowDesktopApplicationSettingsAction.AcceptButtonCaption = null;
        ShowDesktopApplicationSettingsAction.CancelButtonCaption = null;
        ShowDesktopApplicationSettingsAction.Caption = "Options";
        ShowDesktopApplicationSettingsAction.Category = "Options";
        ShowDesktopApplicationSettingsAction.ConfirmationMessage = null;
        ShowDesktopApplicationSettingsAction.Id = "ShowDesktopApplicationSettingsAction";
        ShowDesktopApplicationSettingsAction.ImageName = "Action_ShowDesktopApplicationSettings";
        ShowDesktopApplicationSettingsAction.ToolTip = null;
        ShowDesktopApplicationSettingsAction.CustomizePopupWindowParams += ShowDesktopApplicationSettingsAction_CustomizePopupWindowParams;
        ShowDesktopApplicationSettingsAction.Execute += ShowDesktopApplicationSettingsAction_Execute;
        // 
        // FeedbackFormAction
        // 
        FeedbackFormAction.Caption = "Feedback Form";
        FeedbackFormAction.Category = "Feedback";
        FeedbackFormAction.ConfirmationMessage = null;
        FeedbackFormAction.Id = "FeedbackFormAction";
        FeedbackFormAction.ImageName = "Action_ExceptionReport";
        FeedbackFormAction.ToolTip = null;
        FeedbackFormAction.Execute += FeedbackFormActionn_Execute;
        // 
        // DashboardAction
        // 
        DashboardAction.Caption = "Dashboards";
        DashboardAction.Category = "Reports";
        DashboardAction.ConfirmationMessage = null;
        DashboardAction.Id = "DashboardAction";
        DashboardAction.ImageName = "Action_Dashboard";
        DashboardAction.ItemType = SingleChoiceActionItemType.ItemIsOperation;
        DashboardAction.PaintStyle = DevExpress.ExpressApp.Templates.ActionItemPaintStyle.Image;
        DashboardAction.TargetViewNesting = Nesting.Root;
        DashboardAction.ToolTip = null;
        DashboardAction.Execute += DashboardAction_Execute;
        // 
        // ResizeWindowAction
        // 
        ResizeWindowAction.Caption = "Resize Window";
        ResizeWindowAction.Category = "Windows";
        ResizeWindowAction.ConfirmationMessage = null;
        ResizeWindowAction.DefaultItemMode = DefaultItemMode.LastExecutedItem;
        ResizeWindowAction.Id = "ResizeWindowAction";
        ResizeWindowAction.ImageName = "Action_ResizeWindowAction";
        ResizeWindowAction.ItemType = SingleChoiceActionItemType.ItemIsOperation;
        ResizeWindowAction.PaintStyle = DevExpress.ExpressApp.Templates.ActionItemPaintStyle.CaptionAndImage;
        ResizeWindowAction.ToolTip = null;
        ResizeWindowAction.Execute += ResizeWindowAction_Execute;
        // 
        // GeneralWinMainWindowController
        // 
        Actions.Add(ResizeWindowAction);
        Actions.Add(DashboardAction);
        Actions.Add(FeedbackFormAction);
        Actions.Add(ShowDesktopApplicationSettingsAction);
        TargetWindowType = WindowType.Main;

    }

    #region NavbarChanging

    /// <summary>
    /// Pairs with NavbarChangingDeactivated, which removes the same TemplateChanged handler.
    /// </summary>
    private void NavbarChangingActivated()
    {
        base.OnActivated();
        Window.TemplateChanged += NavbarChanging_TemplateChanged;

    }

    private void NavbarChangingDeactivated()
    {
        Window.TemplateChanged -= NavbarChanging_TemplateChanged;
        base.OnDeactivated();
    }

    /// <summary>
    /// Applies the model's navigation expand level to the new template's navigation control. A
    /// tree-list nav bar is expanded now, again on each group switch, and gets key handling for
    /// tree lists added later. An accordion has its elements expanded level by level inside
    /// BeginUpdate/EndUpdate.
    /// </summary>
    private void NavbarChanging_TemplateChanged(object sender, EventArgs e)
    {
        if (Window.Template is IMainRibbonFormTemplate ribbonTemplate)
        {
            if (ribbonTemplate.NavigationControl is XafNavBarControl navBarControl)
            {
                if (navBarControl.ActionControl != null
                    && navBarControl.ActionControl.NavigationStyle == DevExpress.ExpressApp.Templates.ActionContainers.NavigationStyle.TreeList)
                {
                    // ActiveGroupChanged fires only on later switches, so the group that is active
                    // now is expanded directly.
                    ExpandTreeList(Application, GetTreeList(navBarControl.ActiveGroup));
                    navBarControl.ActiveGroupChanged += NavBar_ActiveGroupChanged;
                    navBarControl.ControlAdded += navBarControl_ControlAdded;
                    navBarControl.Disposed += xafNavBarControl_Disposed;
                }
            }
            else if (ribbonTemplate.NavigationControl is XafAccordionControl xafAccordionControl)
            {
                // Assumes the model's navigation items implement IElrivioModelNavigationItems.
                // Otherwise the cast throws.
                var level = ((IElrivioModelNavigationItems)((IModelApplicationNavigationItems)Application.Model).NavigationItems)
                    .NavigationItemsExpandLevel;
                try
                {
                    xafAccordionControl.BeginUpdate();

                    var collection = new List<AccordionControlElement>(xafAccordionControl.Elements);
                    ExpandElements(collection, level);
                }
                finally
                {
                    xafAccordionControl.EndUpdate();
                }
            }
        }

        // Local function that detaches all three nav bar handlers when the control is disposed.
        void xafNavBarControl_Disposed(object navBarSender, EventArgs navBarArgs)
        {
            (navBarSender as XafNavBarControl).Disposed -= xafNavBarControl_Disposed;
            (navBarSender as XafNavBarControl).ControlAdded -= navBarControl_ControlAdded;
            (navBarSender as XafNavBarControl).ActiveGroupChanged -= NavBar_ActiveGroupChanged;
        }
    }

    /// <summary>
    /// Expands breadth-first, one level per loop pass, and stops at finalLevel or when no children
    /// are left. For example, with finalLevel 2 the roots and their children get Expanded = true,
    /// but grandchildren do not. A finalLevel of 0 expands nothing.
    /// </summary>
    private void ExpandElements(List<AccordionControlElement> rootElements, Byte finalLevel)
    {
        var currentLevel = 0;
        // Works on a copy, so clearing the per-level list never empties the caller's list.
        var elementsPerLevel = new List<AccordionControlElement>(rootElements);
        var newElementsPerLevel = new List<AccordionControlElement>(40);
        while (elementsPerLevel.Count > 0 && currentLevel < finalLevel)
        {
            currentLevel++;
            newElementsPerLevel.Clear();
            foreach (var element in elementsPerLevel)
            {
                element.Expanded = true;
                if (element.Elements?.Count > 0)
                {
                    newElementsPerLevel.AddRange(element.Elements);
                }
            }
            elementsPerLevel.Clear();
            elementsPerLevel.AddRange(newElementsPerLevel);
        }
    }

    /// <summary>
    /// When a group container is added to the nav bar, a tree list that is its first control gets
    /// the Left/Right key handler. The tree list's Disposed handler detaches both handlers again.
    /// </summary>
    private void navBarControl_ControlAdded(object sender, ControlEventArgs e)
    {
        if (e.Control is NavBarGroupControlContainerWrapper container
                    && container.ControlContainer != null
                    && container.ControlContainer.Controls.Count > 0)
        {
            if (container.ControlContainer.Controls[0] is DevExpress.XtraTreeList.TreeList treeList)
            {
                treeList.KeyDown += TreeList_KeyDown;
                treeList.Disposed += TreeListDisposed;
            }
        }

        void TreeListDisposed(object treeListSender, EventArgs disposedArgs)
        {
            (treeListSender as DevExpress.XtraTreeList.TreeList).KeyDown -= TreeList_KeyDown;
            (treeListSender as DevExpress.XtraTreeList.TreeList).Disposed -= TreeListDisposed;
        }
    }

    /// <summary>
    /// Left collapses and Right expands the selected node, but only when exactly one node is
    /// selected and it has children. Other keys do nothing here.
    /// </summary>
    private void TreeList_KeyDown(object sender, KeyEventArgs e)
    {
        bool? expand = null;
        switch (e.KeyCode)
        {
            case Keys.Left:
                expand = false;
                break;
            case Keys.Right:
                expand = true;
                break;
        }

        if (expand != null)
        {
            if (sender is DevExpress.XtraTreeList.TreeList treeList)
            {
                if (treeList.Selection != null && treeList.Selection.Count == 1 &&
                    treeList.Selection[0].HasChildren)
                {
                    treeList.Selection[0].Expanded = expand.Value;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when there is no group or container, or when the container's first control is
    /// not a tree list.
    /// </summary>
    private DevExpress.XtraTreeList.TreeList GetTreeList(NavBarGroup group)
    {
        if (group != null && group.ControlContainer != null)
        {
            return group.ControlContainer.Controls[0] as DevExpress.XtraTreeList.TreeList;
        }

        return null;
    }

    private void NavBar_ActiveGroupChanged(object sender, NavBarGroupEventArgs e)
    {
        ExpandTreeList(Application, GetTreeList(e.Group));
    }

    /// <summary>
    /// Does nothing unless the model's navigation items implement IElrivioModelNavigationItems.
    /// Otherwise the nodes are expanded to that level inside BeginUpdate/EndUpdate.
    /// </summary>
    private void ExpandTreeList(XafApplication xafApplication, DevExpress.XtraTreeList.TreeList treeList)
    {
        if (treeList != null)
        {
            if (xafApplication.Model is IModelApplicationNavigationItems
                {
                    NavigationItems: IElrivioModelNavigationItems navigationItems
                })
            {
                try
                {
                    treeList.BeginUpdate();
                    ExpandTreeListNodes(treeList.Nodes, navigationItems.NavigationItemsExpandLevel);
                }
                finally
                {
                    treeList.EndUpdate();
                }
            }
        }
    }

    /// <summary>
    /// Compared with the Model.Id of each node's ChoiceActionItem tag. Matching nodes are collapsed
    /// and are not descended into.
    /// </summary>
    private const string DEFAULT_NAVIGATION_CAPTION = "Default";

    /// <summary>
    /// Same level-by-level walk as ExpandElements. Expand(false) and Collapse(false) affect only
    /// the node itself. Nodes with the default id are collapsed and their children are not queued,
    /// so nothing below them is expanded.
    /// </summary>
    private void ExpandTreeListNodes(DevExpress.XtraTreeList.Nodes.TreeListNodes rootNodes, Byte finalLevel)
    {
        var currentLevel = 0;
        var nodesPerLevel = new List<DevExpress.XtraTreeList.Nodes.TreeListNode>(rootNodes);
        var newNodesPerLevel = new List<DevExpress.XtraTreeList.Nodes.TreeListNode>(40);
        while (nodesPerLevel.Count > 0 && currentLevel < finalLevel)
        {
            currentLevel++;
            newNodesPerLevel.Clear();
            foreach (var node in nodesPerLevel)
            {
				if ((node.Tag as ChoiceActionItem)?.Model?.Id == DEFAULT_NAVIGATION_CAPTION)
				{
					node.Collapse(false);
				}
				else
				{
					node.Expand(false);
					if (node.Nodes?.Count > 0)
					{
						newNodesPerLevel.AddRange(node.Nodes);
					}
				}
            }
            nodesPerLevel.Clear();
            nodesPerLevel.AddRange(newNodesPerLevel);
        }
    }

    #endregion

    #region PromptOnExit
    /// <summary>
    /// Static flag that is true while a main application window close is going ahead. It is reset
    /// at the start of every Closing event and whenever the user cancels.
    /// </summary>
    public static bool IsClosing { get; set; }

    /// <summary>
    /// Called on every activation, so the prompt is enabled again and the flag cleared even after
    /// CloseApplication turned the prompt off.
    /// </summary>
    private void PromptOnExitActivated()
    {
        GeneralWindowController.IsPromptOnExitEnabled = true;
        IsClosing = false;
    }

    /// <summary>
    /// The Closing and Closed handlers are attached only after the template exists, because the
    /// WinWindow form events need it.
    /// </summary>
    private void PromptOnExitWindowChanging(Window window)
    {
        window.TemplateChanged += OnWindowTemplateChanged;
    }

    private bool AskForExit()
    {
        var exitQuestion = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanExit_PromptOnExitMessage;
        var exitCaption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanExit_PromptOnExitCaption;
        // Returns true only when the user answers Yes.
        return Application.ShowQuestion(exitQuestion, exitCaption, MessageDialogButtons.YesNo) == GeneralDialogResult.Yes;
    }

    /// <summary>
    /// Handles only the application window while the prompt is enabled. A pending logoff clears its
    /// flag and returns without asking. The question is asked only for a user-initiated close of
    /// the main window with a single explorer, when no logoff or model edit is in progress. For
    /// example, answering No sets Cancel and leaves IsClosing false.
    /// </summary>
    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        IsClosing = false;

        if (sender is WinWindow window && window.Context == TemplateContext.ApplicationWindow
            && GeneralWindowController.IsPromptOnExitEnabled)
        {
            IsClosing = true;
            if (GeneralWindowController.IsPromptOnExitEnabled && IsPromptOnExitEnabledInApplicationModel())
            {
                // Assumes the Closing event supplies FormClosingEventArgs. Other argument types
                // make this cast throw.
                FormClosingEventArgs formCloseArgs = (FormClosingEventArgs)e;
                if (LogOffTimerExecutor.IsLoggingOff)
                {
                    LogOffTimerExecutor.IsLoggingOff = false;
                    return;
                }
                if (formCloseArgs.CloseReason == CloseReason.UserClosing && Window.IsMain)
                {
                    if (Application.ShowViewStrategy is WinShowViewStrategyBase
                                {
                                    Explorers.Count: 1
                                } && !IsLoggingOff() && !IsModelEditing() && !AskForExit())
                    {
                        e.Cancel = true;
                        IsClosing = false;
                        return;
                    }
                }

                // Reflects any cancellation made by other handlers when no question was asked.
                IsClosing = !e.Cancel;
            }
        }
    }

    private bool IsLoggingOff()
    {
        return Frame.GetController<ElrivioWinLogoffController>()?.IsLoggingOff ?? false;
    }

    private bool IsModelEditing()
    {
        return Frame.GetController<ElrivioEditModelController>()?.EditModelActionIsExecuting ?? false;
    }

    /// <summary>
    /// Detaches both window handlers once the window has closed.
    /// </summary>
    private void OnWindowClosed(object sender, EventArgs e)
    {
        ((WinWindow)sender).Closing -= OnWindowClosing;
        ((WinWindow)sender).Closed -= OnWindowClosed;
    }

    /// <summary>
    /// One-shot: removes itself so that Closing and Closed are attached only once, on the first
    /// template.
    /// </summary>
    private void OnWindowTemplateChanged(object sender, EventArgs e)
    {
        Window.TemplateChanged -= OnWindowTemplateChanged;
        ((WinWindow)Window).Closing += OnWindowClosing;
        ((WinWindow)Window).Closed += OnWindowClosed;
    }

    /// <summary>
    /// Removing handlers that were never attached is a no-op in C#, so this is safe to call even
    /// before the template exists.
    /// </summary>
    private void PromptOnExitDeactivated()
    {
        Window.TemplateChanged -= OnWindowTemplateChanged;
        ((WinWindow)Window).Closing -= OnWindowClosing;
        ((WinWindow)Window).Closed -= OnWindowClosed;

        base.OnDeactivated();
    }

    /// <summary>
    /// Requires the model options to implement IModelPromptOnExit, or the cast throws.
    /// </summary>
    private bool IsPromptOnExitEnabledInApplicationModel()
    {
        return ((IModelPromptOnExit)Application.Model.Options).IsPromptOnExitEnabled;
    }

    #endregion

    #region StartupSettingsWizard
    /// <summary>
    /// While false, trying to close the startup wizard dialog asks whether to close the whole
    /// application.
    /// </summary>
    public static bool CanCloseWindow { get; set; } = false;
    /// <summary>
    /// These static readonly strings are read once, when the class is initialized, so a later
    /// language change does not update them.
    /// </summary>
    private static readonly string STARTUP_CLOSE_ERROR_MESSAGE = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_MESSAGE;
    private static readonly string STARTUP_CLOSE_ERROR_CAPTION = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_CAPTION;
    private static readonly string STARTUP_CLOSE_ERROR_WRONG_USER_PERMISSION = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_WRONG_USER_PERMISSION;

    /// <summary>
    /// One-shot on the main template. It runs only when XAFAuthentication reports that the startup
    /// configuration has not been executed. A system account or a user named "admin"
    /// (case-insensitive) gets the wizard as a modal dialog with hidden buttons and a close guard.
    /// Any other user sees a message and the application closes.
    /// </summary>
    private void Window_ConfigurationWizardStartup_TemplateChanged(object sender, EventArgs e)
    {
        Window window = (Window)sender;
        if (window.IsMain)
        {
            window.TemplateChanged -= Window_ConfigurationWizardStartup_TemplateChanged;
            if (Application.Security is ElrivioSecurityStrategy elrivioSecurityStrategy
                && elrivioSecurityStrategy.Authentication is XAFAuthentication authentication
                && !authentication.IsStartupConfigurationExecuted)
            {
                using var objectSpace = Application.CreateElrivioObjectSpace();
                // Lets the object space report changes made to the non-persistent wizard object.
                objectSpace.NonPersistentChangesEnabled = true;

                if (objectSpace.HasCurrentUserSystemAccount() || objectSpace.ElrivioSession.GetCurrentUsername()?.Equals("admin", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    // The wizard type needs a public constructor that takes the session, or
                    // Activator.CreateInstance throws.
                    object wizard = Activator.CreateInstance(ElrivioApplication.XafStartupWizardType, objectSpace.ElrivioSession.Session);
                    DetailView view = Application.CreateDetailView(objectSpace, wizard);
                    view.ControlsCreated += StartupWizardPageDetailView_ControlsCreated;

                    ShowViewParameters svp = new ShowViewParameters();
                    DialogController dc = Application.CreateController<DialogController>();
                    dc.CancelAction.Active["Disabled"] = false;
                    dc.AcceptAction.Active["Disabled"] = false;
                    dc.ViewQueryCanClose += Dc_ViewQueryCanClose;
                    // With SaveOnAccept false, accepting the dialog does not commit the object
                    // space.
                    dc.SaveOnAccept = false;
                    svp.CreatedView = view;
                    svp.TargetWindow = TargetWindow.NewModalWindow;
                    svp.CreateAllControllers = true;
                    svp.Context = TemplateContext.PopupWindow;
                    svp.Controllers.Add(dc);
                    Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
                }
                else
                {
                    XtraMessageBox.Show(STARTUP_CLOSE_ERROR_WRONG_USER_PERMISSION);
                    CloseApplication();
                }
            }
        }
    }

    /// <summary>
    /// First step of a chain: controls created, then layout handle created, then form shown. Each
    /// step waits for the object the next one needs, because the layout's form can only be found
    /// once its handle exists.
    /// </summary>
    private void StartupWizardPageDetailView_ControlsCreated(object sender, EventArgs e)
    {
        DetailView detailView = sender as DetailView;
        if (detailView != null)
        {
            (detailView.Control as LayoutControl).HandleCreated += StartupWizardLayout_HandleCreated;
        }
    }

    private void StartupWizardLayout_HandleCreated(object sender, EventArgs e)
    {
        LayoutControl layoutControl = sender as LayoutControl;
        if (layoutControl != null)
        {
            Form form = layoutControl.FindForm();
            if (form != null)
            {
                form.Shown += StartupWizardForm_Shown;
            }
        }
    }

    /// <summary>
    /// Toggling TopMost on and off brings the wizard to the front without keeping it above other
    /// windows.
    /// </summary>
    private void StartupWizardForm_Shown(object sender, EventArgs e)
    {
        Form form = sender as Form;
        if (form != null)
        {
            form.TopMost = true;
            form.TopMost = false;
            form.Focus();
            form.Activate();
        }
    }

    /// <summary>
    /// Yes closes the application and lets the dialog close. No cancels the close and keeps the
    /// wizard open.
    /// </summary>
    private void Dc_ViewQueryCanClose(object sender, CancelEventArgs e)
    {
        if (CanCloseWindow == false)
        {
            if (XtraMessageBox.Show(STARTUP_CLOSE_ERROR_MESSAGE, STARTUP_CLOSE_ERROR_CAPTION, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                CloseApplication();
            }
            else
            {
                e.Cancel = true;
            }
        }
    }

    /// <summary>
    /// Hides both dialog buttons using Active keys equal to the actions' own ids.
    /// </summary>
    private void Dc_Activated(object sender, EventArgs e)
    {
        DialogController dc = (DialogController)sender;
        dc.CancelAction.Active.SetItemValue(dc.CancelAction.Id, false);
        dc.AcceptAction.Active.SetItemValue(dc.AcceptAction.Id, false);
    }

    /// <summary>
    /// Turns the exit prompt off so OnWindowClosing does not ask. It then hides the main form as it
    /// loads and exits the application when the form is shown.
    /// </summary>
    private void CloseApplication()
    {
        GeneralWindowController.IsPromptOnExitEnabled = false;

        Form form = (Form)Window.Template;
        if (form != null)
        {
            form.Load += (sender, args) =>
            {
                var window = (Form)sender;
                window.Visible = false;
            };
            form.Shown += (sender, args) =>
            {
                System.Windows.Forms.Application.Exit();
            };
        }
    }
    #endregion

}
