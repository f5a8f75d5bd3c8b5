/*
 * Provides main-window system-administrator tools: tag generation and synchronization, resx
 * localization save and load, tooltip import, automatic layout, unlocking nested list views, AI
 * translation of the application model, and inspection and regrouping of action-to-container
 * mappings. Two actions come from InitializeComponent and are registered in the constructor, and
 * the rest are built in CreateActionsCore. Activation hooks language changes and template changes,
 * and deactivation unhooks them. Template changes cache the DocumentManager that translation uses
 * to close open documents. Translation runs as popup creation, then a confirmation in Executing,
 * then Execute, which extracts, translates, applies via ApplyAiTranslationsToModel, saves and
 * reloads localization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ActionVisibility;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;

using TagService = VELTETOR.Enterprise.BusinessModelling.Tags.TagService;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

/// <summary>
/// Main-window controller that the OnlyForSysAdmin override limits to system administrators;
/// InitializeComponent sets the target window type to Main.
/// </summary>
public class SysAdminWinWindowController : ElrivioWindowController
{
    /// <summary>
    /// Looked up on each activation and null when the window has no such controller, in which case
    /// language changes do not re-evaluate the translate action's enabled state.
    /// </summary>
    GeneralWinMainWindowController _generalWindowController;
    /// <summary>
    /// Assigned on every template change by a hard cast, so a template that does not implement
    /// IDocumentsHostWindow throws there. It stays null until the first template change, and
    /// translation then skips closing documents.
    /// </summary>
    DocumentManager _documentManager;
    /// <summary>
    /// Owns the designer-created actions and is disposed in Dispose.
    /// </summary>
    IContainer components;
    SimpleAction LayoutApplicationAction;
    SingleChoiceAction XafActionsApplicationModelAction;
    public override Boolean OnlyForSysAdmin => true;
    public ElrivioSingleChoiceAction TagsTestAction { get; private set; }
    public ElrivioSimpleAction UnlockNestedListViewsAction { get; private set; }
    public ElrivioPopupWindowAction TranslateApplicationAction { get; private set; }
    public ElrivioSingleChoiceAction ResxFilesAction { get; private set; }
    public ElrivioSimpleAction LoadTooltipsFromXpoAttributesAction { get; private set; }

    public SysAdminWinWindowController()
    {
        // Must run before RegisterActions so that components already holds the designer-created
        // actions when they are registered.
        InitializeComponent();
        RegisterActions(components);
    }
    protected override void CreateActionsCore(XafActionFactory factory)
    {
        // Base actions are created first, then this controller's builder-made actions are added.
        base.CreateActionsCore(factory);
        // The two item ids are what TagsTestActionOnExecute matches on to pick an operation.
        TagsTestAction = factory.CreateSingleChoiceAction("TagsTestAction", SecurityMode.Object)
                                .SetCaption("Tags")
                                .SetCategory("TaskServer")
                                .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
                                .ShowItemsOnClick()
                                .AddItem("GenerateTags", "Generate tags")
                                .AddItem("SynchronizeTags", "Synchronize tags")
                                .OnExecute(TagsTestActionOnExecute)
                                .Build();

        UnlockNestedListViewsAction = factory.CreateSimpleAction("UnlockNestedListViewsAction", SecurityMode.Object)
                             .SetCategory("GlobalLayout")
                             .OnExecute(UnlockNestedListViewsActionOnExecute)
                             .Build();

        // The popup flow runs OnCreatePopupWindow to build the options object, OnExecuting to let
        // the user cancel, then OnExecute to translate.
        TranslateApplicationAction = factory.CreatePopupWindowAction("TranslateApplicationAction", SecurityMode.Object)
                                            .SetCategory("SystemTranslation")
                                            .OnCreatePopupWindow(TranslateApplicationActionOnCreatePopupWindow)
                                            .OnExecute(TranslateApplicationActionOnExecute)
                                            .OnExecuting(TranslateApplicationActionOnExecuting)
                                            .Build();

        // No wait form is shown for this action. The item ids are matched by
        // ResxFilesActionOnExecute.
        ResxFilesAction = factory.CreateSingleChoiceAction("ResxFilesAction", SecurityMode.Object)
                                .SetCategory("SystemLocalization")
                                .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
                                .ShowItemsOnClick()
                                .WithoutWaitForm()
                                .AddItem("SaveLocalizations")
                                .AddItem("LoadLocalizations")
                                .OnExecute(ResxFilesActionOnExecute)
                                .Build();

        // The confirmation is shown before execution, so declining never reaches the handler.
        LoadTooltipsFromXpoAttributesAction = factory.CreateSimpleAction("LoadTooltipsFromXpoAttributesAction", SecurityMode.Object)
                             .SetCategory("SystemLocalization")
                             .SetConfirmationMessage("Tooltips will be overridden by attributes from the XPO model. Do you want to continue?")
                             .OnExecute(LoadTooltipsFromXpoAttributesActionOnExecute)
                             .Build();
    }

    void LoadTooltipsFromXpoAttributesActionOnExecute(SimpleExecuteContext context)
    {
        // Reads tooltip texts from XPO attributes into the application model, which the
        // confirmation message above warns will override current tooltips.
        XafLocalizationManangerWinforms.LoadTooltipsFromXpoAttributesToModel(Application, false);
    }
    void ResxFilesActionOnExecute(SingleChoiceExecuteContext context)
    {
        // If neither id is selected, nothing happens.
        if (context.IsSelected("SaveLocalizations"))
        {
            XafLocalizationManangerWinforms.SaveLocalizationsToResxFile(Application, false);
        }
        else if (context.IsSelected("LoadLocalizations"))
        {
            XafLocalizationManangerWinforms.LoadLocalizationsFromResxFile(Application, false);
        }
    }

    void TranslateApplicationActionOnExecuting(PopupWindowExecutingContext context)
    {
        // The chained assignment stores the localized warning in both the action's
        // ConfirmationMessage and the local variable. The dialog then uses it with the action
        // caption as title.
        String warningMessage = TranslateApplicationAction.ConfirmationMessage = LocalizationResource.TranslationMayTakeAFewMinutesToCompletePleaseNoteThatAllCurrentlyOpenRecordsWillBeClosedDuringThisProcessAreYouSureYouWantToProceed;
        var message = CaptionHelper.GetActionCaption(TranslateApplicationAction.Id);
        // Any answer other than Yes, including closing the dialog, cancels, and setting
        // context.Cancel stops the popup execution.
        Boolean cancel = Application.ShowQuestion(warningMessage, message) != GeneralDialogResult.Yes;
        context.Cancel = cancel;
    }
    protected override void OnActivated()
    {
        base.OnActivated();
        // Evaluated on activation so the enabled state matches the current language before any
        // change event arrives.
        UpdateTranslateActions();
        _generalWindowController = Window.GetController<GeneralWinMainWindowController>();
        if (_generalWindowController != null)
        {
            // Paired with the removal in OnDeactivated, so a deactivated controller stops
            // re-evaluating on language changes.
            _generalWindowController.OnLanguageChanged += ChangeLanguageController_OnChangeLanguage;
        }

        Window.TemplateChanged += Window_TemplateChanged;
    }
    void Window_TemplateChanged(Object sender, EventArgs e)
    {
        var template = Window.Template;
        // Refreshes the cached DocumentManager whenever the window receives a new template, since
        // the previous manager belongs to the old template.
        _documentManager = ((IDocumentsHostWindow)template).DocumentManager;
    }
    protected override void OnDeactivated()
    {
        if (_generalWindowController != null)
        {
            _generalWindowController.OnLanguageChanged -= ChangeLanguageController_OnChangeLanguage;
        }
        // Unhooked before base deactivation, mirroring the subscriptions made in OnActivated.
        Window.TemplateChanged -= Window_TemplateChanged;
        base.OnDeactivated();
    }

    void UpdateTranslateActions()
    {
        // Enabled is a keyed boolean list: the action is enabled only while every entry is true.
        // Each key string doubles as the reason shown for being disabled, so both checks must
        // pass.
        TranslateApplicationAction.Enabled["The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!"] = XafLocalizationManager.CheckForAiTranslationOptions(Application);
        TranslateApplicationAction.Enabled["Current localization aspect must not be 'default' or 'en'. Change language of your application."] = XafLocalizationManager.CheckAspectForTranslation(Application.Model);
    }
    void ChangeLanguageController_OnChangeLanguage(Object sender, LanguageChangedArgs e)
    {
        // A language switch changes the current aspect, so both enabling conditions are
        // re-checked.
        UpdateTranslateActions();
    }
    /// <summary>
    /// Shows a wait form, closes all open documents, then runs the automatic layout. The finally
    /// block hides the wait form even if layout throws. The null-conditional chain makes closing a
    /// no-op when the template is not a documents host.
    /// </summary>
    void LayoutApplicationAction_Execute(Object sender, SimpleActionExecuteEventArgs e)
    {
        try
        {
            Application.ShowWaitForm();
            var document = (Window?.Template as IDocumentsHostWindow);
            document?.DocumentManager?.View?.Controller?.CloseAll();

            ApplicationDesigner designer = new ApplicationDesigner(Application);
            designer.LayoutApplication();
        }
        finally
        {
            Application.HideWaitForm();
        }
    }
    void UnlockNestedListViewsActionOnExecute(SimpleExecuteContext context)
    {
        // Open documents are closed first, as in the layout action, but without a wait form.
        var document = (Window?.Template as IDocumentsHostWindow);
        document?.DocumentManager?.View?.Controller?.CloseAll();

        ApplicationDesigner designer = new ApplicationDesigner(Application);
        designer.UnlockNestedListViews();
    }
    void XafActionsApplicationModelAction_Execute(Object sender, SingleChoiceActionExecuteEventArgs e)
    {
        // Reports action-to-container mappings in the application model whose container id has no
        // matching action container in the frame template.
        if (e.SelectedChoiceActionItem.Id == "ShowActionsWithoutValidContainer")
        {

            // This assumes the WinApplication's template factory implements IElrivioTemplateFactory.
            // Otherwise the cast throws.
            var templateFactory = (IElrivioTemplateFactory)((WinApplication)Application).FrameTemplateFactory;

            // The valid set is every action category the template factory exposes plus the fixed
            // "PopupActions" id; the HashSet drops duplicate categories.
            HashSet<String> validContainerIds = [];
            validContainerIds.AddRange(templateFactory.GetAllActionContainers().Select(x => x.ActionCategory));
            validContainerIds.Add("PopupActions");

            StringBuilder result = new StringBuilder();
            // Containers are ordered by id, and only those missing from the valid set with at
            // least one action link are listed. For example, container "Foo" with links A and B
            // adds "Foo", "  - A", "  - B" and a blank line.
            foreach (var container in Application.Model.ActionDesign.ActionToContainerMapping.OrderBy(x => x.Id))
            {
                if (!validContainerIds.Contains(container.Id) && container.Count > 0)
                {
                    result.AppendLine(container.Id);
                    foreach (var actionLink in container)
                    {
                        result.AppendLine($"  - {actionLink.ActionId}");
                    }
                    result.AppendLine();
                }
            }

            // An empty report means every non-empty mapped container has a container in the
            // template.
            if (result.Length == 0)
            {
                Application.ShowInfo("Every mapped action container in AM has action cotainer in template.", "Action containers");
            }
            else
            {
                String message = $"Mapped containers in AM that has no cotainer in template: {Environment.NewLine}{result.ToString()}";
                IndependentMessageBox.Show(Application, message);
            }
        }
        else if (e.SelectedChoiceActionItem.Id == "MoveActionsToDefaultContainers")
        {
            // Applies fixed visibility presets per container id. Missing containers are skipped.
            // Flag order is ribbon, toolbar, context menu, nested context menu, so "Export" with
            // (true, false, true, true) shows its actions in the ribbon and both context menus but
            // not the toolbar.
            var model = Application.Model.ActionDesign.ActionToContainerMapping;
            IModelActionContainer container;

            container = model["File"];
            if (container != null)
            {
                SetupControlContainer(container, true, false, false, false);
            }

            container = model["Export"];
            if (container != null)
            {
                SetupControlContainer(container, true, false, true, true);
            }

            container = model["Print"];
            if (container != null)
            {
                SetupControlContainer(container, true, false, false, false);
                // After the Print preset, PrintPreview alone is also shown in both context menus.
                var printPreview = container["PrintPreview"].Action as IModelActionVisibility;
                if (printPreview != null)
                {
                    SetVisibility(printPreview, true, false, true, true);
                }

            }

            container = model["Filters"];
            if (container != null)
            {
                SetupControlContainer(container, true, true, false, false);
            }

            container = model["Menu"];
            if (container != null)
            {
                SetupControlContainer(container, false, false, true, true);
            }

            container = model["Reminders"];
            if (container != null)
            {
                SetupControlContainer(container, true, false, false, false);
            }

            container = model["ObjectDetail"];
            if (container != null)
            {
                SetupControlContainer(container, true, false, true, true);
            }

            container = model["Diagnostic"];
            if (container != null)
            {
                SetupControlContainer(container, true, true, false, false);
            }

            container = model["Appearance"];
            if (container != null)
            {
                SetupControlContainer(container, true, true, false, true);
            }

            container = model["ObjectsManipulation"];
            if (container != null)
            {
                // ObjectsManipulation receives its preset before the ObjectsCreation and Deleting
                // blocks add links to it, so those added links keep their own visibility set
                // below.
                SetupControlContainer(container, true, true, true, true);
            }

            container = model["ObjectsCreation"];
            if (container != null)
            {
                var objectManipulationContainer = model["ObjectsManipulation"];
                if (objectManipulationContainer != null)
                {
                    // Copies each ObjectsCreation action not yet in ObjectsManipulation into it,
                    // visible only in the toolbar and the nested context menu. The originals stay
                    // in ObjectsCreation.
                    foreach (var actionLink in container.Where(x => !objectManipulationContainer.Any(y => y.ActionId == x.ActionId)))
                    {
                        var newActtion = (IModelActionVisibility)objectManipulationContainer.AddNode<IModelActionLink>(actionLink.ActionId).Action;
                        SetVisibility(newActtion, false, true, false, true);
                    }

                    foreach (var actionLink in container.Where(x => !model["ObjectsManipulation"].Any(y => y.ActionId == x.ActionId)))
                    {
                        if (actionLink.ActionId != "ListViewShowObject"
                            && actionLink.ActionId != "Delete"
                            && actionLink.ActionId != "DeleteOccurrenceAction"
                            && actionLink.ActionId != "SafeDeleteAction"
                            && actionLink.ActionId != "Cancel"
                            && actionLink.ActionId != "NewFileAction"
                            && actionLink.ActionId != "NewWebLinkAction"
                            && actionLink.ActionId != "AddRevisionFromFileAction"
                            && actionLink.ActionId != "AddRevisionFromNewWeblinkAction"
                            && actionLink.ActionId != "EditDocumentAction"
                            && actionLink.ActionId != "CreateNewCommentAction"
                            && actionLink.ActionId != "OpenObject")
                        {
                            // Preset here is ribbon and context menu only.
                            SetVisibility((IModelActionVisibility)actionLink.Action, true, false, true, false);
                        }

                    }
                }
            }

            container = model["Deleting"];
            if (container != null)
            {
                var objectManipulationContainer = model["ObjectsManipulation"];
                if (objectManipulationContainer != null)
                {
                    // ToArray takes a snapshot because links are removed from Deleting inside the
                    // loop. Each link missing from ObjectsManipulation is added there with toolbar
                    // and nested context visibility and then removed. Links already present in
                    // ObjectsManipulation stay in Deleting.
                    foreach (var actionLink in container.Where(x => !objectManipulationContainer.Any(y => y.ActionId == x.ActionId)).ToArray())
                    {
                        var newActtion = (IModelActionVisibility)objectManipulationContainer.AddNode<IModelActionLink>(actionLink.ActionId).Action;
                        SetVisibility(newActtion, false, true, false, true);

                        actionLink.Remove();
                    }
                }
            }

            container = model["Edit"];
            if (container != null)
            {
                // These ids are excluded from the Edit container preset (ribbon and context menu)
                // and are then set visible in all four places.
                List<String> actions = new List<String>() {
                    "MultiEditAction",
                    "EditDocumentAction",
                    "ReplaceDocumentContentAction",
                    "LinkNewRevisionFromDocumentAction",
                    "CopyLinkAddressAction",
                    "OpenDocumentAction",
                    "AddRevisionFromFileAction" ,
                    "AddRevisionFromNewWeblinkAction"
                    };

                SetupControlContainer(container, true, false, true, false, actions.ToArray());

                foreach (var actionLink in container)
                {
                    if (actions.Contains(actionLink.ActionId))
                    {
                        SetVisibility((IModelActionVisibility)actionLink.Action, true, true, true, true);
                    }
                }
            }

            // The local named objectManipulationContainer holds the Edit container in this block.
            // RecordEdit links missing from Edit are moved there with toolbar and nested context
            // visibility.
            container = model["RecordEdit"];
            {
                {
                    if (container != null)
                    {
                        var objectManipulationContainer = model["Edit"];
                        if (objectManipulationContainer != null)
                        {
                            foreach (var actionLink in container.Where(x => !objectManipulationContainer.Any(y => y.ActionId == x.ActionId)).ToArray())
                            {
                                var newActtion = (IModelActionVisibility)objectManipulationContainer.AddNode<IModelActionLink>(actionLink.ActionId).Action;
                                SetVisibility(newActtion, false, true, false, true);

                                actionLink.Remove();
                            }

                            // Links left after the move already exist in Edit. Each non-"Tabs"
                            // link sets its Edit counterpart to toolbar and nested context
                            // visibility and is removed from RecordEdit, so only "Tabs" links
                            // remain.
                            foreach (var actionLink in container.Where(x => x.AppearanceItemType != "Tabs").ToArray())
                            {
                                var actionInObjectsManipulation = objectManipulationContainer.FirstOrDefault(x => x.ActionId == actionLink.ActionId);
                                if (actionInObjectsManipulation != null)
                                {
                                    SetVisibility((IModelActionVisibility)actionInObjectsManipulation.Action, false, true, false, true);
                                }

                                actionLink.Remove();
                            }
                        }
                    }

                    container = model["Link"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, true, true);
                    }

                    container = model["Save"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, true, true);
                    }

                    container = model["GoTo"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, false, false);
                    }

                    container = model["Organize"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, false, false, false);
                    }

                    container = model["ViewSetup"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, true, true);
                    }

                    container = model["ViewOperations"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, false, false);
                    }

                    container = model["ViewDesign"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, true, true);
                    }

                    container = model["WorkFlow"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, true, true);
                    }

                    container = model["Reports"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, true, true);
                    }

                    // The remaining containers, including Default, get plain presets; those with
                    // all four flags true are shown everywhere.
                    container = model["Default"];
                    if (container != null)
                    {
                        SetupControlContainer(container, true, true, true, true);
                    }
                }
            }
        }
    }
    void TagsTestActionOnExecute(SingleChoiceExecuteContext obj)
    {
        // "GenerateTags" prompts for a count and creates tags; "SynchronizeTags" runs
        // synchronization and reports completion.
        if (obj.IsSelected("GenerateTags"))
        {
            GenerateTestTags();
        }
        else if (obj.IsSelected("SynchronizeTags"))
        {
            TagService.SynchronizeTags(UnitOfWorkFactory);
            // The wait form is hidden before the info dialog appears.
            Application.HideWaitForm();
            Application.ShowInfo("Tags were synchronized", "Tags");
        }
        // Runs after either branch, even when no item id matched.
        TagCache.RequestCacheRefresh();
    }
    void GenerateTestTags()
    {
        // Hides the wait form before the input box, so the prompt is not shown while the wait form
        // is up.
        Application.HideWaitForm();
        XtraInputBoxArgs args = new XtraInputBoxArgs();
        args.Caption = "Tag generator";
        args.Prompt = "Number of test Tags";
        args.DefaultButtonIndex = 0;
        args.DefaultResponse = 1000;
        args.Editor = new IntegerEdit();
        // With an IntegerEdit editor, a confirmed entry comes back as a decimal. Any other result
        // ends the method without creating tags.
        object Result = XtraInputBox.Show(args);
        if (Result is decimal)
        {
            decimal d = (decimal)Result;
            // The cast truncates toward zero. A count of zero or less does nothing, and the
            // default suggestion is 1000.
            int count = (int)d;

            if (count > 0)
            {
                try
                {
                    using (var os = Application.CreateElrivioObjectSpace())
                    {
                        // A refresh is requested before the cache is read, so HasTag checks
                        // against current tags. The cache comes from the object space's unit of
                        // work, while new tags are created in a separate unit of work.
                        TagCache.RequestCacheRefresh();
                        TagCache cache = TagCache.GetCache(os.ElrivioUnitOfWork);
                        using (var unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
                        {
                            for (int i = 0; i < count; i++)
                            {
                                // For i = 7 the name is "test_tag_7" with an empty group. Names
                                // already cached are skipped, and AddNewTag keeps the cache in
                                // step with the uncommitted tags.
                                String name = $"Test_Tag_{i}".ToLowerInvariant();
                                if (!cache.HasTag(name, ""))
                                {
                                    var tag = new Tag(unitOfWork.Session);
                                    tag.Name = name;
                                    tag.Group = "";
                                    cache.AddNewTag(name, "");
                                }
                            }
                            // All generated tags are committed together. An exception before this
                            // point skips the commit, and the finally block still hides the wait
                            // form.
                            unitOfWork.CommitChanges();
                        }
                    }

                    Application.HideWaitForm();
                    Application.ShowInfo("Tag generation was completed.", "Tag generator");

                }
                finally
                {
                    Application.HideWaitForm();
                }

            }
        }
    }
    void TranslateApplicationActionOnExecute(PopupWindowExecuteContext context)
    {
        String? requestUserInstructions;
        // Translation options, including the translator service and namespaces, are read before
        // any documents are closed.
        var aiOptions = XafLocalizationManager.GetTranslationOptions(Application, true);

        // Closes all open documents as the confirmation warned. Only the manager is null-checked,
        // so nothing is closed before the first template change.
        _documentManager?.View.Controller.CloseAll();

        // The options object is the one built in TranslateApplicationActionOnCreatePopupWindow and
        // edited in the popup.
        var options = context.GetPopupWindowCurrentObject<ApplicationTranslationOptions>();

        // Extract localization data from application.
        LocalizationModelAspect localizationModel = XafLocalizationManager.ExtractLocalizationModel(Application, options.ModelAspect);

        // Clone it and keep only members that need translation.
        var translationModel = localizationModel.CloneForTranslation(aiOptions.NamespacesToTranslate, options, true);

        // Timing starts after extraction and cloning and stops before the model is saved. The
        // reported duration covers the instruction lookup, the translation call and applying the
        // results.
        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            requestUserInstructions = null;
            // A short-lived session is opened only to read the user-configured translator
            // instructions, which may be null.
            using (var session = UnitOfWorkFactory.CreateSession())
            {
                requestUserInstructions = SystemSetup.GetGeneralConfiguration(session).AiTranslatorInstructions;
            }

            // The asynchronous translation is run synchronously and waited for, so this handler
            // blocks until the translator returns.
            var result = TaskUtils.ToSynchronousTask(() => aiOptions.TranslatorService.TranslateAsync(translationModel, aiOptions.EapFileName, requestUserInstructions, default)).WaitForValue();

            // Results are applied to the model before SaveModelChanges persists them.
            ApplyAiTranslationsToModel(result);

            stopwatch.Stop();

            // Save localization data.
            Application.SaveModelChanges();

            result.LogBuilder.AppendLine($"Application was translated successfully ({stopwatch.Elapsed.ToTimeSpanExpression()}).");
            // The log text built during translation, plus the success line, is written at the log
            // level the result reports.
            Logger.Log(result.LogLevel, ElrivioLogSections.AI, result.LogBuilder.ToString());

            var generalController = Window.GetController<GeneralWinMainWindowController>();
            // Reloads localization so open UI picks up the new captions. It is skipped if the
            // window has no general controller.
            generalController?.ReloadApplicationLocalization();
            // A null or empty Errors collection counts as success, because the null-propagated
            // comparison is false.
            if (result.Errors?.Count > 0)
            {
                Application.ShowAlertWarning($"Translation completed with some errors ({stopwatch.Elapsed.ToTimeSpanExpression()}). More information in the System Log.");
            }
            else
            {
                Application.ShowAlertSuccess($"Translation completed successfully ({stopwatch.Elapsed.ToTimeSpanExpression()})");
            }

        }
        finally
        {
            // Stopping an already stopped Stopwatch has no effect, so this only matters when an
            // exception skipped the earlier Stop.
            stopwatch.Stop();
        }
    }
    /// <summary>
    /// For each localization category present, looks up every item's key in result.Translations and
    /// sets the caption only when a translation exists; untranslated items keep their captions.
    /// Null categories are skipped. Enum and class members are looked up separately, so a member
    /// can be translated even if its parent has no entry.
    /// </summary>
    public static void ApplyAiTranslationsToModel(XafTranslationResult result)
    {
        if (result.LocalizationModel.NavigationItems != null)
        {
            foreach (var item in result.LocalizationModel.NavigationItems)
            {
                var key = item.GetKey();
                if (result.Translations.TryGetValue(key, out String? translatedText))
                {
                    item.SetCaption(translatedText);
                }
            }
        }

        if (result.LocalizationModel.XafActions != null)
        {
            foreach (var item in result.LocalizationModel.XafActions)
            {
                var key = item.GetKey();
                if (result.Translations.TryGetValue(key, out String? translatedText))
                {
                    item.SetCaption(translatedText);
                }
            }
        }

        if (result.LocalizationModel.Enums != null)
        {
            foreach (var item in result.LocalizationModel.Enums)
            {
                var key = item.GetKey();
                if (result.Translations.TryGetValue(key, out String? translatedText))
                {
                    item.SetCaption(translatedText);
                }
                foreach (var member in item.Members)
                {
                    key = member.GetKey();
                    if (result.Translations.TryGetValue(key, out String? memberText))
                    {
                        member.SetCaption(memberText);
                    }
                }
            }
        }

        if (result.LocalizationModel.Classes != null)
        {
            foreach (var item in result.LocalizationModel.Classes)
            {
                var key = item.GetKey();
                if (result.Translations.TryGetValue(key, out String? translatedText))
                {
                    item.SetCaption(translatedText);
                }
                foreach (var member in item.Members)
                {
                    key = member.GetKey();
                    if (result.Translations.TryGetValue(key, out String? memberText))
                    {
                        member.SetCaption(memberText);
                    }
                }
            }
        }

        if (result.LocalizationModel.LayoutTabs != null)
        {
            foreach (var item in result.LocalizationModel.LayoutTabs)
            {
                // Layout tabs are not looked up in the translations; each group caption is copied
                // from its model member's caption as it stands after the class members above were
                // processed.
                item.LayoutGroup.Caption = item.ModelMember.Caption;
            }
        }
    }

    void TranslateApplicationActionOnCreatePopupWindow(PopupWindowCreateContext context)
    {
        // The options object is created in the popup's own session and preset to the application's
        // current model aspect.
        ApplicationTranslationOptions options = new ApplicationTranslationOptions(context.ObjectSpace.ElrivioSession.Session);
        options.SetModelAspect(((ModelApplicationBase)Application.Model).CurrentAspect);
        context.ObjectToShow = options;
    }

    protected override void Dispose(Boolean disposing)
    {
        // Disposes the designer-created actions owned by components.
        if(disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the two designer actions, sets their captions, categories, ids and choice items,
    /// attaches their Execute handlers, adds them to Actions, and targets the main window.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem1 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem2 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        this.LayoutApplicationAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
        this.XafActionsApplicationModelAction = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
        // 
        // LayoutApplicationAction
        // 
        this.LayoutApplicationAction.Caption = "Layout Application";
        this.LayoutApplicationAction.Category = "GlobalLayout";
        this.LayoutApplicationAction.ConfirmationMessage = "Do you really want to set the application layout automatically? All views that have" +
            " the LockLayout property set to False will be modified!";
        this.LayoutApplicationAction.Id = "LayoutApplicationAction";
        this.LayoutApplicationAction.ToolTip = null;
        this.LayoutApplicationAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.LayoutApplicationAction_Execute);
        // 
        // XafActionsApplicationModelAction
        // 
        this.XafActionsApplicationModelAction.Caption = "Xaf Actions - Application Model";
        this.XafActionsApplicationModelAction.Category = "ComponentTesting";
        this.XafActionsApplicationModelAction.ConfirmationMessage = null;
        this.XafActionsApplicationModelAction.Id = "XafActionsApplicationModelAction";
        this.XafActionsApplicationModelAction.ImageName = "BO_XafAction";
        choiceActionItem1.Caption = "Show actions without valid container";
        choiceActionItem1.Id = "ShowActionsWithoutValidContainer";
        choiceActionItem1.ImageName = null;
        choiceActionItem1.Shortcut = null;
        choiceActionItem1.ToolTip = null;
        choiceActionItem2.Caption = "Move Actions To Default Containers";
        choiceActionItem2.Id = "MoveActionsToDefaultContainers";
        choiceActionItem2.ImageName = null;
        choiceActionItem2.Shortcut = null;
        choiceActionItem2.ToolTip = null;
        this.XafActionsApplicationModelAction.Items.Add(choiceActionItem1);
        this.XafActionsApplicationModelAction.Items.Add(choiceActionItem2);
        this.XafActionsApplicationModelAction.ItemType = DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsOperation;
        this.XafActionsApplicationModelAction.ToolTip = null;
        this.XafActionsApplicationModelAction.Execute += new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this.XafActionsApplicationModelAction_Execute);
        // 
        // SysAdminWinWindowController
        // 
        this.Actions.Add(this.LayoutApplicationAction);
        this.Actions.Add(this.XafActionsApplicationModelAction);
        this.TargetWindowType = DevExpress.ExpressApp.WindowType.Main;

    }

    /// <summary>
    /// Applies the four visibility flags to every action link in the container except those whose
    /// ActionId appears in exceptions; a null or empty exceptions array affects all links. For
    /// example, Edit passes eight ids, which keep their own settings here.
    /// </summary>
    internal static void SetupControlContainer(IModelActionContainer container,
                                               Boolean isVisibileInRibbon,
                                               Boolean isVisibileInToolBar,
                                               Boolean isVisibleInContext,
                                               Boolean isVisibleInNestedContext,
                                               params String[]? exceptions)
    {
        foreach (var actionLink in container)
        {
            if (exceptions == null || !exceptions.Contains(actionLink.ActionId))
            {
                SetVisibility((IModelActionVisibility)actionLink.Action, isVisibileInRibbon, isVisibileInToolBar, isVisibleInContext,
                    isVisibleInNestedContext);
            }
        }
    }

    /// <summary>
    /// A null node is ignored, so a link whose Action is null is left unchanged. Otherwise the four
    /// flags are written directly, overwriting any earlier values.
    /// </summary>
    internal static void SetVisibility(IModelActionVisibility? actionVisibility,
                                       Boolean isVisibileInRibbon,
                                       Boolean isVisibileInToolBar,
                                       Boolean isVisibleInContext,
                                       Boolean isVisibleInNestedContext)
    {
        if (actionVisibility != null)
        {
            actionVisibility.IsVisibleInRibbon = isVisibileInRibbon;
            actionVisibility.IsVisibleInContextMenu = isVisibleInContext;
            actionVisibility.IsVisibleInToolBar = isVisibileInToolBar;
            actionVisibility.IsVisibleInNestedContextMenu = isVisibleInNestedContext;
        }
    }
}
