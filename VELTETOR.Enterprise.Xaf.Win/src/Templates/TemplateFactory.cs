/*
 * Builds the WinForms frame templates of an XAF application and fills their ribbons, menus, status
 * bars and toolbars from one description kept in memory. A lazily built TemplateDescriptor lists
 * every ribbon page, group, status-bar container and toolbar group, each with merge orders and
 * visibility flags, and an optional customizer may change it after the defaults are written. The
 * template overrides create the forms, and UpdateRibbonForm or UpdateNestedTemplateControl then
 * clear each form and rebuild it from that descriptor, binding bar items to action containers by
 * action category. The optional-page flags, the customizer and the current user's account type are
 * read only while the descriptor is built, so they must be in place before the first template is
 * created or before RefreshRibbonCaptions drops the cache. The main window also gets a
 * test-installation banner and, in impersonated sessions, a warning message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.ExpressApp.Win.Templates.Bars.ActionControls;
using DevExpress.ExpressApp.Win.Templates.Ribbon;
using DevExpress.ExpressApp.Win.Templates.Utils;
using DevExpress.ExpressApp.Win.Utils;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation;
using VELTETOR.Utils;
using Environment = System.Environment;

namespace VELTETOR.Enterprise.Xaf.Win.Templates;

/// <summary>
/// Subclasses the light-style frame template factory and overrides the template hooks it needs. One
/// instance keeps the cached descriptor and two lookup dictionaries. Every ribbon form it builds
/// resets and refills that shared state, so after a build the dictionaries describe only the form
/// built last, while the descriptor is shared by all of them.
/// </summary>
public class TemplateFactory : DefaultLightStyleFrameTemplateFactory, IElrivioTemplateFactory
{
    /// <summary>
    /// Maps an action category to the bar action container made for it during the latest
    /// UpdateRibbonForm run: the two page-header containers and each container newly created in
    /// CreateActionContainer. A later write under the same category replaces the earlier entry
    /// rather than throwing. The capacity only pre-sizes the table; more entries are still
    /// accepted.
    /// </summary>
    private readonly Dictionary<string, BarLinkActionControlContainer> _actionContainers =
        new(capacity: 100);

    /// <summary>
    /// Maps a bar item name, either BarItemContainerId or BarItemContextContainerId, to the
    /// container item added to the ribbon under it. CreateActionContainer writes an entry only when
    /// it adds a new item, and UpdateRibbonForm clears the table at the start of each build.
    /// </summary>
    private readonly Dictionary<string, BarLinkContainerItem> _barLinkContainers = new(capacity: 200);

    /// <summary>
    /// Backing field for the TemplateDescriptor property. Null means the descriptor has not been
    /// built yet or was dropped by RefreshRibbonCaptions; the next read of the property then builds
    /// a fresh one.
    /// </summary>
    private TemplateDescriptor templateDescriptor;

    /// <summary>
    /// Because this is a public const, other assemblies that read it get the value copied in when
    /// they are compiled, so a change here needs those assemblies rebuilt as well to stay in step.
    /// </summary>
    public const int RIBBON_HOME_EDIT_ORDER_INDEX = 300;
    /// <summary>
    /// Used for the toolbar Edit group and its container, which puts Edit between Save (300) and
    /// GoTo (720) on nested-frame toolbars. The same const rule applies as for the ribbon index
    /// above: other assemblies keep the old value until rebuilt.
    /// </summary>
    public const int TOOLBAR_EDIT_ORDER_INDEX = 500;

    /// <summary>
    /// Action category of the Localities container on the Contacts page. A container with this
    /// category exists only when ShowContactRibbonPage was true at the moment the descriptor was
    /// built.
    /// </summary>
    public static string LOCALITIES_ACTION_CATEGORY => "Localities";
    /// <summary>
    /// Action category of the Contacts container on the same page, under the same condition as the
    /// localities category.
    /// </summary>
    public static string CONTACTS_ACTION_CATEGORY => "Contacts";
    /// <summary>
    /// Id of the Contacts ribbon page. It becomes the RibbonPage name, which is also what
    /// RefreshPageCollection matches when captions are renewed.
    /// </summary>
    public static string CONTACTS_PAGE_ID => "RibbonPageContacts";
    /// <summary>
    /// Action category of the container in the Reporting Views group, present only when
    /// ShowReportRibbonPage was true when the descriptor was built.
    /// </summary>
    public static string REPORTING_ACTION_CATEGORY => "ReportingViews";
    /// <summary>
    /// The Reports page is created below with the same text written as a literal rather than read
    /// from this property, so a change to one must be repeated in the other for them to stay equal.
    /// </summary>
    public static string REPORTING_PAGE_ID => "RibbonPageReports";
    /// <summary>
    /// Id of the Home page. It is the key for creating the page, for bringing it forward on detail
    /// forms in MainForm_Shown, and, as the page name, for refreshing its caption.
    /// </summary>
    public static string HomePageId => "RibbonPageHome";

    /// <summary>
    /// Read from LocalizationResource on every access, so the descriptor gets the caption of the
    /// language that is active when it is built.
    /// </summary>
    private static string HomePageCaption => LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_Home;
    public static string ImportItemId { get; private set; }
    /// <summary>
    /// Set once by the constructor. It supplies the main form, the release-mode and server lookups
    /// of the banner, the logon parameters checked for impersonation and the current user checked
    /// for the developer pages.
    /// </summary>
    public BaseWinApplication Application { get; }
    /// <summary>
    /// Consulted only inside CreateTemplateDescriptor. A customizer assigned after the descriptor
    /// exists has no effect until the cache is dropped and the descriptor is rebuilt.
    /// </summary>
    public IApplicationTemplateCustomizer ApplicationTemplateCustomizer { get; set; }
    public bool ShowReportRibbonPage { get; set; }
    public bool ShowContactRibbonPage { get; set; }

    /// <summary>
    /// Built lazily on first use and kept for later forms. RefreshRibbonCaptions sets the field
    /// back to null so the next read rebuilds every caption from LocalizationResource in the
    /// current language.
    /// </summary>
    private TemplateDescriptor TemplateDescriptor => templateDescriptor ??= CreateTemplateDescriptor();

    /// <summary>
    /// Only stores the application. Nothing is built here, since the descriptor is created on the
    /// first read of TemplateDescriptor, usually while the first template is being made.
    /// </summary>
    public TemplateFactory(BaseWinApplication application) => Application = application;

    /// <summary>
    /// Nested frames get a bar-manager toolbar and context menu instead of a ribbon. Both are
    /// filled from the toolbar groups of the descriptor.
    /// </summary>
    protected override IFrameTemplate CreateNestedFrameTemplate()
    {
        var result = new NestedFrameTemplate();
        result.SuspendLayout();
        // If this is the first template the factory builds, reading TemplateDescriptor inside this
        // call creates the whole descriptor, ribbon part included, while the nested template's
        // layout is suspended.
        UpdateNestedTemplateControl(result);
        result.ResumeLayout();

        return result;
    }

    /// <summary>
    /// Delegates to a method typed to MainRibbonForm, so the construction steps can use the form's
    /// own members.
    /// </summary>
    protected override IFrameTemplate CreateApplicationWindowTemplate() => CreateApplicationWindowTemplateCore();

    /// <summary>
    /// Shows or hides the test-installation banner. In test mode its text is formatted from the
    /// application name, version, machine name and server name in that placeholder order.
    /// </summary>
    public static void UpdateTestModeText(MainRibbonForm mainRibbonForm, BaseWinApplication application)
    {
        // Each call queries the configured release mode again, so calling this on an open form
        // after the setting changes shows or hides the banner to match.
        if (IsApplicationInTestMode(application)) 
        {
            // When the application has no connection string, GetServerName creates and disposes an
            // object space to read the database name, so this branch can reach the database.
            var serverName = GetServerName(application);
            var applicationName = application.ApplicationName;
            var applicationVersion = GetApplicationVersion(application);
            var machineName = Environment.MachineName;
            // string.Format throws FormatException if the resource text refers to a placeholder
            // index above {3}, since only four arguments are supplied; arguments the text does not
            // use are ignored.
            var captionText = string.Format(LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_CreateApplicationWindowTemplate_TestApplicationMessage, applicationName, applicationVersion, machineName, serverName);
            mainRibbonForm.SetTestModeVisibility(true);
            mainRibbonForm.SetTestModeText(captionText ?? "");
        }
        else
            mainRibbonForm.SetTestModeVisibility(false);
    }

    /// <summary>
    /// Builds the main window. Layout is suspended while the ribbon, the transfer button and the
    /// test-mode banner are set up, so the form lays out once.
    /// </summary>
    private MainRibbonForm CreateApplicationWindowTemplateCore()
    {
        var mainForm = new MainRibbonForm(Application);
        mainForm.SuspendLayout();
        // For the first ribbon form, the descriptor is built inside this call, while the form's
        // layout is suspended; the page flags and the customizer must already be set by then.
        UpdateRibbonForm(mainForm);
        mainForm.CreateTransferButton();
        // Runs for every main window created, so each one repeats the release-mode query and, in
        // test mode, the server-name lookup.
        UpdateTestModeText(mainForm, Application);
        mainForm.ResumeLayout();
        
        // The impersonation banner appears only when logon parameters are ElrivioLogonParameters
        // carrying an impersonation.
        var logonParameters = Application.Security.LogonParameters as ElrivioLogonParameters;
        if (logonParameters?.Impersonation != null)
        {
            // Goes through the virtual method, so a derived factory can change the banner or
            // return null to show none at all.
            var ribbonMessage = CreateImpersonationRibbonMessasge(logonParameters.Impersonation);
            if (ribbonMessage != null)
            {
                // Hides the close button each time the message shows, so the user cannot dismiss
                // the banner for the impersonated session.
                ribbonMessage.Showing += (sender, e) => { mainForm.Ribbon.Messages[ribbonMessage].ShowCloseItem = false; };
                // The Showing handler is attached before ShowMessage, so it is already in place
                // when the message first shows.
                mainForm.Ribbon.ShowMessage(ribbonMessage);
            }
        }

       
        // No Shown or Disposed handlers are attached to the main form, so the Home-page selection
        // in MainForm_Shown applies only to detail forms.
        return mainForm;
    }

    /// <summary>
    /// Builds the yellow warning banner naming the impersonated user. Overriders may return null to
    /// show no banner.
    /// </summary>
    protected virtual RibbonMessageArgs CreateImpersonationRibbonMessasge(UserImpersonation impersonation)
    {
        // The impersonated user's name fills placeholder {0}. UserToImpersonate must not be null,
        // or reading UserName throws NullReferenceException before any banner is made.
        var text = string.Format(LocalizationResource.TemplateFactory_ImpersonatingMessage, impersonation.UserToImpersonate.UserName);
        var ribbonMessage = new RibbonMessageArgs { Text = text };
        // The image is looked up by its name in the image library; the colour of the banner is set
        // separately just below.
        ribbonMessage.ImageOptions.AssignSmallImage( "Alert_Warning");
        ribbonMessage.Color = System.Drawing.Color.LightYellow;
        return ribbonMessage;
    }

    /// <summary>
    /// Every view window goes through CreateViewTemplateCore and so receives a full ribbon built
    /// from the same descriptor as the main window.
    /// </summary>
    protected override IFrameTemplate CreateViewTemplate() => CreateViewTemplateCore();

    /// <summary>
    /// Detail forms get the same ribbon as the main form, plus handlers that bring the Home tab
    /// forward on first show.
    /// </summary>
    private DetailRibbonForm CreateViewTemplateCore()
    {
        var viewTemplate = new DetailRibbonForm();
        viewTemplate.SuspendLayout();
        // Detail and main forms run the same UpdateRibbonForm, which keeps or drops groups and
        // containers by their FormType and the form's IsMainForm value, so one descriptor serves
        // both kinds of form.
        UpdateRibbonForm(viewTemplate);
        viewTemplate.ResumeLayout();

        // These handlers are instance methods of the factory, so each detail form holds delegates
        // to this factory until MainForm_Shown and MainForm_Disposed remove them.
        viewTemplate.Shown += MainForm_Shown;
        viewTemplate.Disposed += MainForm_Disposed;

        return viewTemplate;
    }

    /// <summary>
    /// The logon window uses a form of its own instead of the default logon template.
    /// </summary>
    protected override IFrameTemplate CreateLogonTemplate() => new ElrivioLogonPopupForm();

    protected override IFrameTemplate CreateLookupWindowTemplate() => new LookupForm();

    protected override IFrameTemplate CreateLookupControlTemplate() => new LookupControlTemplate();

    protected override IFrameTemplate CreatePopupWindowTemplate() => new PopupForm();

    /// <summary>
    /// Passes every context to the base implementation unchanged.
    /// </summary>
    protected override IFrameTemplate CreateTemplateCore(TemplateContext context) => base.CreateTemplateCore(context);

    /// <summary>
    /// Reads the release mode configured for this application identifier and compares it with the
    /// byte value of ReleaseMode.Test. Any other value counts as production.
    /// </summary>
    public static bool IsApplicationInTestMode(WinApplication winApplication)
    {
        // Name of the configuration option that holds the release mode. It is passed together with
        // the application identifier, so each application can have its own setting.
        const string configValueOptionType = "General_ReleaseMode";
        // The identifier comes from SystemSetup, so the mode is looked up per application
        // identifier.
        var applicationId = SystemSetup.Identifier;
        var releaseMode =
            VELTETOR.Enterprise.Xpo.DirectQuery.DirectQueryManager.Instance.GetApplicationReleaseMode(configValueOptionType, applicationId);

        // Convert.ToByte turns the enum member into its numeric value, so the test is a plain
        // numeric comparison with the stored mode. Convert.ToByte throws OverflowException if that
        // member's value does not fit in a byte.
        var isTestApp = releaseMode == Convert.ToByte(ReleaseMode.Test);
        return isTestApp;
    }

    /// <summary>
    /// Detaches both handlers so the factory holds no references to a disposed form.
    /// </summary>
    private void MainForm_Disposed(object sender, EventArgs e)
    {
        // This handler is subscribed only in CreateViewTemplateCore, on DetailRibbonForm
        // instances, so the direct cast matches what is attached.
        var mainForm = (DetailRibbonForm)sender;
        // Removing a handler that is no longer attached is a no-op for C# events, so this is
        // harmless when MainForm_Shown has already removed itself.
        mainForm.Shown -= MainForm_Shown;
        mainForm.Disposed -= MainForm_Disposed;
    }

    /// <summary>
    /// Runs once: the handler unsubscribes itself, so later re-shows keep whatever tab the user
    /// picked. If no page is named HomePageId, SelectedPage is set to null.
    /// </summary>
    private void MainForm_Shown(object sender, EventArgs e)
    {
        if (sender is not DetailRibbonForm mainForm)
            return;

        // Unsubscribing before the selection means the handler does not run again on later Shown
        // events of the same form.
        mainForm.Shown -= MainForm_Shown;
        // For example, if the ribbon opens on the View page, its name differs from HomePageId and
        // the Home page is selected; if Home is already selected, nothing is assigned.
        if (mainForm.Ribbon.SelectedPage == null || mainForm.Ribbon.SelectedPage.Name != HomePageId)
            mainForm.Ribbon.SelectedPage = mainForm.Ribbon.Pages.FirstOrDefault(x => x.Name == HomePageId);
    }

    /// <summary>
    /// Default pages, status bar and toolbar are built first. The customizer then runs last, so it
    /// can change or add to any of them.
    /// </summary>
    private TemplateDescriptor CreateTemplateDescriptor()
    {
        // The descriptor starts empty, and each Update call below adds its own part by id: ribbon
        // pages first, then the status bar, then the toolbar.
        var result = new TemplateDescriptor();
        UpdateRibbonDescriptor(result);
        UpdateRibbonStatusBarDescriptor(result);
        UpdateToolBarDescriptor(result);

        // With no customizer assigned, the defaults are kept exactly as written above.
        ApplicationTemplateCustomizer?.CustomizeTemplate(result);

        // The result is cached by the TemplateDescriptor property, so every later form shares this
        // one object, including any changes the customizer made to it.
        return result;
    }

    /// <summary>
    /// Describes every ribbon page, group and action container. Visibility flags decide where a
    /// category appears: MainMenu is the ribbon group, ContextMenu the popup, ApplicationMenu the
    /// application menu.
    /// </summary>
    private void UpdateRibbonDescriptor(TemplateDescriptor currentTemplateDescriptor)
    {
        #region RibbonPageHome

        // Home is created first. Its groups carry merge orders from 0 to Int32.MaxValue, and
        // UpdateRibbonForm sorts by these values, so the order of the blocks in this method does
        // not decide the order on screen.
        var homeRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage(HomePageId);
        homeRibbonPage.Caption = HomePageCaption;
        // Merge order 0 makes Home the first tab. MainForm_Shown selects it by HomePageId.
        homeRibbonPage.MergeOrder = 0;

        #region ObjectsCreation

        // Group and container merge orders are sorted separately: groups are ordered within their
        // page, containers only within their own group.
        var objectsCreationGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupObjectsCreation");
        objectsCreationGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ObjectsCreation;
        objectsCreationGroup.MergeOrder = 0;
        var objectsCreationActionContainer = objectsCreationGroup.FindOrCreateActionContainer("ObjectsCreation");
        objectsCreationActionContainer.MergeOrder = 0;
        // IsVisibleInApplicationMenu alone means these actions show only in the application menu,
        // not in a ribbon group.
        objectsCreationActionContainer.ContainerType = ActionContainerType.LinkItem;
        // With IsVisibleInMainMenu false, CreateActionContainer links nothing into this ribbon
        // group. UpdateRibbonForm still adds the group to the page, only without these links. The
        // same holds for Close, File, Export, Import, Print, Menu and Exit below.
        objectsCreationActionContainer.IsVisibleInMainMenu = false;
        objectsCreationActionContainer.IsVisibleInContextMenu = false;
        objectsCreationActionContainer.IsVisibleInApplicationMenu = true;
        #endregion
        
        #region Save
        // The caption is a fixed English word, not a resource entry, so RefreshRibbonCaptions
        // copies the same text back in every language. Review, Export, Import, Menu, Workflow,
        // Exit, Model and Task Server below behave the same way.
        var saveGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupClose");
        saveGroup.Caption = "Close";
        // Merge order 1 places Close right after ObjectsCreation (0) and before
        // ObjectsManipulation (100).
        saveGroup.MergeOrder = 1;
        var saveActionContainer = saveGroup.FindOrCreateActionContainer("Close");
        saveActionContainer.MergeOrder = 1;
        saveActionContainer.ContainerType = ActionContainerType.LinkItem;
        saveActionContainer.IsVisibleInMainMenu = false;
        saveActionContainer.IsVisibleInContextMenu = false;
        saveActionContainer.IsVisibleInApplicationMenu = true;
        #endregion

        #region ObjectsManipulation

        var objectsManipulationGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupObjectsManipulation");
        objectsManipulationGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_RecordsManipulation;
        objectsManipulationGroup.MergeOrder = 100;
        var objectsManipulationActionContainer = objectsManipulationGroup.FindOrCreateActionContainer("ObjectsManipulation");
        // Container merge orders only rank containers inside the same group, so 101 here has no
        // relation to the group orders on the page.
        objectsManipulationActionContainer.MergeOrder = 101;
        objectsManipulationActionContainer.ContainerType = ActionContainerType.LinkItem;
        objectsManipulationActionContainer.IsVisibleInMainMenu = true;
        objectsManipulationActionContainer.IsVisibleInContextMenu = true;
        objectsManipulationActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region File

        var filesGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageFile");
        filesGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_File;
        filesGroup.MergeOrder = 101;
        var filesActionContainer = filesGroup.FindOrCreateActionContainer( "File");
        filesActionContainer.MergeOrder = 101;
        filesActionContainer.ContainerType = ActionContainerType.LinkItem;
        filesActionContainer.IsVisibleInMainMenu = false;
        filesActionContainer.IsVisibleInContextMenu = true;
        filesActionContainer.IsVisibleInApplicationMenu = true;
        // BeginGroup starts a section before File in the application menu. As
        // BeginGroupInContextMenu is not assigned here, CreateActionContainer falls back to this
        // value for the popup whenever that property is null.
        filesActionContainer.BeginGroup = true;

        #endregion

        #region Save

        var recordsGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupSave");
        recordsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Save;
        // Save at 200 sits after File (101) and before Edit (300) on Home.
        recordsGroup.MergeOrder = 200;
        var recordsActionContainer = recordsGroup.FindOrCreateActionContainer("Save");
        recordsActionContainer.MergeOrder = 201;
        recordsActionContainer.ContainerType = ActionContainerType.LinkItem;
        recordsActionContainer.IsVisibleInMainMenu = true;
        recordsActionContainer.IsVisibleInContextMenu = true;
        recordsActionContainer.IsVisibleInApplicationMenu = true;

        #endregion

        #region Edit

        var editingGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageEdit");
        editingGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Edit;
        // RIBBON_HOME_EDIT_ORDER_INDEX (300) is also used on other pages. Changing the constant
        // moves the Help Feedback group, the View Design group, the Data Generators group and the
        // Globalization page too.
        editingGroup.MergeOrder = RIBBON_HOME_EDIT_ORDER_INDEX;
        var editingActionContainer = editingGroup.FindOrCreateActionContainer( "Edit");
        editingActionContainer.MergeOrder = 301;
        editingActionContainer.ContainerType = ActionContainerType.LinkItem;
        editingActionContainer.IsVisibleInMainMenu = true;
        editingActionContainer.IsVisibleInContextMenu = true;
        editingActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region Review

        var reviewGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupReview");
        reviewGroup.Caption = "Review";
        // Review shows only in its ribbon group; it gets no context-menu or application-menu link.
        reviewGroup.MergeOrder = 400;
        var reviewActionContainer = reviewGroup.FindOrCreateActionContainer("Review");
        reviewActionContainer.MergeOrder = 401;
        reviewActionContainer.ContainerType = ActionContainerType.LinkItem;
        reviewActionContainer.IsVisibleInMainMenu = true;
        reviewActionContainer.IsVisibleInContextMenu = false;
        reviewActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region GoTo

        var goToGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGoTo");
        goToGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_GoTo;
        // GoTo (410) and Organize (415) follow Review (400) on Home and precede Export (500).
        goToGroup.MergeOrder = 410;
        var goToActionContainer = goToGroup.FindOrCreateActionContainer( "GoTo");
        goToActionContainer.MergeOrder = 411;
        goToActionContainer.ContainerType = ActionContainerType.LinkItem;
        goToActionContainer.IsVisibleInMainMenu = true;
        goToActionContainer.IsVisibleInContextMenu = true;
        goToActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region Organize

        var organizeGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageOrganize");
        organizeGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Organize;
        organizeGroup.MergeOrder = 415;
        var organizeActionContainer = organizeGroup.FindOrCreateActionContainer( "Organize");
        organizeActionContainer.MergeOrder = 416;
        organizeActionContainer.ContainerType = ActionContainerType.LinkItem;
        organizeActionContainer.IsVisibleInMainMenu = true;
        organizeActionContainer.IsVisibleInContextMenu = true;
        organizeActionContainer.IsVisibleInApplicationMenu = false;

        #endregion
        #region Export

        var exportGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageExport");
        exportGroup.Caption = "Export";
        exportGroup.MergeOrder = 500;
        var exportActionContainer = exportGroup.FindOrCreateActionContainer("Export");
        // Export's container order equals its group order. As containers are sorted only inside
        // their own group, the equal values do not compete.
        exportActionContainer.MergeOrder = 500;
        exportActionContainer.ContainerType = ActionContainerType.LinkItem;
        exportActionContainer.IsVisibleInMainMenu = false;
        exportActionContainer.IsVisibleInContextMenu = true;
        exportActionContainer.IsVisibleInApplicationMenu = true;
        exportActionContainer.BeginGroup = true;

        #endregion


        #region Import

        var importGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageImport");
        importGroup.Caption = "Import";
        importGroup.MergeOrder = 501;
        var importActionContainer = importGroup.FindOrCreateActionContainer("Import");
        importActionContainer.MergeOrder = 501;
        // SubItem makes UpdateRibbonForm build BarSubItem items instead of link-container items.
        // With main-menu and context visibility off, the drop-down is linked only into the
        // application menu.
        importActionContainer.ContainerType = ActionContainerType.SubItem;
        importActionContainer.IsVisibleInMainMenu = false;
        importActionContainer.IsVisibleInContextMenu = false;
        importActionContainer.IsVisibleInApplicationMenu = true;
        importActionContainer.BeginGroup = false;

        #endregion

        #region Reports

        var reportsGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupReports");
        reportsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reports;
        // Reports (502) and Print (503) come right after Import (501) on Home, ahead of View
        // (504).
        reportsGroup.MergeOrder = 502;
        var reportsActionContainer = reportsGroup.FindOrCreateActionContainer("Reports");
        reportsActionContainer.MergeOrder = 502;
        reportsActionContainer.ContainerType = ActionContainerType.LinkItem;
        reportsActionContainer.IsVisibleInMainMenu = true;
        reportsActionContainer.IsVisibleInContextMenu = true;
        reportsActionContainer.IsVisibleInApplicationMenu = true;
        reportsActionContainer.BeginGroup = false;

        #endregion

        #region Print

        var printGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupPrint");
        printGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Print;
        printGroup.MergeOrder = 503;
        var printActionContainer = printGroup.FindOrCreateActionContainer("Print");
        printActionContainer.MergeOrder = 503;
        printActionContainer.ContainerType = ActionContainerType.LinkItem;
        printActionContainer.IsVisibleInMainMenu = false;
        printActionContainer.IsVisibleInContextMenu = true;
        printActionContainer.IsVisibleInApplicationMenu = true;
        printActionContainer.BeginGroup = true;

        #endregion

        #region View

        var viewsGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupView");
        viewsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_View;
        viewsGroup.MergeOrder = 504;
        var viewsActionContainer = viewsGroup.FindOrCreateActionContainer("View");
        viewsActionContainer.MergeOrder = 504;
        // The order of these assignments does not matter, since UpdateRibbonForm reads all of them
        // later, when a form is built.
        viewsActionContainer.BeginGroup = true;
        viewsActionContainer.ContainerType = ActionContainerType.LinkItem;
        viewsActionContainer.IsVisibleInMainMenu = true;
        viewsActionContainer.IsVisibleInContextMenu = true;
        viewsActionContainer.IsVisibleInApplicationMenu = false;
        // Marked as a default container. Unspecified below is also marked, and the one created
        // later becomes the form's default.
        viewsActionContainer.IsDefaultActionContainer = true;

        #endregion

        #region Search

        var searchGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupSearch");
        searchGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Search;
        // Search and Filtering share merge order 700. OrderBy is stable, so Search stays ahead as
        // the group created first.
        searchGroup.MergeOrder = 700;
        var searchActionContainer = searchGroup.FindOrCreateActionContainer("Search");
        searchActionContainer.MergeOrder = 701;
        searchActionContainer.ContainerType = ActionContainerType.LinkItem;
        searchActionContainer.IsVisibleInMainMenu = true;
        searchActionContainer.IsVisibleInContextMenu = true;
        searchActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region Filtering

        var filtersGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupFilters");
        filtersGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Filtering;
        filtersGroup.MergeOrder = 700;
        var filtersActionContainer = filtersGroup.FindOrCreateActionContainer( "Filters");
        // Search and Filtering both use 701 for their containers, but each sits in its own group,
        // so the values never compete.
        filtersActionContainer.MergeOrder = 701;
        filtersActionContainer.ContainerType = ActionContainerType.LinkItem;
        filtersActionContainer.IsVisibleInMainMenu = true;
        filtersActionContainer.IsVisibleInContextMenu = true;
        filtersActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region Menu

        var menuGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupMenu");
        menuGroup.Caption = "Menu";
        // Menu sits between Filtering (700) and Reminders (800) but is linked only into the
        // context menu, where BeginGroup starts a new section before it.
        menuGroup.MergeOrder = 750;
        var menuActionContainer = menuGroup.FindOrCreateActionContainer( "Menu");
        menuActionContainer.MergeOrder = 751;
        menuActionContainer.ContainerType = ActionContainerType.LinkItem;
        menuActionContainer.IsVisibleInMainMenu = false;
        menuActionContainer.IsVisibleInContextMenu = true;
        menuActionContainer.IsVisibleInApplicationMenu = false;
        menuActionContainer.BeginGroup = true;

        #endregion

        #region Reminders

        var remindersGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupReminders");
        remindersGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reminders;
        remindersGroup.MergeOrder = 800;
        var remindersActionContainer = remindersGroup.FindOrCreateActionContainer("Reminders");
        remindersActionContainer.MergeOrder = 801;
        remindersActionContainer.ContainerType = ActionContainerType.LinkItem;
        remindersActionContainer.IsVisibleInMainMenu = true;
        remindersActionContainer.IsVisibleInContextMenu = true;
        remindersActionContainer.IsVisibleInApplicationMenu = false;

        #endregion
        
        #region Unspecified

        var unspecifiedGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupUnspecified");
        unspecifiedGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Default;
        // Unspecified at 900 comes after Reminders (800) and before Workflow (950).
        unspecifiedGroup.MergeOrder = 900;
        var unspecifiedActionContainer = unspecifiedGroup.FindOrCreateActionContainer( "Unspecified");
        unspecifiedActionContainer.MergeOrder = 901;
        unspecifiedActionContainer.ContainerType = ActionContainerType.LinkItem;
        unspecifiedActionContainer.IsVisibleInMainMenu = true;
        unspecifiedActionContainer.IsVisibleInContextMenu = true;
        unspecifiedActionContainer.IsVisibleInApplicationMenu = false;
        unspecifiedActionContainer.IsDefaultActionContainer = true;

        #endregion

        #region Workflow

        var workflowGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageGroupWorkflow");
        workflowGroup.Caption = "Workflow";
        // Workflow at 950 is the last Home group before Exit.
        workflowGroup.MergeOrder = 950;
        var workflowActionContainer = workflowGroup.FindOrCreateActionContainer( "Workflow");
        workflowActionContainer.MergeOrder = 951;
        workflowActionContainer.ContainerType = ActionContainerType.LinkItem;
        workflowActionContainer.IsVisibleInMainMenu = true;
        workflowActionContainer.IsVisibleInContextMenu = true;
        workflowActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region Exit

        var exitGroup = homeRibbonPage.FindOrCreateGroup("RibbonPageExit");
        exitGroup.Caption = "Exit";
        // Int32.MaxValue keeps Exit after every other group and container, whatever orders are
        // added later.
        exitGroup.MergeOrder = Int32.MaxValue;
        var exitActionContainer = exitGroup.FindOrCreateActionContainer( "Exit");
        exitActionContainer.MergeOrder = Int32.MaxValue;
        exitActionContainer.ContainerType = ActionContainerType.LinkItem;
        exitActionContainer.IsVisibleInMainMenu = false;
        exitActionContainer.IsVisibleInContextMenu = false;
        exitActionContainer.IsVisibleInApplicationMenu = true;
        exitActionContainer.BeginGroup = true;

        #endregion

        #endregion

        #region RibbonPageView

        // View at 100 is the second uncategorized tab, after Home (0) and before Tools (200).
        var viewRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("RibbonPageView");
        viewRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewRibbon;
        viewRibbonPage.MergeOrder = 100;
        var viewsNavigationGroup = viewRibbonPage.FindOrCreateGroup("RibbonPageGroupViewsNavigation");
        viewsNavigationGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Navigation;
        viewsNavigationGroup.MergeOrder = 1200;
        // Marks this group as the place for the navigation-pane visibility item added in
        // UpdateRibbonForm.
        viewsNavigationGroup.HoldsNavigation = true;
        var viewsNavigationActionContainer = viewsNavigationGroup.FindOrCreateActionContainer("ViewsNavigation");
        viewsNavigationActionContainer.MergeOrder = 1201;
        viewsNavigationActionContainer.ContainerType = ActionContainerType.LinkItem;
        viewsNavigationActionContainer.IsVisibleInMainMenu = true;
        viewsNavigationActionContainer.IsVisibleInContextMenu = false;
        viewsNavigationActionContainer.IsVisibleInApplicationMenu = false;

        // Actions (1260) sits between Navigation (1200) and the group whose id is
        // RibbonPageGroupViewOperations (1300).
        var viewOperationGroup = viewRibbonPage.FindOrCreateGroup("RibbonPageGroupActions");
        viewOperationGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Actions;
        viewOperationGroup.MergeOrder = 1260;
        var viewOperationActionContainer = viewOperationGroup.FindOrCreateActionContainer("Actions");
        viewOperationActionContainer.MergeOrder = 1261;
        viewOperationActionContainer.ContainerType = ActionContainerType.LinkItem;
        viewOperationActionContainer.IsVisibleInMainMenu = true;
        viewOperationActionContainer.IsVisibleInContextMenu = true;
        viewOperationActionContainer.IsVisibleInApplicationMenu = false;

        // Go by the id strings, not the variable names: this block builds the ViewOperations group
        // at 1300, and the next block builds the RecordsNavigation group at 1400.
        var recordsNavigationGroup = viewRibbonPage.FindOrCreateGroup("RibbonPageGroupViewOperations");
        recordsNavigationGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewOperations;
        recordsNavigationGroup.MergeOrder = 1300;
        var recordsNavigationActionContainer = recordsNavigationGroup.FindOrCreateActionContainer("ViewOperations");
        recordsNavigationActionContainer.MergeOrder = 1301;
        recordsNavigationActionContainer.ContainerType = ActionContainerType.LinkItem;
        recordsNavigationActionContainer.IsVisibleInMainMenu = true;
        // ViewOperations and RecordsNavigation show only in their ribbon groups, with no popup or
        // application-menu link.
        recordsNavigationActionContainer.IsVisibleInContextMenu = false; 
        recordsNavigationActionContainer.IsVisibleInApplicationMenu = false;

        var viewOperationsGroup = viewRibbonPage.FindOrCreateGroup("RibbonPageGroupRecordsNavigation");
        viewOperationsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_RecordsNavigation;
        viewOperationsGroup.MergeOrder = 1400;
        var viewOperationsActionContainer = viewOperationsGroup.FindOrCreateActionContainer("RecordsNavigation");
        viewOperationsActionContainer.MergeOrder = 1401;
        viewOperationsActionContainer.ContainerType = ActionContainerType.LinkItem;
        viewOperationsActionContainer.IsVisibleInMainMenu = true;
        viewOperationsActionContainer.IsVisibleInContextMenu = false; 
        viewOperationsActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region RibbonPageTools

        // Tools at 200 follows View (100) among the uncategorized pages.
        var toolsRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("RibbonPageTools");
        toolsRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ToolsRibbon;
        toolsRibbonPage.MergeOrder = 200;
        var watchGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageGroupWatch");
        watchGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Watchers;
        watchGroup.MergeOrder = 1500;
        var watchActionContainer = watchGroup.FindOrCreateActionContainer("Watch");
        watchActionContainer.MergeOrder = 1500;
        watchActionContainer.ContainerType = ActionContainerType.LinkItem;
        watchActionContainer.IsVisibleInMainMenu = true;
        watchActionContainer.IsVisibleInContextMenu = true;
        watchActionContainer.IsVisibleInApplicationMenu = false;
        // Set to false explicitly, so no section starts before Watch in the popup, whatever
        // BeginGroup holds.
        watchActionContainer.BeginGroupInContextMenu = false;

        var commentGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageComment");
        commentGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Comments;
        commentGroup.MergeOrder = 1501;
        var commentActionContainer = commentGroup.FindOrCreateActionContainer("Comment");
        commentActionContainer.MergeOrder = 1501;
        commentActionContainer.ContainerType = ActionContainerType.LinkItem;
        commentActionContainer.IsVisibleInMainMenu = true;
        commentActionContainer.IsVisibleInContextMenu = true;
        commentActionContainer.IsVisibleInApplicationMenu = false;
        commentActionContainer.BeginGroupInContextMenu = false;

        var documentGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageDocument");
        documentGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Documents;
        documentGroup.MergeOrder = 1502;
        var documentActionContainer = documentGroup.FindOrCreateActionContainer("Document");
        documentActionContainer.MergeOrder = 1502;
        documentActionContainer.ContainerType = ActionContainerType.LinkItem;
        documentActionContainer.IsVisibleInMainMenu = true;
        documentActionContainer.IsVisibleInContextMenu = true;
        documentActionContainer.IsVisibleInApplicationMenu = false;
        // Document starts a new section in its ribbon group, but, with BeginGroupInContextMenu set
        // to false, not in the popup; the fallback to BeginGroup in CreateActionContainer applies
        // only when that property is null.
        documentActionContainer.BeginGroup = true;
        documentActionContainer.BeginGroupInContextMenu = false;

        #region ObjectDetails

        var objectDetailGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageObjectDetail");
        objectDetailGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ObjectDetail;
        objectDetailGroup.MergeOrder = 1550;
        var objectDetailActionContainer = objectDetailGroup.FindOrCreateActionContainer("ObjectDetail");
        objectDetailActionContainer.MergeOrder = 1550;
        objectDetailActionContainer.ContainerType = ActionContainerType.LinkItem;
        objectDetailActionContainer.IsVisibleInMainMenu = true;
        objectDetailActionContainer.IsVisibleInContextMenu = true;
        objectDetailActionContainer.IsVisibleInApplicationMenu = true;
        // ObjectDetail shows in the group, popup and application menu. A section is forced on
        // before it in the popup only, while the group and the application menu follow BeginGroup.
        objectDetailActionContainer.BeginGroupInContextMenu = true;

        #endregion

        var toolsGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageGroupTools");
        toolsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Tools;
        toolsGroup.MergeOrder = 1700;
        var toolsActionContainer = toolsGroup.FindOrCreateActionContainer("Tools");
        toolsActionContainer.MergeOrder = 1701;
        toolsActionContainer.ContainerType = ActionContainerType.LinkItem;
        toolsActionContainer.IsVisibleInMainMenu = true;
        toolsActionContainer.IsVisibleInContextMenu = false;
        toolsActionContainer.IsVisibleInApplicationMenu = false;

        var securityModelGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageGroupSecurityModel");
        securityModelGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_SecurityModel;
        securityModelGroup.MergeOrder = 1900;
        var securityModelActionContainer = securityModelGroup.FindOrCreateActionContainer("SecurityModel");
        securityModelActionContainer.MergeOrder = 1901;
        securityModelActionContainer.ContainerType = ActionContainerType.LinkItem;
        securityModelActionContainer.IsVisibleInMainMenu = true;
        securityModelActionContainer.IsVisibleInContextMenu = false;
        securityModelActionContainer.IsVisibleInApplicationMenu = false;

        var diagnosticGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageGroupDiagnostic");
        diagnosticGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Diagnostic;
        diagnosticGroup.MergeOrder = 2000;
        var diagnosticActionContainer = diagnosticGroup.FindOrCreateActionContainer("Diagnostic");
        diagnosticActionContainer.MergeOrder = 2001;
        diagnosticActionContainer.ContainerType = ActionContainerType.LinkItem;
        diagnosticActionContainer.IsVisibleInMainMenu = true;
        diagnosticActionContainer.IsVisibleInContextMenu = true;
        diagnosticActionContainer.IsVisibleInApplicationMenu = false;

        var windowsGroup = toolsRibbonPage.FindOrCreateGroup("RibbonPageGroupWindows");
        windowsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Windows;
        windowsGroup.MergeOrder = 2100;
        var windowsActionContainer = windowsGroup.FindOrCreateActionContainer("Windows");
        windowsActionContainer.MergeOrder = 2102;
        windowsActionContainer.ContainerType = ActionContainerType.LinkItem;
        windowsActionContainer.IsVisibleInMainMenu = true;
        windowsActionContainer.IsVisibleInContextMenu = false;
        windowsActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region Contacts

        // Contact and report pages exist only when their flags are set before the descriptor is
        // first built. Changing a flag later takes effect only after the descriptor is rebuilt.
        if (ShowContactRibbonPage)
        {
            var contactsRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage(CONTACTS_PAGE_ID);
            contactsRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ContactsRibbon;
            // Among the uncategorized pages, 1000 places Contacts after Tools (200) and before
            // Reports (2000).
            contactsRibbonPage.MergeOrder = 1000;

            var localitiesGroup = contactsRibbonPage.FindOrCreateGroup("RibbonPageGroupLocalities");
            localitiesGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Localities;
            localitiesGroup.MergeOrder = 0;
            // Uses the public category property, so the container id here and that property stay
            // one value.
            var localitiesActionContainer = localitiesGroup.FindOrCreateActionContainer(LOCALITIES_ACTION_CATEGORY);
            localitiesActionContainer.MergeOrder = 0;
            localitiesActionContainer.ContainerType = ActionContainerType.LinkItem;
            localitiesActionContainer.IsVisibleInMainMenu = true;
            localitiesActionContainer.IsVisibleInContextMenu = false;
            localitiesActionContainer.IsVisibleInApplicationMenu = false;

            var contactsGroup = contactsRibbonPage.FindOrCreateGroup("RibbonPageGroupContacts");
            contactsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Contacts;
            contactsGroup.MergeOrder = 1;
            var contactsActionContainer = contactsGroup.FindOrCreateActionContainer(CONTACTS_ACTION_CATEGORY);
            contactsActionContainer.MergeOrder = 1;
            contactsActionContainer.ContainerType = ActionContainerType.LinkItem;
            contactsActionContainer.IsVisibleInMainMenu = true;
            contactsActionContainer.IsVisibleInContextMenu = false;
            contactsActionContainer.IsVisibleInApplicationMenu = false;
        }

        #endregion

        #region RibbonPageReports

        if (ShowReportRibbonPage)
        {
            var reportingRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("RibbonPageReports");
            reportingRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reporting;
            // 2000 places Reports after Contacts (1000) and before Help (9000).
            reportingRibbonPage.MergeOrder = 2000;

            var reportingViewsGroup = reportingRibbonPage.FindOrCreateGroup("RibbonPageGroupReportingViews");
            reportingViewsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ReportingViews;
            // Reporting Views is the only group on this page; its container order of 1 only
            // matters if another container is added to the same group.
            reportingViewsGroup.MergeOrder = 200;
            var reportingViewsActionContainer = reportingViewsGroup.FindOrCreateActionContainer(REPORTING_ACTION_CATEGORY);
            reportingViewsActionContainer.MergeOrder = 1;
            reportingViewsActionContainer.ContainerType = ActionContainerType.LinkItem;
            reportingViewsActionContainer.IsVisibleInMainMenu = true;
            reportingViewsActionContainer.IsVisibleInContextMenu = true;
            reportingViewsActionContainer.IsVisibleInApplicationMenu = false;
        }

        #endregion

        #region RibbonPageHelpPageHelp

        var helpRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("RibbonPageHelp");
        helpRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Help;
        // Help (9000) and Settings (9100) follow every other uncategorized page defined in this
        // method.
        helpRibbonPage.MergeOrder = 9000;

        var helpDashboardsGroup = helpRibbonPage.FindOrCreateGroup("RibbonPageGroupHelpDashboards");
        // A blank caption gives this group no visible title.
        helpDashboardsGroup.Caption = " ";
        // The blank-captioned group comes first on Help, before About (100) and Documentation
        // (200).
        helpDashboardsGroup.MergeOrder = 0;
        var helpDashboardsActionContainer = helpDashboardsGroup.FindOrCreateActionContainer("HelpDashboards");
        helpDashboardsActionContainer.MergeOrder = 1;
        helpDashboardsActionContainer.ContainerType = ActionContainerType.LinkItem;
        helpDashboardsActionContainer.IsVisibleInMainMenu = true;
        helpDashboardsActionContainer.IsVisibleInContextMenu = false;
        helpDashboardsActionContainer.IsVisibleInApplicationMenu = false;

        var aboutGroup = helpRibbonPage.FindOrCreateGroup("RibbonPageGroupAbout");
        aboutGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_About;
        aboutGroup.MergeOrder = 100;
        var aboutActionContainer = aboutGroup.FindOrCreateActionContainer("About");
        aboutActionContainer.MergeOrder = 1;
        aboutActionContainer.ContainerType = ActionContainerType.LinkItem;
        aboutActionContainer.IsVisibleInMainMenu = true;
        aboutActionContainer.IsVisibleInContextMenu = false;
        aboutActionContainer.IsVisibleInApplicationMenu = false;

        var documentationGroup = helpRibbonPage.FindOrCreateGroup("RibbonPageDocumentation");
        documentationGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Documentation;
        documentationGroup.MergeOrder = 200;
        var documentationActionContainer = documentationGroup.FindOrCreateActionContainer("Documentation");
        documentationActionContainer.MergeOrder = 201;
        documentationActionContainer.ContainerType = ActionContainerType.LinkItem;
        documentationActionContainer.IsVisibleInMainMenu = true;
        documentationActionContainer.IsVisibleInContextMenu = false;
        documentationActionContainer.IsVisibleInApplicationMenu = false;

        var feedbackGroup = helpRibbonPage.FindOrCreateGroup("RibbonPageFeedback");
        feedbackGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Feedback;
        // Feedback at 300 sits between Documentation (200) and Licensing (400).
        feedbackGroup.MergeOrder = RIBBON_HOME_EDIT_ORDER_INDEX;
        var feedbackActionContainer = feedbackGroup.FindOrCreateActionContainer("Feedback");
        feedbackActionContainer.MergeOrder = 301;
        feedbackActionContainer.ContainerType = ActionContainerType.LinkItem;
        feedbackActionContainer.IsVisibleInMainMenu = true;
        feedbackActionContainer.IsVisibleInContextMenu = false;
        feedbackActionContainer.IsVisibleInApplicationMenu = false;

        var licensingGroup = helpRibbonPage.FindOrCreateGroup("RibbonPageLicensing");
        licensingGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Licensing;
        licensingGroup.MergeOrder = 400;
        var licensingActionContainer = licensingGroup.FindOrCreateActionContainer("Licensing");
        licensingActionContainer.MergeOrder = 401;
        licensingActionContainer.ContainerType = ActionContainerType.LinkItem;
        licensingActionContainer.IsVisibleInMainMenu = true;
        licensingActionContainer.IsVisibleInContextMenu = false;
        licensingActionContainer.IsVisibleInApplicationMenu = false;

        var technicalSupport = helpRibbonPage.FindOrCreateGroup("RibbonPageTechnicalSupport");
        technicalSupport.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_TechnicalSupport;
        // TOOLBAR_EDIT_ORDER_INDEX (500) is reused here as a ribbon group order, so changing it
        // also moves this group.
        technicalSupport.MergeOrder = TOOLBAR_EDIT_ORDER_INDEX;
        var technicalSupportActionContainer = technicalSupport.FindOrCreateActionContainer("TechnicalSupport");
        technicalSupportActionContainer.MergeOrder = 501;
        technicalSupportActionContainer.ContainerType = ActionContainerType.LinkItem;
        technicalSupportActionContainer.IsVisibleInMainMenu = true;
        technicalSupportActionContainer.IsVisibleInContextMenu = false;
        technicalSupportActionContainer.IsVisibleInApplicationMenu = false;

        #endregion

        #region RibbonPageSettings

        var settingsRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("RibbonPageSettings");
        // The Settings and Language captions come from shorter resource entries than the rest, but
        // RefreshRibbonCaptions still renews them, since it copies whatever the rebuilt descriptor
        // holds.
        settingsRibbonPage.Caption = LocalizationResource.Settings;
        settingsRibbonPage.MergeOrder = 9100;

        var applicationOptionsGroup = settingsRibbonPage.FindOrCreateGroup("RibbonPageSettingsOptions");
        applicationOptionsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Options;
        // Options (0), Language (10) and Appearance (200) set the group order on the Settings
        // page.
        applicationOptionsGroup.MergeOrder = 0;
        var applicationOptionsActionContainer = applicationOptionsGroup.FindOrCreateActionContainer("Options");
        applicationOptionsActionContainer.MergeOrder = 1;
        applicationOptionsActionContainer.ContainerType = ActionContainerType.LinkItem;
        applicationOptionsActionContainer.IsVisibleInMainMenu = true;
        applicationOptionsActionContainer.IsVisibleInContextMenu = false;
        applicationOptionsActionContainer.IsVisibleInApplicationMenu = false;

        var localizationGroup = settingsRibbonPage.FindOrCreateGroup("RibbonPageGroupSettignsLanguageAndRegion");
        localizationGroup.Caption = LocalizationResource.Language;
        localizationGroup.MergeOrder = 10;
        var localizationActionContainer = localizationGroup.FindOrCreateActionContainer("LanguageAndFormat");
        localizationActionContainer.MergeOrder = 1;
        localizationActionContainer.ContainerType = ActionContainerType.LinkItem;
        localizationActionContainer.IsVisibleInMainMenu = true;
        localizationActionContainer.IsVisibleInContextMenu = false;
        localizationActionContainer.IsVisibleInApplicationMenu = false;

        var appearanceGroup = settingsRibbonPage.FindOrCreateGroup("RibbonPageGroupAppearance");
        appearanceGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Appearance;
        appearanceGroup.MergeOrder = 200;
        var appearanceActionContainer = appearanceGroup.FindOrCreateActionContainer("Appearance");
        appearanceActionContainer.MergeOrder = 1;
        appearanceActionContainer.ContainerType = ActionContainerType.LinkItem;
        appearanceActionContainer.IsVisibleInMainMenu = true;
        appearanceActionContainer.IsVisibleInContextMenu = false;
        appearanceActionContainer.IsVisibleInApplicationMenu = false;

        // Developer pages are added when no current user is known or the user is an administrator.
        var securityIsEnabled =
                Application.GetCurrentUserFromSecurity();
        if (securityIsEnabled == null || securityIsEnabled.AccountType == SecurityAccountType.Administrator)
        {
            var developmentRibbonCategory = "ribbonCategoryDevelopment";
            var developerCaption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Developer;
            // All developer pages share this category id, caption and merge order.
            // UpdateRibbonForm groups pages by exactly these three values, so one differing value
            // splits them into separate categories.
            var categoryMergeOrder = 100;
            #region DesignRibbon

            var designRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("ribbonPageDesign");
            designRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Design;
            // Inside the developer category, page merge orders put Design (0) first, then Testing
            // (100), Layout (200) and Globalization (300).
            designRibbonPage.MergeOrder = 0;
            designRibbonPage.PageCategoryCaption = developerCaption;
            designRibbonPage.PageCategoryId = developmentRibbonCategory;
            designRibbonPage.PageCategoryMergeOrder = categoryMergeOrder;

            var applicationDesignActionContainer =
                    designRibbonPage.FindOrCreateGroup("RibbonPageGroupApplicationDesign");
            applicationDesignActionContainer.Caption = "Model";
            // Model (100), Appearance (200) and View Design (300) set the group order on the
            // Design page.
            applicationDesignActionContainer.MergeOrder = 100;

            var applicationDesignActionContainer1 = applicationDesignActionContainer.FindOrCreateActionContainer("ApplicationDesign");
            applicationDesignActionContainer1.MergeOrder = 101;
            applicationDesignActionContainer1.ContainerType = ActionContainerType.LinkItem;
            applicationDesignActionContainer1.IsVisibleInMainMenu = true;
            applicationDesignActionContainer1.IsVisibleInContextMenu = false;
            applicationDesignActionContainer1.IsVisibleInApplicationMenu = false;

            var systemAppearanceGroup = designRibbonPage.FindOrCreateGroup("RibbonPageGroupSystemAppearance");
            systemAppearanceGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Appearance;
            systemAppearanceGroup.MergeOrder = 200;

            var systemAppearanceActionContainer = systemAppearanceGroup.FindOrCreateActionContainer("ChooseSkin");
            // ChooseSkin (0), ConfigureSkin (1) and SystemAppearance (5) set the order inside the
            // Appearance group.
            systemAppearanceActionContainer.MergeOrder = 0;
            // Gallery containers get no bar items in UpdateRibbonForm.
            systemAppearanceActionContainer.ContainerType = ActionContainerType.RibbonGalleryItem;
            systemAppearanceActionContainer.IsVisibleInMainMenu = true;
            systemAppearanceActionContainer.IsVisibleInContextMenu = false;
            systemAppearanceActionContainer.IsVisibleInApplicationMenu = false;

            var systemAppearanceActionContainer1 =
                    systemAppearanceGroup.FindOrCreateActionContainer("ConfigureSkin");
            systemAppearanceActionContainer1.MergeOrder = 1;
            // Built as a skin drop-down plus palette gallery, both bound to the "ConfigureSkin"
            // category.
            systemAppearanceActionContainer1.ContainerType = ActionContainerType.SkinDropDownItem;
            systemAppearanceActionContainer1.IsVisibleInMainMenu = true;
            systemAppearanceActionContainer1.IsVisibleInContextMenu = false;
            systemAppearanceActionContainer1.IsVisibleInApplicationMenu = false;

            var systemAppearanceActionContainer2 =
                    systemAppearanceGroup.FindOrCreateActionContainer("SystemAppearance");
            // SystemAppearance is the only container of this group that can reach the popup menu;
            // the gallery and skin drop-down branches of UpdateRibbonForm link nothing there.
            systemAppearanceActionContainer2.MergeOrder = 5;
            systemAppearanceActionContainer2.ContainerType = ActionContainerType.LinkItem;
            systemAppearanceActionContainer2.IsVisibleInMainMenu = true;
            systemAppearanceActionContainer2.IsVisibleInContextMenu = true;
            systemAppearanceActionContainer2.IsVisibleInApplicationMenu = false;

            var applicationDesignActionContainer2 = designRibbonPage.FindOrCreateGroup("RibbonPageGroupViewDesign");
            applicationDesignActionContainer2.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewDesign;
            applicationDesignActionContainer2.MergeOrder = RIBBON_HOME_EDIT_ORDER_INDEX;

            var applicationDesignActionContainer3 =
                    applicationDesignActionContainer2.FindOrCreateActionContainer("ViewDesign");
            applicationDesignActionContainer3.MergeOrder = 301;
            applicationDesignActionContainer3.ContainerType = ActionContainerType.LinkItem;
            applicationDesignActionContainer3.IsVisibleInMainMenu = true;
            applicationDesignActionContainer3.IsVisibleInContextMenu = false;
            applicationDesignActionContainer3.IsVisibleInApplicationMenu = false;

            #endregion

            #region TestRibbonPageTest

            var testRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("ribbonPageTesting");
            testRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Testing;
            // 100 places Testing right after Design inside the developer category.
            testRibbonPage.MergeOrder = 100;
            testRibbonPage.PageCategoryCaption = developerCaption;
            testRibbonPage.PageCategoryId = developmentRibbonCategory;
            testRibbonPage.PageCategoryMergeOrder = categoryMergeOrder;

            var taskServerGroup = testRibbonPage.FindOrCreateGroup("RibbonPageGroupTaskServer");
            taskServerGroup.Caption = "Task Server";
            taskServerGroup.MergeOrder = 100;

            var taskServerActionContainer = taskServerGroup.FindOrCreateActionContainer("TaskServer");
            taskServerActionContainer.MergeOrder = 101;
            taskServerActionContainer.ContainerType = ActionContainerType.LinkItem;
            taskServerActionContainer.IsVisibleInMainMenu = true;
            taskServerActionContainer.IsVisibleInContextMenu = false;
            taskServerActionContainer.IsVisibleInApplicationMenu = false;

            var performanceTestingGroup = testRibbonPage.FindOrCreateGroup("RibbonPageGroupPerformanceTesting");
            performanceTestingGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_PerformanceTesting;
            performanceTestingGroup.MergeOrder = 200;

            var performanceTestingActionContainer = performanceTestingGroup.FindOrCreateActionContainer("PerformanceTesting");
            performanceTestingActionContainer.MergeOrder = 201;
            performanceTestingActionContainer.ContainerType = ActionContainerType.LinkItem;
            performanceTestingActionContainer.IsVisibleInMainMenu = true;
            performanceTestingActionContainer.IsVisibleInContextMenu = false;
            performanceTestingActionContainer.IsVisibleInApplicationMenu = false;

            var dataGeneratorsGroup = testRibbonPage.FindOrCreateGroup("RibbonPageGroupDataGenerators");
            dataGeneratorsGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_DataGenerators;
            // 300 from the shared constant places Data Generators between Performance Testing
            // (200) and Component Testing (400).
            dataGeneratorsGroup.MergeOrder = RIBBON_HOME_EDIT_ORDER_INDEX;

            var dataGeneratorsActionContainer = dataGeneratorsGroup.FindOrCreateActionContainer( "DataGenerators");
            dataGeneratorsActionContainer.MergeOrder = 301;
            dataGeneratorsActionContainer.ContainerType = ActionContainerType.LinkItem;
            dataGeneratorsActionContainer.IsVisibleInMainMenu = true;
            dataGeneratorsActionContainer.IsVisibleInContextMenu = false;
            dataGeneratorsActionContainer.IsVisibleInApplicationMenu = false;

            var securityIdeGroup = testRibbonPage.FindOrCreateGroup("RibbonPageGroupComponentTesting");
            securityIdeGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ComponentTesting;
            securityIdeGroup.MergeOrder = 400;

            var securityIdeActionContainer = securityIdeGroup.FindOrCreateActionContainer("ComponentTesting");
            securityIdeActionContainer.MergeOrder = 401;
            securityIdeActionContainer.ContainerType = ActionContainerType.LinkItem;
            securityIdeActionContainer.IsVisibleInMainMenu = true;
            securityIdeActionContainer.IsVisibleInContextMenu = false;
            securityIdeActionContainer.IsVisibleInApplicationMenu = false;

            #endregion

            #region Layout

            var layoutRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("ribbonPageLayout");
            layoutRibbonPage.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Layout;
            layoutRibbonPage.MergeOrder = 200;
            layoutRibbonPage.PageCategoryCaption = developerCaption;
            layoutRibbonPage.PageCategoryId = developmentRibbonCategory;
            layoutRibbonPage.PageCategoryMergeOrder = categoryMergeOrder;

            var viewLayoutGroup = layoutRibbonPage.FindOrCreateGroup("RibbonPageGroupViewLayout");
            viewLayoutGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewLayout;
            viewLayoutGroup.MergeOrder = 0;

            var viewLayoutActionContainer = viewLayoutGroup.FindOrCreateActionContainer("ViewLayout");
            viewLayoutActionContainer.MergeOrder = 1;
            viewLayoutActionContainer.ContainerType = ActionContainerType.LinkItem;
            viewLayoutActionContainer.IsVisibleInMainMenu = true;
            viewLayoutActionContainer.IsVisibleInContextMenu = false;
            viewLayoutActionContainer.IsVisibleInApplicationMenu = false;

            var globalLayoutGroup = layoutRibbonPage.FindOrCreateGroup("ribbonGroupGlobalLayout");
            globalLayoutGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_GlobalLayouting;
            globalLayoutGroup.MergeOrder = 100;

            var globalLayoutActionContainer = globalLayoutGroup.FindOrCreateActionContainer( "GlobalLayout");
            globalLayoutActionContainer.MergeOrder = 101;
            globalLayoutActionContainer.ContainerType = ActionContainerType.LinkItem;
            globalLayoutActionContainer.IsVisibleInMainMenu = true;
            globalLayoutActionContainer.IsVisibleInContextMenu = false;
            globalLayoutActionContainer.IsVisibleInApplicationMenu = false;

            #endregion

            #region Globalization

            var globalizationRibbonPage = currentTemplateDescriptor.FindOrCreateRibbonPage("ribbonPageGlobalization");
            globalizationRibbonPage.Caption = LocalizationResource.Globalization;
            // The shared constant serves here as a page order: 300 puts Globalization after Layout
            // (200) in the developer category.
            globalizationRibbonPage.MergeOrder = RIBBON_HOME_EDIT_ORDER_INDEX;
            globalizationRibbonPage.PageCategoryCaption = developerCaption;
            globalizationRibbonPage.PageCategoryId = developmentRibbonCategory;
            globalizationRibbonPage.PageCategoryMergeOrder = categoryMergeOrder;

            var localizationGlobalGroup = globalizationRibbonPage.FindOrCreateGroup("RibbonPageGroupLocalization");
            localizationGlobalGroup.Caption = LocalizationResource.Localization;
            localizationGlobalGroup.MergeOrder = 0;

            var localizationGlobalActionContainer = localizationGlobalGroup.FindOrCreateActionContainer("SystemLocalization");
            localizationGlobalActionContainer.MergeOrder = 1;
            localizationGlobalActionContainer.ContainerType = ActionContainerType.LinkItem;
            localizationGlobalActionContainer.IsVisibleInMainMenu = true;
            localizationGlobalActionContainer.IsVisibleInContextMenu = false;
            localizationGlobalActionContainer.IsVisibleInApplicationMenu = false;

            var translationGlobalGroup = globalizationRibbonPage.FindOrCreateGroup("ribbonGroupTranslation");
            translationGlobalGroup.Caption = LocalizationResource.Translation;
            translationGlobalGroup.MergeOrder = 100;

            var translationActionContainer = translationGlobalGroup.FindOrCreateActionContainer("SystemTranslation");
            translationActionContainer.MergeOrder = 101;
            translationActionContainer.ContainerType = ActionContainerType.LinkItem;
            translationActionContainer.IsVisibleInMainMenu = true;
            translationActionContainer.IsVisibleInContextMenu = false;
            translationActionContainer.IsVisibleInApplicationMenu = false;

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Status messages dock left and notifications dock right. Their merge orders also fix the
    /// order in which they are added.
    /// </summary>
    private void UpdateRibbonStatusBarDescriptor(TemplateDescriptor currentTemplateDecriptor)
    {
        var statusActionContainer = currentTemplateDecriptor.RibbonStatusBar.FindOrCreateActionContainer("StatusMessages");
        statusActionContainer.Alignment = BarItemLinkAlignment.Left;
        statusActionContainer.MergeOrder = 0;
        statusActionContainer.ContainerType = ActionContainerType.LinkItem;

        // Both status-bar containers are LinkItem containers; UpdateRibbonForm builds a
        // link-container item for each, whatever their ContainerType.
        var notificationsActionContainer = currentTemplateDecriptor.RibbonStatusBar.FindOrCreateActionContainer("Notifications");
        notificationsActionContainer.Alignment = BarItemLinkAlignment.Right;
        notificationsActionContainer.MergeOrder = 1;
        notificationsActionContainer.ContainerType = ActionContainerType.LinkItem;
    }

    /// <summary>
    /// Describes the nested-frame toolbar. Groups are ordered by MergeOrder, not by the order in
    /// which they are declared; Diagnostic (850), for example, comes before Workflow (855).
    /// </summary>
    private void UpdateToolBarDescriptor(TemplateDescriptor currentTemplateDescriptor)
    {
        // Toolbar containers set only the main and context flags, BeginGroup, merge order and the
        // default mark. UpdateToolBarGroup reads nothing else from them, so ContainerType,
        // BeginGroupInContextMenu and the application-menu flag play no part on nested toolbars.
        var linkGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("Link");
        linkGroup.MergeOrder = 0;
        var linkActionContainer = linkGroup.FindOrCreateActionContainer( "Link");
        linkActionContainer.MergeOrder = 0;
        linkActionContainer.IsVisibleInMainMenu = true;
        linkActionContainer.IsVisibleInContextMenu = true;
        linkActionContainer.BeginGroup = true;

        // Only the drop-down group below sets a caption; UpdateNestedTemplateControl uses a group
        // caption only for drop-down groups, as the text of their sub-menu button.
        var editorGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ObjectsManipulation");
        editorGroup.MergeOrder = 100;
        var editorActionContainer = editorGroup.FindOrCreateActionContainer( "ObjectsManipulation");
        editorActionContainer.MergeOrder = 100;
        editorActionContainer.IsVisibleInMainMenu = true;
        editorActionContainer.IsVisibleInContextMenu = true;
        editorActionContainer.BeginGroup = true;

         // Save (300) follows ObjectsManipulation (100) and precedes Edit (500) on the toolbar.
         var saveGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupSave");
        saveGroup.MergeOrder = 300;
        var saveActionContainer = saveGroup.FindOrCreateActionContainer( "Save");
        saveActionContainer.MergeOrder = 300;
        saveActionContainer.IsVisibleInMainMenu = true;
        saveActionContainer.IsVisibleInContextMenu = true;
        saveActionContainer.BeginGroup = true;

        var editingGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupEdit");
        editingGroup.MergeOrder = TOOLBAR_EDIT_ORDER_INDEX;
        var editingActionContainer = editingGroup.FindOrCreateActionContainer( "Edit");
        editingActionContainer.MergeOrder = TOOLBAR_EDIT_ORDER_INDEX;
        editingActionContainer.IsVisibleInMainMenu = true;
        editingActionContainer.IsVisibleInContextMenu = true;
        editingActionContainer.BeginGroup = true;

        // GoTo (720), Organize (740) and ViewSetup (800) follow Edit (500) in that order.
        var goToGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupGoTo");
        goToGroup.MergeOrder = 720;
        var goToActionContainer = goToGroup.FindOrCreateActionContainer( "GoTo");
        goToActionContainer.MergeOrder = 720;
        goToActionContainer.IsVisibleInMainMenu = true;
        goToActionContainer.IsVisibleInContextMenu = true;
        goToActionContainer.BeginGroup = true;

        var organizeGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupOrganize");
        organizeGroup.MergeOrder = 740;
        var organizeActionContainer = organizeGroup.FindOrCreateActionContainer( "Organize");
        organizeActionContainer.MergeOrder = 740;
        organizeActionContainer.IsVisibleInMainMenu = true;
        organizeActionContainer.IsVisibleInContextMenu = true;
        organizeActionContainer.BeginGroup = true;

        var viewGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupViewSetup");
        viewGroup.MergeOrder = 800;
        var viewActionContainer = viewGroup.FindOrCreateActionContainer("ViewSetup");
        viewActionContainer.MergeOrder = 800;
        viewActionContainer.IsVisibleInMainMenu = true;
        viewActionContainer.IsVisibleInContextMenu = true;
        viewActionContainer.BeginGroup = true;

        var operationGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupOperation");
        // 801 places the Operations button right after ViewSetup (800) and before Diagnostic
        // (850).
        operationGroup.MergeOrder = 801;
        // A drop-down group becomes one captioned sub-menu button holding ViewOperations,
        // ViewDesign, Appearance and Export in merge order 810 to 825.
        operationGroup.IsDropDownGroup = true;
        operationGroup.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateToolBarDescriptor_Operations;
        // The group's BeginGroup is used for the sub-menu button's own link on the toolbar; each
        // container inside keeps its own BeginGroup for sections within the drop-down.
        operationGroup.BeginGroup = true;
        var operationActionContainer = operationGroup.FindOrCreateActionContainer("ViewOperations");
        operationActionContainer.MergeOrder = 810;
        operationActionContainer.IsVisibleInMainMenu = true;
        operationActionContainer.IsVisibleInContextMenu = true;
        operationActionContainer.BeginGroup = true;

        var viewDesignActionContainer = operationGroup.FindOrCreateActionContainer( "ViewDesign");
        viewDesignActionContainer.MergeOrder = 815;
        viewDesignActionContainer.IsVisibleInMainMenu = true;
        viewDesignActionContainer.IsVisibleInContextMenu = true;
        viewDesignActionContainer.BeginGroup = true;

        var appearanceActionContainer = operationGroup.FindOrCreateActionContainer("Appearance");
        appearanceActionContainer.MergeOrder = 820;
        appearanceActionContainer.IsVisibleInMainMenu = true;
        appearanceActionContainer.IsVisibleInContextMenu = true;
        // Appearance starts no section of its own, so it shares one with ViewDesign inside the
        // drop-down.
        appearanceActionContainer.BeginGroup = false;
        
        var exportActionContainer = operationGroup.FindOrCreateActionContainer("Export");
        exportActionContainer.MergeOrder = 825;
        exportActionContainer.IsVisibleInMainMenu = true;
        exportActionContainer.IsVisibleInContextMenu = true;
        exportActionContainer.BeginGroup = true;

        var workflowGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupWorkflow");
        workflowGroup.MergeOrder = 855;
        var workflowActionContainer = workflowGroup.FindOrCreateActionContainer("Workflow");
        workflowActionContainer.MergeOrder = 856;
        workflowActionContainer.IsVisibleInMainMenu = true;
        workflowActionContainer.IsVisibleInContextMenu = true;
        workflowActionContainer.BeginGroup = true;

        var viewsGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupView");
        // View (860) and Reports (870) follow Workflow (855) on the toolbar.
        viewsGroup.MergeOrder = 860;
        var viewsActionContainer = viewsGroup.FindOrCreateActionContainer( "View");
        viewsActionContainer.MergeOrder = 861;
        viewsActionContainer.IsVisibleInMainMenu = true;
        viewsActionContainer.IsVisibleInContextMenu = true;
        viewsActionContainer.BeginGroup = true;

        var reportsGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupReports");
        reportsGroup.MergeOrder = 870;
        var reportsActionContainer = reportsGroup.FindOrCreateActionContainer("Reports");
        reportsActionContainer.MergeOrder = 871;
        reportsActionContainer.IsVisibleInMainMenu = true;
        reportsActionContainer.IsVisibleInContextMenu = true;
        reportsActionContainer.BeginGroup = true;

        var diagnosticGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupDiagnostic");
        diagnosticGroup.MergeOrder = 850;
        var diagnosticActionContainer = diagnosticGroup.FindOrCreateActionContainer( "Diagnostic");
        diagnosticActionContainer.MergeOrder = 850;
        diagnosticActionContainer.IsVisibleInMainMenu = true;
        diagnosticActionContainer.IsVisibleInContextMenu = true;
        diagnosticActionContainer.BeginGroup = true;

        var filtersGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupFilters");
        // Filters (900) and Unspecified (950) follow Reports (870); File, Menu, Print,
        // ObjectDetail and ViewLayout then run from 1050 to 1300.
        filtersGroup.MergeOrder = 900;
        var filtersActionContainer = filtersGroup.FindOrCreateActionContainer("Filters");
        filtersActionContainer.MergeOrder = 900;
        filtersActionContainer.IsVisibleInMainMenu = true;
        filtersActionContainer.IsVisibleInContextMenu = true;
        filtersActionContainer.BeginGroup = true;

        var unspecifiedGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupUnspecified");
        unspecifiedGroup.MergeOrder = 950;
        var unspecifiedActionContainer = unspecifiedGroup.FindOrCreateActionContainer( "Unspecified");
        unspecifiedActionContainer.MergeOrder = 950;
        unspecifiedActionContainer.IsVisibleInMainMenu = true;
        unspecifiedActionContainer.IsVisibleInContextMenu = true;
        unspecifiedActionContainer.BeginGroup = true;
        unspecifiedActionContainer.IsDefaultActionContainer = true;
        
        var fileGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupFile");
        fileGroup.MergeOrder = 1050;
        var fileActionContainer = fileGroup.FindOrCreateActionContainer( "File");
        fileActionContainer.MergeOrder = 1050;
        fileActionContainer.IsVisibleInMainMenu = true;
        fileActionContainer.IsVisibleInContextMenu = true;
        fileActionContainer.BeginGroup = true;
        fileActionContainer.IsDefaultActionContainer = true;

        var menuGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupMenu");
        menuGroup.MergeOrder = 1100;
        var menuActionContainer = menuGroup.FindOrCreateActionContainer( "Menu");
        menuActionContainer.MergeOrder = 1100;
        menuActionContainer.IsVisibleInMainMenu = true;
        menuActionContainer.IsVisibleInContextMenu = true;
        menuActionContainer.BeginGroup = true;
        menuActionContainer.IsDefaultActionContainer = true;

        var printGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupPrint");
        printGroup.MergeOrder = 1120;
        var printActionContainer = printGroup.FindOrCreateActionContainer("Print");
        printActionContainer.MergeOrder = 1120;
        printActionContainer.IsVisibleInMainMenu = true;
        printActionContainer.IsVisibleInContextMenu = true;
        printActionContainer.BeginGroup = true;
        printActionContainer.IsDefaultActionContainer = true;

        var objectDetailGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupObjectDetail");
        objectDetailGroup.MergeOrder = 1150;
        var objectDetailActionContainer = objectDetailGroup.FindOrCreateActionContainer("ObjectDetail");
        objectDetailActionContainer.MergeOrder = 1150;
        objectDetailActionContainer.IsVisibleInMainMenu = true;
        objectDetailActionContainer.IsVisibleInContextMenu = true;
        objectDetailActionContainer.BeginGroup = true;
        objectDetailActionContainer.IsDefaultActionContainer = true;

        var viewLayoutGroup = currentTemplateDescriptor.FindOrCreateToolBarGroup("ToolbarGroupViewLayout");
        viewLayoutGroup.MergeOrder = 1300;
        var viewLayoutActionContainer = viewLayoutGroup.FindOrCreateActionContainer("ViewLayout");
        viewLayoutActionContainer.MergeOrder = 1300;
        viewLayoutActionContainer.IsVisibleInMainMenu = true;
        viewLayoutActionContainer.IsVisibleInContextMenu = true;
        viewLayoutActionContainer.BeginGroup = true;
        viewLayoutActionContainer.IsDefaultActionContainer = true;
    }

    /// <summary>
    /// Rebuilds the toolbar and context menu of a nested frame from the toolbar part of the
    /// descriptor. Existing items, links and containers are cleared first so a rebuild does not
    /// stack duplicates.
    /// </summary>
    private void UpdateNestedTemplateControl(INestedFrameTemplate nestedTemplate)
    {
        // Bar item ids are assigned in sequence. Each action container uses two (toolbar and
        // context), and each drop-down group uses one more for its sub item.
        var barItemId = 0;
        // BeginUpdate on the toolbar and the bar manager batches all changes below until the
        // matching EndUpdate calls.
        nestedTemplate.ToolBar.BeginUpdate();
        nestedTemplate.BarManager.BeginUpdate();
        nestedTemplate.ToolBar.ItemLinks.Clear();
        nestedTemplate.ToolBar.ItemLinks.Clear();
        nestedTemplate.ContextMenu.ItemLinks.Clear();
        // Removing every bar item first lets the id counter restart at 0 without clashing with
        // items from an earlier build of the same frame.
        nestedTemplate.BarManager.Items.Clear();
        // Action containers are cleared too, so no container still refers to a bar item removed
        // just above.
        nestedTemplate.BarManager.ActionContainers.Clear();

        // Toolbar groups are handled in merge order, and bar item ids are handed out in that
        // order. For example, Link (0) has one container, whose two items get ids 0 and 1, and
        // ObjectsManipulation (100) then gets 2 and 3.
        foreach (var groupMetadata in TemplateDescriptor.ToolbarGroups.OrderBy(x => x.MergeOrder))
        {
            if (!groupMetadata.IsDropDownGroup)
                UpdateToolBarGroup(nestedTemplate, groupMetadata, ref barItemId);
            else
            {
                // A drop-down group becomes one BarSubItem on the toolbar, and its containers are
                // linked inside it. HideWhenEmpty hides the button when no action in it is
                // available.
                var groupContainer = new BarSubItem
                {
                    Id = barItemId++,
                    Name = groupMetadata.Id,
                    Caption = groupMetadata.Caption,
                    HideWhenEmpty = true
                };
                // The sub item is registered with the bar manager before its own link and the
                // links of its containers are added.
                nestedTemplate.BarManager.Items.Add(groupContainer);
                nestedTemplate.ToolBar.LinksPersistInfo.Add(new LinkPersistInfo(groupContainer, groupMetadata.BeginGroup));
                // Passing the sub item as parent sends this group's toolbar links into the
                // drop-down instead of onto the bar.
                UpdateToolBarGroup(nestedTemplate, groupMetadata, ref barItemId, groupContainer);
            }
        }

        // EndUpdate calls run in reverse order of the BeginUpdate calls above.
        nestedTemplate.BarManager.EndUpdate();
        nestedTemplate.ToolBar.EndUpdate();

        //ensure that the bar items have been initialized
        nestedTemplate.BarManager.ForceInitialize();
    }

    /// <summary>
    /// Adds one toolbar group's containers. When parentItem is set, toolbar links go into that sub
    /// item instead of the bar itself, while context-menu links always go onto the frame's context
    /// menu.
    /// </summary>
    private void UpdateToolBarGroup(INestedFrameTemplate nestedTemplate, ToolbarGroupMetadata groupMetadata, ref int barItemId, BarSubItem parentItem = null)
    {
        // Containers within a group follow their own merge order; in the Operations group this
        // gives ViewOperations (810), ViewDesign (815), Appearance (820) and Export (825).
        foreach (var actionContainer in groupMetadata.ActionContainers.OrderBy(x => x.MergeOrder))
        {
            // Both items are created and added to the bar manager whether or not the container is
            // visible anywhere; an item whose flags are both off simply gets no link.
            var barLinkItem = new BarLinkContainerExItem
            {
                Id = barItemId++,
                MergeType = actionContainer.MergeType,
                MergeOrder = actionContainer.MergeOrder,
                Name = actionContainer.BarItemContainerId
            };
            var barLinkContextItem = new BarLinkContainerExItem
            {
                Id = barItemId++,
                MergeType = actionContainer.MergeType,
                MergeOrder = actionContainer.MergeOrder,
                Name = actionContainer.BarItemContextContainerId
            };
            nestedTemplate.BarManager.Items.Add(barLinkItem);
            nestedTemplate.BarManager.Items.Add(barLinkContextItem);

            // Checked by item name, so a container id already on the toolbar is not linked again.
            if (actionContainer.IsVisibleInMainMenu && !nestedTemplate.ToolBar.ItemLinks.Any(x => x.Item.Name == actionContainer.BarItemContainerId))
            {
                if (parentItem == null)
                    nestedTemplate.ToolBar.LinksPersistInfo.Add(new LinkPersistInfo(barLinkItem, actionContainer.BeginGroup));
                else
                    parentItem.LinksPersistInfo.Add(new LinkPersistInfo(barLinkItem, actionContainer.BeginGroup));


                // Binds the container's action category to the toolbar item, so actions of that
                // category are placed through this item.
                var newActionContainer =
                    new BarLinkActionControlContainer(actionContainer.ActionCategory, barLinkItem);
                nestedTemplate.BarManager.ActionContainers.Add(newActionContainer);

                // Later default containers overwrite earlier ones. Among toolbar groups ordered by
                // merge order, ViewLayout (1300) is the last marked default and wins.
                if (actionContainer.IsDefaultActionContainer)
                    nestedTemplate.DefaultActionContainer = newActionContainer;
            }

            // The context check looks at the context item name, separately from the toolbar check,
            // so one descriptor container can appear in both places.
            if (actionContainer.IsVisibleInContextMenu && !nestedTemplate.ContextMenu.ItemLinks.Any(x => x.Item.Name == actionContainer.BarItemContextContainerId))
            {
                // Every context-menu container starts a new group, regardless of the descriptor's
                // BeginGroup.
                nestedTemplate.ContextMenu.LinksPersistInfo.Add(new LinkPersistInfo(barLinkContextItem, true));
                // The context side is bound to ActionCategoryContext, which may differ from the
                // toolbar category of the same container.
                var newActionContainerContext =
                    new BarLinkActionControlContainer(actionContainer.ActionCategoryContext,
                        barLinkContextItem);
                nestedTemplate.BarManager.ActionContainers.Add(newActionContainerContext);
            }
        }
    }

    /// <summary>
    /// Rebuilds all pages, groups, header items, menus and the status bar of a ribbon form from the
    /// descriptor. Everything is cleared first, and layout and updates stay suspended until the
    /// end.
    /// </summary>
    private void UpdateRibbonForm(IRibbonFormTemplate ribbonForm)
    {
        // These lookups describe only the form being built now, so they are reset on each build.
        _actionContainers.Clear();
        _barLinkContainers.Clear();
        // Marks the first page handled in this build; the page loop below resets it after that
        // page.
        var isDefaultRibbon = true;
        // Bar item ids restart at 0 on every build. The two header containers take 0 and 1, and
        // every item created later in this method continues the same sequence.
        var barItemId = 0;
        // Throws unless the ribbon is an XafRibbonControlV2, whose ActionContainers and
        // ActionControls collections are used below.
        var xafRibbon = ElrivioArgumentException.ThrowIfNotType<XafRibbonControlV2>(ribbonForm.Ribbon, "ribbonForm.Ribbon");
        // Layout and updates of the ribbon, its bar manager, the context menu and the application
        // menu are suspended together here and resumed together at the end of the method.
        xafRibbon.SuspendLayout();
        xafRibbon.Manager?.BeginUpdate();
        ribbonForm.ContextMenu.BeginUpdate();
        ribbonForm.ApplicationMenu.BeginUpdate();
        // Everything from an earlier build is cleared first: action containers, menu links,
        // status-bar links, pages, items and header links, so a rebuild starts from an empty
        // ribbon.
        xafRibbon.ActionContainers.Clear();
        ribbonForm.ContextMenu.ItemLinks.Clear();
        ribbonForm.ApplicationMenu.ItemLinks.Clear();
        // The status bar is checked for null before its layout is suspended and its links cleared.
        if (ribbonForm.StatusBar != null)
        {
            ribbonForm.StatusBar.SuspendLayout();
            ribbonForm.StatusBar.ItemLinks.Clear();
        }
        xafRibbon.Pages.Clear();
        xafRibbon.Items.Clear();
        xafRibbon.PageHeaderItemLinks.Clear();

        // Left and right page-header containers are made first and get ids 0 and 1. Actions in the
        // "RibbonHeaderLeft" and "RibbonHeaderRight" categories appear beside the page tabs.
        var ribbonHeaderLeftContainer = new BarLinkContainerExItem
        {
            Id = barItemId++,
            MergeOrder = 0,
            MergeType = BarMenuMerge.MergeItems,
            Name = "RibbonHeaderLeft",
            Caption = "Page Header Left",
            Alignment = BarItemLinkAlignment.Left
        };
        var ribbonHeaderRightContainer = new BarLinkContainerExItem
        {
            Id = barItemId++,
            MergeOrder = 0,
            MergeType = BarMenuMerge.MergeItems,
            Name = "RibbonHeaderRight",
            Caption = "Page Header Right",
            Alignment = BarItemLinkAlignment.Right
        };

        var ribbonHeaderLeft = new BarLinkActionControlContainer();
        // The category and bar item are assigned between BeginInit and EndInit, following the
        // ISupportInitialize pattern, so both are in place when initialization ends.
        ribbonHeaderLeft.BeginInit();
        ribbonHeaderLeft.ActionCategory = "RibbonHeaderLeft";
        ribbonHeaderLeft.BarContainerItem = ribbonHeaderLeftContainer;
        ribbonHeaderLeft.EndInit();
        // Stored by category, so the header containers are part of the lookup for this build too.
        _actionContainers[ribbonHeaderLeft.ActionCategory] = ribbonHeaderLeft;
        var ribbonHeaderRight = new BarLinkActionControlContainer();
        ribbonHeaderRight.BeginInit();
        ribbonHeaderRight.ActionCategory = "RibbonHeaderRight";
        ribbonHeaderRight.BarContainerItem = ribbonHeaderRightContainer;
        ribbonHeaderRight.EndInit();
        _actionContainers[ribbonHeaderRight.ActionCategory] = ribbonHeaderRight;

        // The header items are added to the ribbon's items before the page header links to them.
        xafRibbon.Items.Add(ribbonHeaderLeftContainer);
        xafRibbon.Items.Add(ribbonHeaderRightContainer);
        xafRibbon.ActionContainers.Add(ribbonHeaderLeft);
        xafRibbon.ActionContainers.Add(ribbonHeaderRight);

        // The header containers are linked into the page header row, not into any page group.
        xafRibbon.PageHeaderItemLinks.Add(ribbonHeaderLeftContainer);
        xafRibbon.PageHeaderItemLinks.Add(ribbonHeaderRightContainer);

        var ribbonMerging = false;
        // Pages are grouped by their category triple (merge order, id, caption) and handled in
        // category merge order. Pages with no category all share one key whose values are null.
        foreach (var categoryPages in TemplateDescriptor.RibbonPages.GroupBy(x => new 
               {
                   x.PageCategoryMergeOrder,
                   x.PageCategoryId,
                   x.PageCategoryCaption
               } ).OrderBy(x=>x.Key.PageCategoryMergeOrder))
        {
            // Pages without a category go into the ribbon's own page list. With both optional
            // pages on, those defined here come out as Home 0, View 100, Tools 200, Contacts 1000,
            // Reports 2000, Help 9000 and Settings 9100, while the developer pages share one
            // category.
            var pagesCollection = xafRibbon.Pages;
            // A page category is created only when all three key parts are set. Otherwise the
            // pages go straight into the ribbon's own Pages collection. For example, the developer
            // pages share "ribbonCategoryDevelopment" with merge order 100 and are placed under
            // one category.
            if (categoryPages.Key.PageCategoryMergeOrder != null && !String.IsNullOrWhiteSpace(categoryPages.Key.PageCategoryId) && !String.IsNullOrWhiteSpace(categoryPages.Key.PageCategoryCaption) )
            {
                // The cast is reached only after the null check above. The category takes its Name
                // from the category id and its Text from the caption.
                var pageCategory = new RibbonPageCategory { Name = categoryPages.Key.PageCategoryId,  Text = categoryPages.Key.PageCategoryCaption, MergeOrder = (int)categoryPages.Key.PageCategoryMergeOrder };
                xafRibbon.PageCategories.Add(pageCategory);
                pagesCollection = pageCategory.Pages;
            }

            // Within a category, pages follow their MergeOrder. On Home 0, View 100 and Tools 200,
            // these values also set the tab order.
            foreach (var ribbonPageDescriptor in categoryPages.OrderBy(x => x.MergeOrder))
            {

                // A page already present under the same name is reused, so its groups are appended
                // rather than duplicated as a second tab.
                var ribbonPage = pagesCollection.FirstOrDefault(x => x.Name == ribbonPageDescriptor.Id);
                // When no page of this name is in the collection, one is either reused or created
                // below.
                if (ribbonPage == null)
                {
                    // isDefaultRibbon is true only for the first page handled in this build. Only
                    // that page may take over a page already sitting in the collection.
                    if (isDefaultRibbon && pagesCollection.Count > 0)
                    {
                        ribbonPage = pagesCollection[0];
                        if (pagesCollection.Count > 1)
                        {
                            var pagesToRemove = pagesCollection.ToArray();
                            for (var i = 0; i < pagesToRemove.Length; i++)
                            {
                                pagesCollection.Remove(pagesToRemove[i]);
                            }
                        }
                    }

                    if (ribbonPage == null)
                    {
                        // A new page is made only when nothing of that name was found and no page
                        // was taken over.
                        ribbonPage = new RibbonPage();
                        pagesCollection.Add(ribbonPage);
                    }
                }

                // Name must equal the descriptor Id. MainForm_Shown and RefreshPageCollection both
                // find pages by this name.
                ribbonPage.MergeOrder = ribbonPageDescriptor.MergeOrder;
                ribbonPage.Name = ribbonPageDescriptor.Id;
                // Text is copied from the descriptor; RefreshRibbonCaptions later renews it by
                // finding the page through its Name.
                ribbonPage.Text = ribbonPageDescriptor.Caption;

                // Groups are filtered by form type: Both always, Main only on the main form, View
                // only on detail forms. Action containers below use the same rule.
                foreach (var groupDescriptor in ribbonPageDescriptor.Groups.Where(x => x.FormType == FormType.Both ||
                                                                  (x.FormType == FormType.Main && ribbonForm.IsMainForm)
                                                                  || (x.FormType == FormType.View && !ribbonForm.IsMainForm))
                             .OrderBy(x => x.MergeOrder))
                {
                    // AllowMinimize is off, so groups are not collapsed into a drop-down when the
                    // ribbon narrows.
                    var ribbonPageGroup = new RibbonPageGroup
                    {
                        Name = groupDescriptor.Id,
                        Text = groupDescriptor.Caption,
                        MergeOrder = groupDescriptor.MergeOrder,
                        AllowTextClipping = groupDescriptor.AllowTextClipping,
                        ShowCaptionButton = groupDescriptor.ShowCaptionButton,
                        AllowMinimize = false,
                    };

                    // Containers are taken in merge order. When two share an action category, this
                    // order decides which one binds the shared action container first, and it also
                    // decides which default container is assigned last.
                    foreach (var actionContainer in groupDescriptor.ActionContainers.Where(x => x.FormType == FormType.Both ||
                                                                                                (x.FormType == FormType.Main && ribbonForm.IsMainForm) ||
                                                                                                (x.FormType == FormType.View && !ribbonForm.IsMainForm)).OrderBy(x => x.MergeOrder))
                    {

                        // Each branch below builds bar items for one ContainerType. An unknown
                        // type reaches the final else and throws NotSupportedException, so a new
                        // type needs its own branch here.
                        if (actionContainer.ContainerType == ActionContainerType.LinkItem)
                        {
                            // On the main form only, the "Windows" container also gets a docking
                            // window-list menu item. Its merge order is one less than the
                            // container's (2102 - 1 = 2101), so it sorts just ahead of the window
                            // actions.
                            if (ribbonForm.IsMainForm && actionContainer.IsVisibleInMainMenu && actionContainer.ActionCategory == "Windows")
                            {
                                var windowMenuBarItem = new BarDockingMenuItem
                                {
                                    Id = barItemId++,
                                    Name = "WindowsMenuItem",
                                    MergeOrder = actionContainer.MergeOrder - 1,
                                    MergeType = actionContainer.MergeType,
                                    Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_WindowList,
                                    LargeGlyph = ImageLoader.Instance
                                        .GetLargeImageInfo("Action_WindowList").Image
                                };
                                // Assigns the small image from the same image name whose large
                                // glyph was set above.
                                ImageOptionsHelper.AssignImage(windowMenuBarItem.ImageOptions, "Action_WindowList");
                                // Hooked so that commands added to the window list get the images
                                // chosen in ItemLinks_CollectionChanged.
                                windowMenuBarItem.ItemLinks.CollectionChanged += ItemLinks_CollectionChanged;
                                xafRibbon.Items.Add(windowMenuBarItem);
                                // The window-list item is linked into the group before
                                // CreateActionContainer links the Windows container, so it comes
                                // first among the group's links.
                                ribbonPageGroup.ItemLinks.Add(windowMenuBarItem);
                            }

                            // The ribbon link and the context-menu link are separate bar items
                            // with separate names. One item cannot be linked into both the ribbon
                            // group and the popup menu under distinct action categories.
                            var barLinkItem = new BarLinkContainerExItem
                            {
                                Id = barItemId++,
                                MergeOrder = actionContainer.MergeOrder,
                                MergeType = actionContainer.MergeType,
                                Name = actionContainer.BarItemContainerId,
                                Caption = actionContainer.Caption
                            };
                            // Ids are consecutive. The first page handled is Home, so its first
                            // LinkItem container, ObjectsCreation, gets 2 for its ribbon item and
                            // 3 for its context item, right after the two header containers.
                            var barLinkContextItem = new BarLinkContainerExItem
                            {
                                Id = barItemId++,
                                MergeOrder = actionContainer.MergeOrder,
                                MergeType = actionContainer.MergeType,
                                Name = actionContainer.BarItemContextContainerId,
                                Caption = actionContainer.Caption
                            };
                            // Passes both new items on; CreateActionContainer decides whether they
                            // are added to the ribbon and where they are linked.
                            CreateActionContainer(ribbonForm, xafRibbon, barLinkItem, barLinkContextItem, actionContainer, ribbonPageGroup);
                        }
                        else if (actionContainer.ContainerType == ActionContainerType.SubItem)
                        {
                            // SubItem containers render as a drop-down button. On Home, only the
                            // Import container uses this type.
                            var barLinkItem = new BarSubItem
                            {
                                Id = barItemId++,
                                MergeOrder = actionContainer.MergeOrder,
                                MergeType = actionContainer.MergeType,
                                Name = actionContainer.BarItemContainerId,
                                Caption = actionContainer.Caption
                            };
                            // The same pair of items as in the LinkItem branch, but as BarSubItem,
                            // so the link shows as a drop-down holding the container's actions.
                            var barLinkContextItem = new BarSubItem
                            {
                                Id = barItemId++,
                                MergeOrder = actionContainer.MergeOrder,
                                MergeType = actionContainer.MergeType,
                                Name = actionContainer.BarItemContextContainerId,
                                Caption = actionContainer.Caption
                            };
                            CreateActionContainer(ribbonForm, xafRibbon, barLinkItem, barLinkContextItem, actionContainer, ribbonPageGroup);
                        }
                        else if (actionContainer.ContainerType == ActionContainerType.RibbonGalleryItem)
                        {
                        }
                        else if (actionContainer.ContainerType == ActionContainerType.SkinDropDownItem)
                        {
                            // The skin drop-down and its palette gallery are driven by one
                            // BarConfigureSkinActionControl bound to the container's action
                            // category, not by a BarLinkActionControlContainer.
                            var skinButtonItem = new SkinDropDownButtonItem
                            {
                                Id = barItemId++,
                                MergeOrder = actionContainer.MergeOrder,
                                MergeType = actionContainer.MergeType,
                                Name = actionContainer.BarItemContainerId,
                                Caption = actionContainer.Caption
                            };
                            var skinButtonItemGallery = new SkinPaletteRibbonGalleryBarItem
                            {
                                Id = barItemId++,
                                MergeOrder = actionContainer.MergeOrder,
                                MergeType = actionContainer.MergeType,
                                Name = "SkinPallete",
                                Caption = "Skin Pallete"
                            };
                            // Both skin items are added to the ribbon's items before the action
                            // control binds them.
                            xafRibbon.Items.Add(skinButtonItem);
                            xafRibbon.Items.Add(skinButtonItemGallery);
                            var constrolItem = new BarConfigureSkinActionControl();
                            constrolItem.BeginInit();
                            // The control is bound through ActionId, which receives the
                            // container's action category.
                            constrolItem.ActionId = actionContainer.ActionCategory;
                            constrolItem.BarItem = skinButtonItem;
                            constrolItem.SkinPaletteBarItem = skinButtonItemGallery;
                            constrolItem.EndInit();
                            xafRibbon.ActionControls.Add(constrolItem);
                            // Both skin items are linked into the group without looking at the
                            // visibility flags.
                            ribbonPageGroup.ItemLinks.Add(skinButtonItem);
                            ribbonPageGroup.ItemLinks.Add(skinButtonItemGallery);
                        }
                        else
                            throw new NotSupportedException("ActionContainerType '" +
                                                            actionContainer.ContainerType.ToString() +
                                                            "' is not supported.");
                    }

                    // The cast gives null for forms that do not implement IMainRibbonFormTemplate,
                    // which skips the navigation item below.
                    var mainRibbonForm = ribbonForm as IMainRibbonFormTemplate;
                    // The navigation-pane visibility item is added once per build, to the first
                    // group marked HoldsNavigation, and only on forms that implement
                    // IMainRibbonFormTemplate. ribbonMerging blocks a second copy.
                    if ((groupDescriptor.HoldsNavigation) && !ribbonMerging && mainRibbonForm != null)
                    {
                        var visibilityBarSubItem = new BarSubItem
                        {
                            Id = barItemId++,
                            Name = "barSubItemNavigationPane",
                            Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_Visibility
                        };
                        var imageInfo = ImageLoader.Instance.GetImageInfo("Action_NavigationBar");
                        // Uses the SVG image when the library holds one, otherwise the raster
                        // image as the large glyph.
                        if (imageInfo.IsSvgImage)
                            visibilityBarSubItem.ImageOptions.SvgImage = imageInfo.CreateSvgImage();
                        else
                            visibilityBarSubItem.LargeGlyph = imageInfo.Image;

                        // The item goes in at index 0 so it leads the group ahead of the
                        // navigation actions already linked.
                        if (ribbonPageGroup.ItemLinks.Count > 0)
                            ribbonPageGroup.ItemLinks.Insert(0, visibilityBarSubItem);
                        else
                            ribbonPageGroup.ItemLinks.Add(visibilityBarSubItem);

                        // The item is registered with the ribbon's items after it has been linked
                        // into the group.
                        xafRibbon.Items.Add(visibilityBarSubItem);

                        // The main form keeps this item so it can fill it with the navigation-pane
                        // visibility options.
                        mainRibbonForm.SetNavigationPane(visibilityBarSubItem);
                        ribbonMerging = true;
                    }

                    // The group is added to the page only after all its links exist.
                    ribbonPage.Groups.Add(ribbonPageGroup);
                }

                // After the first page of the build, no later page may take over a page already in
                // a collection.
                isDefaultRibbon = false;
            }
        }

        // The status bar is rebuilt from the descriptor's status-bar containers in merge order:
        // StatusMessages (0) on the left, Notifications (1) on the right.
        ribbonForm.StatusBar.BeginUpdate();
        // Any links added to the status bar since the earlier clear are removed before it is
        // filled.
        ribbonForm.StatusBar.ItemLinks.Clear();
        foreach (var actionContainer in TemplateDescriptor.RibbonStatusBar.ActionContainers.OrderBy(x => x.MergeOrder))
        {
            // Each item carries the descriptor's alignment, which puts StatusMessages on the left
            // and Notifications on the right.
            var barLinkItem = new BarLinkContainerExItem
            {
                Id = barItemId++,
                MergeOrder = actionContainer.MergeOrder,
                MergeType = actionContainer.MergeType,
                Name = actionContainer.BarItemContainerId,
                Caption = actionContainer.Caption,
                Alignment = actionContainer.Alignment
            };
            // Status messages may carry arbitrary text. HTML formatting is turned off on the
            // container and, through LinkAdded, on every item linked into it later, so markup-like
            // text is shown literally.
            if (actionContainer.ActionCategory == "StatusMessages")
            {
                if (barLinkItem != null)
                {
                    var linkContainerExItem = barLinkItem;
                    linkContainerExItem.AllowHtmlText = DefaultBoolean.False;
                    // LinkAdded covers items linked later, and Disposed removes both handlers when
                    // this container goes away.
                    linkContainerExItem.LinkAdded += ExItemContainer_LinkAdded;
                    linkContainerExItem.Disposed += ExItemContainer_Disposed;
                }

                // The helper writes status messages through this container item.
                ribbonForm.StatusMessagesHelper = new StatusMessagesHelper(barLinkItem);
            }

            // The item joins the ribbon's items before its action container and status-bar link
            // refer to it.
            xafRibbon.Items.Add(barLinkItem);

            // Status-bar action containers are added to the ribbon but not to the
            // _actionContainers lookup.
            var actionContainerStatusBar = new BarLinkActionControlContainer();
            actionContainerStatusBar.BeginInit();
            actionContainerStatusBar.ActionCategory = actionContainer.ActionCategory;
            actionContainerStatusBar.BarContainerItem = barLinkItem;
            actionContainerStatusBar.EndInit();
            xafRibbon.ActionContainers.Add(actionContainerStatusBar);
            // Links are added in merge order, so StatusMessages (0) is linked before Notifications
            // (1).
            ribbonForm.StatusBar.ItemLinks.Add(barLinkItem);
        }

        ribbonForm.StatusBar.EndUpdate();
        ribbonForm.StatusBar?.ResumeLayout();
        ribbonForm.ContextMenu.EndUpdate();
        ribbonForm.ApplicationMenu.EndUpdate();
        xafRibbon.Manager?.EndUpdate();
        xafRibbon.ResumeLayout();
        // Invalidate asks for a repaint once all updates and layouts have been resumed.
        xafRibbon.Invalidate();
    }


    /// <summary>
    /// Gives the document-manager commands in the window list their own small images. The command
    /// id is reached by reflection through Tag.Args.Command and its non-public ID property. If any
    /// step is missing or null, the handler returns and the item keeps its default image.
    /// </summary>
    private void ItemLinks_CollectionChanged(object sender, CollectionChangeEventArgs e)
    {
        // Only added links need an image; removals and refreshes are ignored.
        if (e.Action != CollectionChangeAction.Add) 
            return;
        // Elements that are not a BarItemLink become null and stop at the next check, as do links
        // whose item has no Tag.
        var itemLink = e.Element as BarItemLink;
        if (itemLink?.Item?.Tag == null)
            return;

        // Each reflection step may find nothing. For example, a tag type with no Args property
        // makes GetProperty return null, and the handler returns at once.
        var typeTag = itemLink.Item.Tag.GetType();
        var typeTagPropertyInfo = typeTag.GetProperty("Args");
        if (typeTagPropertyInfo == null)
            return;

        // The property values are read from the actual objects, so each step depends on the
        // runtime type of the value before it.
        var propertyTagValue = typeTagPropertyInfo.GetValue(itemLink.Item.Tag);
        if (propertyTagValue == null)
            return;

        // Command is looked up as a public property on the runtime type of the Args value.
        var argsPropertyInfo = propertyTagValue.GetType().GetProperty("Command");
        if (argsPropertyInfo == null)
            return;

        var argsPropertyInfoValue = argsPropertyInfo.GetValue(propertyTagValue);
        if (argsPropertyInfoValue == null)
            return;

        // ID is looked up as a non-public instance property, so a public property of the same name
        // would not be found here.
        var idPropertyInfo = argsPropertyInfoValue.GetType().GetProperty("ID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Without a non-public ID property on the command object, the link keeps its default
        // image.
        if (idPropertyInfo == null)
            return;

        // The "as" cast to a nullable enum yields null for any other type, and null matches none
        // of the branches below.
        var idPropertyInfoValue = idPropertyInfo.GetValue(argsPropertyInfoValue) as DevExpress.XtraBars.Docking2010.DocumentManagerStringId?;
        // Comparing a nullable enum with a constant is false when the value is null, so an unknown
        // or missing id falls through every branch and no image is assigned.
        if (idPropertyInfoValue == DevExpress.XtraBars.Docking2010.DocumentManagerStringId.DockFloatWindowCaption)
            itemLink.Item.ImageOptions.AssignSmallImage("Action_WindowList_Float");
        else if (idPropertyInfoValue == DevExpress.XtraBars.Docking2010.DocumentManagerStringId.DockFloatAllWindowsCaption)
            itemLink.Item.ImageOptions.AssignSmallImage("Action_WindowList_FloatAll");
        else if (idPropertyInfoValue == DevExpress.XtraBars.Docking2010.DocumentManagerStringId.CloseAllDocumentsCaption)
            itemLink.Item.ImageOptions.AssignSmallImage("Action_WindowList_CloseAllDocuments");
        else if (idPropertyInfoValue == DevExpress.XtraBars.Docking2010.DocumentManagerStringId.ResetLayoutCaption)
            itemLink.Item.ImageOptions.AssignSmallImage("Action_WindowList_ResetWindowLayout");
        else if (idPropertyInfoValue == DevExpress.XtraBars.Docking2010.DocumentManagerStringId.WindowListCaption)
            itemLink.Item.ImageOptions.AssignSmallImage("Action_WindowList_OpenedWindows");
    }

    /// <summary>
    /// Creates or reuses the bar items and action containers for one descriptor container, then
    /// links them into the ribbon group, context menu and application menu as its visibility flags
    /// allow. Nothing is created when the container shows nowhere.
    /// </summary>
    private void CreateActionContainer(IRibbonFormTemplate ribbonForm, XafRibbonControlV2 ribbon,
        BarLinkContainerItem ribbonBarLinkExItem, BarLinkContainerItem contextBarLinkExItem, ActionContainerMetdata actionContainer, RibbonPageGroup ribbonPageGroup)
    {
        // Main-menu visibility counts only when there is a group to link into. A container visible
        // only in the main menu and passed a null group gets nothing.
        if (actionContainer.IsVisibleInApplicationMenu || actionContainer.IsVisibleInContextMenu || (actionContainer.IsVisibleInMainMenu && ribbonPageGroup != null) )
        {
            // Items are matched by Id. Ids come from a counter that starts at 0 on each build, so
            // an item freshly made by the caller is normally not yet in the ribbon and gets added.
            var ribbonBarLinkContainerItem = ribbon.Items.FirstOrDefault(x => x.Id == ribbonBarLinkExItem.Id) as BarLinkContainerItem;
            if (ribbonBarLinkContainerItem == null)
            {
                ribbonBarLinkContainerItem = ribbonBarLinkExItem;
                // Registered by container id only when the item is newly added, so a reused item
                // leaves the table unchanged.
                _barLinkContainers[actionContainer.BarItemContainerId] = ribbonBarLinkContainerItem;
                ribbon.Items.Add(ribbonBarLinkContainerItem);
            }
            var contextBarLinkContainerItem = ribbon.Items.FirstOrDefault(x => x.Id == contextBarLinkExItem.Id) as BarLinkContainerItem;
            if (contextBarLinkContainerItem == null)
            {
                contextBarLinkContainerItem = contextBarLinkExItem;
                // The context item is registered under its own id, separate from the ribbon item.
                _barLinkContainers[actionContainer.BarItemContextContainerId] = contextBarLinkContainerItem;
                ribbon.Items.Add(contextBarLinkContainerItem);
            }
            // One action container exists per category. When two descriptor containers share a
            // category, the first one created binds the bar item and the later ones reuse it.
            var actionContainerRibbon = ribbon.ActionContainers.FirstOrDefault(x => x.ActionCategory == actionContainer.ActionCategory) as
                BarLinkActionControlContainer;
            if (actionContainerRibbon == null)
            {
                actionContainerRibbon = new BarLinkActionControlContainer();
                actionContainerRibbon.BeginInit();
                actionContainerRibbon.ActionCategory = actionContainer.ActionCategory;
                actionContainerRibbon.BarContainerItem = ribbonBarLinkContainerItem;
                actionContainerRibbon.EndInit();
                // Each newly created ribbon container is recorded in the lookup under its
                // category.
                _actionContainers[actionContainerRibbon.ActionCategory] = actionContainerRibbon;
                ribbon.ActionContainers.Add(actionContainerRibbon);
                // The default container is assigned only when a container is newly created. On
                // Home, both View (504) and Unspecified (901) are marked default, so Unspecified
                // is processed later and wins.
                if (actionContainer.IsDefaultActionContainer)
                    ribbonForm.DefaultActionContainer = actionContainerRibbon;
            }
            // The context side is looked up by ActionCategoryContext. A context category shared by
            // two descriptor containers stays bound to the context item of the first one handled.
            var actionContainerRibbonContext = ribbon.ActionContainers.FirstOrDefault(x => x.ActionCategory == actionContainer.ActionCategoryContext) as
                BarLinkActionControlContainer;
            if (actionContainerRibbonContext == null)
            {
                actionContainerRibbonContext = new BarLinkActionControlContainer();
                actionContainerRibbonContext.BeginInit();
                actionContainerRibbonContext.ActionCategory =
                    actionContainer.ActionCategoryContext;
                actionContainerRibbonContext.BarContainerItem = contextBarLinkContainerItem;
                actionContainerRibbonContext.EndInit();
                _actionContainers[actionContainerRibbonContext.ActionCategory] = actionContainerRibbonContext;
                ribbon.ActionContainers.Add(actionContainerRibbonContext);
            }

            // Name checks keep the same container from being linked twice into one group, menu or
            // application menu.
            if (actionContainer.IsVisibleInMainMenu &&
                !ribbonPageGroup.ItemLinks.Any(x => x.Item != null && x.Item.Name == actionContainer.BarItemContainerId))
                ribbonPageGroup.ItemLinks.Add(ribbonBarLinkContainerItem, actionContainer.BeginGroup);
            // Skipped when the form has no context menu, even if the container is marked visible
            // there.
            if (actionContainer.IsVisibleInContextMenu && ribbonForm.ContextMenu != null &&
                !ribbonForm.ContextMenu.ItemLinks.Any(x => x.Item != null && x.Item.Name == actionContainer.BarItemContextContainerId))
            {
                // BeginGroupInContextMenu is nullable. When it is unset, the ribbon BeginGroup
                // value applies to the popup too.
                var beginGroup = actionContainer.BeginGroupInContextMenu ?? actionContainer.BeginGroup;
                ribbonForm.ContextMenu.ItemLinks.Add(contextBarLinkContainerItem, beginGroup);
            }

            // The application menu links the ribbon item, not the context item, so one bar item
            // serves both the group and the application menu. For File (main off, context on,
            // application on) this yields a popup link and an application-menu link that starts a
            // section, and no group link.
            if (actionContainer.IsVisibleInApplicationMenu && ribbonForm.ApplicationMenu != null &&
                !ribbonForm.ApplicationMenu.ItemLinks.Any(x => x.Item != null && x.Item.Name == actionContainer.BarItemContainerId))
            {
                ribbonForm.ApplicationMenu.ItemLinks.Add(ribbonBarLinkContainerItem, actionContainer.BeginGroup);
            }
        }
    }

    /// <summary>
    /// Takes the version from the assembly of the splash form type, or else of the splash screen
    /// object. It returns an empty string when there is no splash screen.
    /// </summary>
    public static string GetApplicationVersion(WinApplication winApplication)
    {
        // Stays empty when there is no splash screen.
        var result = string.Empty;
        // For a DXSplashScreen the version comes from the assembly that defines its splash form
        // type, not from the splash screen class itself.
        if (winApplication.SplashScreen is DXSplashScreen splashScreen)
            result = splashScreen.SplashFormType.Assembly.GetName().Version.ToString();
        else if (winApplication.SplashScreen != null && winApplication.SplashScreen.GetType() != null)
            result = winApplication.SplashScreen.GetType().Assembly.GetName().Version.ToString();
        return result;
    }

    /// <summary>
    /// Without a connection string, the database name of a new object space is used. Otherwise it
    /// is the "Data Source" part of the connection string, or an empty string when that part is
    /// absent.
    /// </summary>
    private static string GetServerName(WinApplication winApplication)
    {
        var serverName = string.Empty;
        // An application with no connection string reports the database name of a new object space
        // instead of a server.
        if (string.IsNullOrEmpty(winApplication.ConnectionString))
        {
            // The object space is disposed right after its database name is read.
            using(var objectSpace = winApplication.CreateObjectSpace())
            {
                // Only the Database value is kept; the using block disposes the object space right
                // after.
                serverName = objectSpace.Database;
            }
        }
        else
        {
            // For example, for "Data Source=Alpha;Initial Catalog=Beta" the part named Data Source
            // gives "Alpha".
            serverName = new DevExpress.Xpo.DB.Helpers.ConnectionStringParser(winApplication.ConnectionString).GetPartByName("Data Source");
            // A missing part comes back as null and is replaced by an empty string, so callers
            // receive a string in every case.
            if (serverName == null)
                serverName = string.Empty;
        }

        return serverName;
    }

    private void ExItemContainer_Disposed(object sender, EventArgs e)
    {
        // Subscribed only on BarLinkContainerExItem in UpdateRibbonForm, so the direct cast
        // matches what is attached.
        var linkContainerExItem = (BarLinkContainerExItem)sender;
        linkContainerExItem.LinkAdded -= ExItemContainer_LinkAdded;
        linkContainerExItem.Disposed -= ExItemContainer_Disposed;
    }

    /// <summary>
    /// Turns off HTML text on each item linked into the status-messages container.
    /// </summary>
    private void ExItemContainer_LinkAdded(object sender, LinkEventArgs e)
    {
        if (e.Link?.Item != null)
        {
            // Runs for each item as it is linked, so items added long after the build also show
            // their text literally.
            e.Link.Item.AllowHtmlText = DefaultBoolean.False;
        }
    }

    /// <summary>
    /// Renews captions on an existing ribbon form in place, without clearing or rebuilding it.
    /// After the cache is dropped, the next descriptor read rebuilds it, and captions are copied
    /// into the window-list item, the navigation visibility item and every page, group and page
    /// category found by name. Bar items of action containers, the status bar and nested-frame
    /// toolbars are not touched.
    /// </summary>
    public void RefreshRibbonCaptions(IRibbonFormTemplate template)
    {
        // Dropping the cached descriptor forces TemplateDescriptor to rebuild, so the captions
        // copied below come from the language now in effect rather than the one active when the
        // descriptor was first built.
        templateDescriptor = null;
        if (template != null)
        {
            if (template.Ribbon != null)
            {
                // The names searched here are the fixed names UpdateRibbonForm gave these two
                // items.
                var windowsListItem = template.Ribbon.Items.FirstOrDefault(x => x.Name == "WindowsMenuItem");
                if (windowsListItem != null)
                {
                    windowsListItem.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_WindowList;
                }

                var visibilityItem = template.Ribbon.Items.FirstOrDefault(x => x.Name == "barSubItemNavigationPane");
                if (visibilityItem != null)
                {
                    visibilityItem.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_Visibility;
                }

                if (template.Ribbon.Pages != null)
                {
                    // Pages directly on the ribbon are refreshed here; pages inside categories are
                    // refreshed in the loop below.
                    RefreshPageCollection(template.Ribbon.Pages);
                }
                
                if (template.Ribbon.PageCategories != null)
                {
                    // Categories are renamed from page metadata, since the descriptor stores
                    // category captions only on its pages.
                    foreach (RibbonPageCategory pageCategory in template.Ribbon.PageCategories)
                    {
                        // A category's caption comes from the first page carrying its id, matching
                        // how UpdateRibbonForm named it.
                        var pageCategoryMetadata = TemplateDescriptor.RibbonPages.FirstOrDefault(x => x.PageCategoryId == pageCategory.Name);
                        if (pageCategoryMetadata != null)
                            pageCategory.Text = pageCategoryMetadata.PageCategoryCaption;

                        if (pageCategory.Pages != null)
                        {
                            RefreshPageCollection(pageCategory.Pages);
                        }
                    }
                }
                
            }
            // Refresh redraws the ribbon with the new captions.
            template.Ribbon.Refresh();
        }
    }

    public void ClearCache()
    {
    }

    /// <summary>
    /// Enumerates containers of the cached descriptor, building it first if needed.
    /// </summary>
    public IEnumerable<ActionContainerMetdata> GetAllActionContainers()
    {
        return TemplateDescriptor.GetAllActionContainers();
    }

    /// <summary>
    /// Pages and groups are matched to metadata by Name. Items without matching metadata keep their
    /// current text.
    /// </summary>
    private void RefreshPageCollection(RibbonPageCollection pageCollection)
    {
        // OfType skips any entry in the collection that is not a RibbonPage.
        foreach (var page in pageCollection.OfType<RibbonPage>())
        {
            // The page name was set to the descriptor id in UpdateRibbonForm, so this lookup finds
            // the page's metadata.
            var pageMetadata = TemplateDescriptor.FindRibbonPage(page.Name);
            if (pageMetadata != null)
            {
                page.Text = pageMetadata.Caption;
                foreach (var group in page.Groups.OfType<RibbonPageGroup>())
                {
                    // Groups are matched by Name, which UpdateRibbonForm set to the descriptor
                    // group id.
                    var groupMetadata = pageMetadata.FindGroupById(group.Name);
                    if (groupMetadata != null)
                        {
                            group.Text = groupMetadata.Caption;
                        }
                }
            }
        }
    }
}
