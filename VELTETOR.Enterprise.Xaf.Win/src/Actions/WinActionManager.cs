/*
 * Keeps a per-action cache of WinForms tooltip and visibility state, builds DevExpress
 * SuperToolTips from the application model, and decides which actions each bar or ribbon container
 * shows. Entries are keyed by action id, or by "actionId|itemId" for choice items, and are created
 * on demand by the UpdateActionCacheInternal overloads. EvaluateToolTip and
 * EvaluateToolTipForSingleChoiceItem read those entries and, when an action or item is disabled,
 * put a bulleted list of reasons in front of the default text. CustomizeContainerActions shares
 * the same entries and adds two more caches: container-to-action-id lists and "_Context" category
 * names. Callers reach the manager through GetActionManagerInstance, which needs
 * ActionManager.Instance to be set to a WinActionManager first.
 */
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ActionVisibility;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ActionBase = DevExpress.ExpressApp.Actions.ActionBase;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContextHelp;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Actions;
using DevExpress.Utils;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Win.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Actions
{
    public class WinActionManager : ActionManager
    {
        /// <summary>
        /// Backing field for WarningImage. It is loaded from ImageLoader on the first read and
        /// reused while it holds a value.
        /// </summary>
        private ImageInfo? warningImage;
        protected ImageInfo? WarningImage { 
            get { 
                if (!warningImage.HasValue)
                {
                    warningImage = ImageLoader.Instance.GetImageInfo("ErrorReporter_Warning");
                }
                return warningImage;
            }  
        }

        /// <summary>
        /// Supplies the context-help manager and the model options that CreateSupertTooltipArgs
        /// needs for footer links.
        /// </summary>
        public BaseWinApplication Application { get; }
        /// <summary>
        /// Entries live until ClearCache runs. Keys are plain action ids, or "actionId|itemId" for
        /// choice items (see EvaluateToolTipForSingleChoiceItem).
        /// </summary>
        private readonly Dictionary<string, WinActionInfo> _cachedActions = new Dictionary<string, WinActionInfo>(400);
        /// <summary>
        /// Maps a container (category) name to its ordered action ids. UpdateActionMapping refills
        /// the lists in place, and ClearCache empties the dictionary.
        /// </summary>
        private readonly Dictionary<string, IList<string>> _cachedAcationMapping = new Dictionary<string, IList<string>>(100);
        /// <summary>
        /// Memo for FindOriginalCategory. ClearCache does not touch it, and each value depends only
        /// on its key string.
        /// </summary>
        private readonly Dictionary<string, string> _originalCategoryMapping = new Dictionary<string, string>(100);

        public WinActionManager(BaseWinApplication application)
        {
            Application = application;
        }

        /// <summary>
        /// Returns the shared ActionManager.Instance as a WinActionManager. It throws
        /// InvalidOperationException when the instance is unset or is some other ActionManager
        /// type.
        /// </summary>
        public static WinActionManager GetActionManagerInstance()
        {
            if (Instance == null)
            {
                throw new InvalidOperationException("ActionManager.Instance is null! Set this intance in the InitializeXafComponents method!");
            }
            if (Instance is WinActionManager grmActionManagerInstance)
            {
                return grmActionManagerInstance;
            }
            else
            {
                throw new InvalidOperationException("ActionManager.Instance is not WinActionManager type! You can change this instance with ActionManager.ChangeInstance() method.");
            }
        }

        public override ActionInfo? FindActionInfo(string actionId)
        {
            return FindActionInfoInternal(actionId);
        }

        public override ActionInfo? FindOrCreateActionInfo(string actionId)
        {
            return FindOrCreateActionInfoInternal(actionId);
        }

        /// <summary>
        /// Pure lookup that returns null on a miss. Unlike FindOrCreateActionInfoInternal, it never
        /// adds an entry.
        /// </summary>
        private WinActionInfo? FindActionInfoInternal(string actionId)
        {
            if (_cachedActions.TryGetValue(actionId, out WinActionInfo? actionInfo))
            {
                return actionInfo;
            }
            return null;
        }

        /// <summary>
        /// On a miss it stores an empty WinActionInfo, so repeat calls with the same id get the
        /// same instance back.
        /// </summary>
        private WinActionInfo FindOrCreateActionInfoInternal(string actionId)
        {
            WinActionInfo? actionInfo = FindActionInfoInternal(actionId);
            if (actionInfo == null)
            {
                actionInfo = new WinActionInfo(actionId);
                _cachedActions[actionId] = actionInfo;
            }
            return actionInfo;
        }

        /// <summary>
        /// Returns the dictionary's live Values view, not a snapshot, so later cache changes show
        /// up through it.
        /// </summary>
        public override IEnumerable<ActionInfo> GetAllCachedActions()
        {
            return _cachedActions.Values;
        }

        public IEnumerable<WinActionInfo> GetAllCachedWinActions()
        {
            return _cachedActions.Values;
        }

        /// <summary>
        /// After this, the next lookup of each id makes a fresh entry whose tooltip and visibility
        /// load again from the model.
        /// </summary>
        public override void ClearCache()
        {
            _cachedActions.Clear();
            _cachedAcationMapping.Clear();
        }

        /// <summary>
        /// Turns an XAF Enabled-list key into a localized reason. "By Criteria" maps to an empty
        /// string, which EvaluateToolTip drops, because criteria rules are reported separately.
        /// Keys not listed are returned unchanged. For example, "Can move to next" gives
        /// CAN_NOT_MOVE_TO_NEXT, and "Custom key" gives "Custom key".
        /// </summary>
        public static string GetDisabledKeyTranslation(string key)
        {
            switch (key)
            {
                case "CanOpenObject":
                    return NO_RELATED_OBJECT_SELECTED;
                case "ByContext_RequireMultipleObjects":
                    return MESSAGE_REQUIRE_MULTIPLE_SELECTION;
                case "ByContext_RequireSingleObject":
                    return MESSAGE_REQUIRE_SINGLE_SELECTION;
                case "Is modified":
                    return OBJECT_IS_NOT_MODIFIED;
                case "IsCurrentObjectNew":
                    return OBJECT_MUST_BE_SAVED;
                case "Chart is visible":
                    return CHART_IS_NOT_VISIBLE;
                case "DisableActionWhenThereAreChanges":
                    return OBJECT_MUST_BE_SAVED;
                case "Has context to move":
                    return OBJECT_MUST_BE_SAVED;
                case "Data source is ready":
                    return DATA_SOURCE_IS_NOT_READY;
                case "Can move to next":
                    return CAN_NOT_MOVE_TO_NEXT;
                case "Can move to previous":
                    return CAN_NOT_MOVE_TO_PREVIOUS;
                case "By Criteria":
                    return string.Empty;
                case "AllItemsDisabled":
                    return ALL_ITEMS_DISABLED;
                case "NotModified":
                    return OBJECT_MUST_BE_SAVED;
                case "Has permission to delete":
                    return INSUFFICIENT_PERMISSIONS;
                default:
                    return key;
            }
        }

        /// <summary>
        /// Returns the cached tooltip for an action, first loading the entry from the model if
        /// needed. An enabled action gets its default tooltip back. A disabled action in a view
        /// controller with a view gets a tooltip that lists why it is disabled, followed by the
        /// default text.
        /// </summary>
        public SuperToolTip? EvaluateToolTip(ActionBase action)
        {
            WinActionInfo? actionInfo = FindActionInfoInternal(action.Id);
            if (actionInfo == null)
            {
                // When the model is null, the entry is still marked as loaded but has no tooltip,
                // so later calls do not try again.
                actionInfo = UpdateActionCacheInternal(action.Id, action.Model?.Application);
            }

            // The tag holds the action's criteria rules, which are checked against the selected
            // objects further down.
            ActionBaseTag actionTag = action.GetActionTag();
            if (actionInfo?.SuperToolTip != null)
            {
                if (!action.Enabled)
                {
                    if (action.Controller is ViewController viewController && viewController.View != null) 
                    {
                        // A set, because several keys share one message: "IsCurrentObjectNew",
                        // "NotModified" and "Has context to move" all give OBJECT_MUST_BE_SAVED,
                        // and it should show only once.
                        HashSet<string> disabledMessages = new HashSet<string>();

                        // Turns the selection context into business objects of the view's object
                        // space. The criteria checks below need real objects.
                        List<object> selectedObjects = viewController.View.ObjectSpace.EnsureBusinessObjects(action.SelectionContext?.SelectedObjects, true) ?? throw new InvalidOperationException("Error getting selected objects from selection context");
                        // RequireSingleObject fails unless exactly one object is selected.
                        // RequireMultipleObjects fails only when nothing is selected.
                        if (action.SelectionDependencyType == SelectionDependencyType.RequireSingleObject && selectedObjects.Count != 1)
                        {
                            disabledMessages.Add(MESSAGE_REQUIRE_SINGLE_SELECTION);
                        }
                        else if (action.SelectionDependencyType == SelectionDependencyType.RequireMultipleObjects && selectedObjects.Count < 1) 
                        {
                            disabledMessages.Add(MESSAGE_REQUIRE_MULTIPLE_SELECTION);
                        }
                        // Each key whose value is false is one reason the action is disabled. Keys
                        // whose translation is blank are skipped.
                        foreach (string key in action.Enabled.GetKeys())
                        {
                            if (!action.Enabled[key])
                            {
                                string? message = GetDisabledKeyTranslation(key);
                                if (!string.IsNullOrWhiteSpace(message))
                                {
                                    disabledMessages.Add(message!);
                                }
                            }
                        }

                        // Each rule pairs a criteria string (key) with a message (value). Rules
                        // are evaluated only when at least one object is selected.
                        if (selectedObjects.Count > 0 && actionTag.ActionCriteria.RuleCount > 0)
                        {
                            foreach (KeyValuePair<string, string> pair in actionTag.ActionCriteria.GetRegisteredRules())
                            {
                                // Parsing and evaluation are skipped when this message is already
                                // in the list.
                                if (!disabledMessages.Contains(pair.Value))
                                {
                                    CriteriaOperator criteria = CriteriaOperator.Parse(pair.Key);
                                    for (int i = 0; i < selectedObjects.Count; i++)
                                    {
                                        object obj = selectedObjects[i];
                                        // A null result counts as a failure, just like false.
                                        if (viewController.View.ObjectSpace.IsObjectFitForCriteria(obj, criteria) != true)
                                        {
                                            disabledMessages.Add(pair.Value);
                                            // Setting the index to Count ends the loop at the
                                            // first object that fails, so each rule adds its
                                            // message at most once.
                                            i = selectedObjects.Count;
                                        }
                                    }
                                }
                            }
                        }

                        // The result has one " - reason" line per message, then a blank line, then
                        // the default contents. Two reasons A and B give " - A", " - B", "", and
                        // then the tooltip text.
                        StringBuilder messageBuilder = new StringBuilder();
                        foreach (string message in disabledMessages)
                        {
                            messageBuilder.AppendLine($" - {message}");
                        }
                        messageBuilder.AppendLine();
                        messageBuilder.AppendLine(actionInfo.DefaultSuperToolTipSetupArgs!.Contents.Text);

                        actionInfo.UpdateSuperToolTip(messageBuilder.ToString(), WarningImage, ActionToolTipAlignment.Bottom);

                        return actionInfo.SuperToolTip;
                    }
                }
                // Reached for enabled actions and for disabled ones outside a view controller. It
                // restores the model tooltip so reasons from an earlier evaluation do not linger.
                actionInfo.ResetSuperToolTipToDefault();
            }
            return actionInfo.SuperToolTip;
        }

        /// <summary>
        /// Choice-item version of EvaluateToolTip. The cache key joins action and item ids with
        /// "|", so action "Export" with item "Pdf" uses the entry "Export|Pdf".
        /// </summary>
        public SuperToolTip? EvaluateToolTipForSingleChoiceItem(ChoiceActionBase action, ChoiceActionItem item)
        {
            string keyOfChoiceItem = action.Id + "|" + item.Id;
            WinActionInfo? actionInfo = UpdateActionCacheInternal(keyOfChoiceItem, action.Model, item);
            if (item != null)
            {
                if (actionInfo?.SuperToolTip != null)
                {
                    if (!item.Enabled)
                    {
                        HashSet<string> disabledMessages = new HashSet<string>();

                        // This applies the same key-to-message mapping as
                        // GetDisabledKeyTranslation, inline, with "By Criteria" skipped. It adds
                        // no selection or criteria checks and appends no default contents, so the
                        // tooltip holds only the reasons.
                        foreach (string key in item.Enabled.GetKeys())
                        {
                            if (!item.Enabled[key])
                            {
                                switch (key)
                                {
                                    case "By Criteria":
                                        break;
                                    case "CanOpenObject":
                                        disabledMessages.Add(NO_RELATED_OBJECT_SELECTED);
                                        break;
                                    case "ByContext_RequireMultipleObjects":
                                        disabledMessages.Add(MESSAGE_REQUIRE_MULTIPLE_SELECTION);
                                        break;
                                    case "ByContext_RequireSingleObject":
                                        disabledMessages.Add(MESSAGE_REQUIRE_SINGLE_SELECTION);
                                        break;
                                    case "Is modified":
                                        disabledMessages.Add(OBJECT_IS_NOT_MODIFIED);
                                        break;
                                    case "IsCurrentObjectNew":
                                        disabledMessages.Add(OBJECT_MUST_BE_SAVED);
                                        break;
                                    case "Chart is visible":
                                        disabledMessages.Add(CHART_IS_NOT_VISIBLE);
                                        break;
                                    case "DisableActionWhenThereAreChanges":
                                        disabledMessages.Add(OBJECT_MUST_BE_SAVED);
                                        break;
                                    case "Has context to move":
                                        disabledMessages.Add(OBJECT_MUST_BE_SAVED);
                                        break;
                                    case "Data source is ready":
                                        disabledMessages.Add(DATA_SOURCE_IS_NOT_READY);
                                        break;
                                    case "Can move to next":
                                        disabledMessages.Add(CAN_NOT_MOVE_TO_NEXT);
                                        break;
                                    case "Can move to previous":
                                        disabledMessages.Add(CAN_NOT_MOVE_TO_PREVIOUS);
                                        break;
                                    case "AllItemsDisabled":
                                        disabledMessages.Add(ALL_ITEMS_DISABLED);
                                        break;
                                    case "NotModified":
                                        disabledMessages.Add(OBJECT_MUST_BE_SAVED);
                                        break;
                                    default:
                                        disabledMessages.Add(key);
                                        break;
                                }
                            }
                        }

                        StringBuilder messageBuilder = new StringBuilder();
                        foreach (string message in disabledMessages)
                        {
                            messageBuilder.AppendLine($" - {message}");
                        }

                        // The item is passed along so the rebuilt tooltip is tied to this choice
                        // item, not to the parent action.
                        actionInfo.UpdateSuperToolTip(messageBuilder.ToString(), WarningImage, ActionToolTipAlignment.Bottom, item);
                    }
                    else
                    {
                        // An enabled item goes back to its default tooltip, so reasons from
                        // earlier evaluations are cleared.
                        actionInfo.ResetSuperToolTipToDefault();
                    }
                }
            }
            return actionInfo.SuperToolTip;
        }

        /// <summary>
        /// Controls that are not a BarItem are ignored. For a BarItem, the tooltip is attached only
        /// if one exists, but the BarItemTag holding the action is always set, and it replaces any
        /// earlier tag.
        /// </summary>
        public void BindSuperToolTipToAction(ActionBase action, object obj)
        {
            ElrivioArgumentException.ThrowIfNull(action, nameof(action));

            if (obj is not BarItem barItem)
            {
                return;
            }

            WinActionInfo? actionInfo = UpdateActionCacheInternal(action.Id, action.Application?.Model);
            if (actionInfo?.SuperToolTip != null)
            {
                barItem.SuperTip = actionInfo.SuperToolTip;
            }
            barItem.Tag = new BarItemTag(){ Action = action };
        }

        /// <summary>
        /// Builds the default tooltip from a model action. The title is the caption, plus the
        /// shortcut in parentheses if one is set, e.g. "Save (&lt;shortcut&gt;)". The shortcut is
        /// shown as the parsed BarShortcut text when it parses to an existing shortcut, and as the
        /// raw model text otherwise. The contents are the model tooltip. HTML is off, so text is
        /// shown literally.
        /// </summary>
        private SuperToolTipSetupArgs CreateSupertTooltipArgs(IModelApplication? modelApplication, IModelAction modelAction)
        {
            SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
            args.Title.Text = modelAction.Caption;
            if (!string.IsNullOrWhiteSpace(modelAction.Shortcut)) 
            {
                string shortcuts = modelAction.Shortcut;
                if (DevExpress.ExpressApp.Win.ShortcutHelper.ParseBarShortcut(modelAction.Shortcut) is DevExpress.XtraBars.BarShortcut parsedShortcut && parsedShortcut.IsExist)
                {
                    shortcuts = parsedShortcut.ToString();
                }
                args.Title.Text = $"{args.Title.Text} ({shortcuts})";
            }

            ImageInfo? image = GetImage(modelAction.ImageName);

            args.Title.ImageOptions.AssignSmallImage(image);
            args.Contents.Text = modelAction.ToolTip;
            // A help footer is added only when all of these hold: a context-help manager exists,
            // the action has a documentation page name, the model options give a documentation
            // base URL, and the generated URL is valid.
            if (Application.ContextHelpManager != null && modelAction is IModelContextHelp actionWithContextHelp && !string.IsNullOrWhiteSpace(actionWithContextHelp.DocumentationPageName))
            {
                if (Application.Model.Options is IElrivioModelOptions elrivioModelOptions && !string.IsNullOrWhiteSpace(elrivioModelOptions.ConfluenceUrl))
                {
                    ContextHelpUrl contextHelpUrlOfInfoAction = Application.ContextHelpManager.GeneratePageUrl(elrivioModelOptions, actionWithContextHelp.DocumentationPageName);
                    if (contextHelpUrlOfInfoAction.IsValid)
                    {
                        args.Footer.Text = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_CustomFillActionContainersWindowController_CreateSuperToolTip_MoreInformation, contextHelpUrlOfInfoAction.Url);
                        args.ShowFooterSeparator = true;
                        ImageInfo? contextHelpImageInfo = GetImage("BO_UserManual");
                        if (contextHelpImageInfo.HasValue)
                        {
                            args.Footer.ImageOptions.AssignSmallImage(contextHelpImageInfo.Value);
                        }
                    }
                }
            }
            args.AllowHtmlText = DevExpress.Utils.DefaultBoolean.False;
            return args;
        }

        /// <summary>
        /// Same layout as the model-action overload, but caption, shortcut, image, tooltip and help
        /// page come from the choice item itself.
        /// </summary>
        private SuperToolTipSetupArgs CreateSupertTooltipArgs(ChoiceActionItem modelItem)
        {
            SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
            args.Title.Text = modelItem.Caption;
            if (!string.IsNullOrWhiteSpace(modelItem.Shortcut))
            {
                string shortcuts = modelItem.Shortcut;
                if (DevExpress.ExpressApp.Win.ShortcutHelper.ParseBarShortcut(modelItem.Shortcut) is DevExpress.XtraBars.BarShortcut parsedShortcut && parsedShortcut.IsExist)
                {
                    shortcuts = parsedShortcut.ToString();
                }
                args.Title.Text = $"{args.Title.Text} ({shortcuts})";
            }

            ImageInfo? image = GetImage(modelItem.ImageName);

            args.Title.ImageOptions.AssignSmallImage(image);
            args.Contents.Text = modelItem.ToolTip;
            if (Application.ContextHelpManager != null && modelItem is IModelContextHelp actionWithContextHelp && !string.IsNullOrWhiteSpace(actionWithContextHelp.DocumentationPageName))
            {
                if (Application.Model.Options is IElrivioModelOptions elrivioModelOptions && !string.IsNullOrWhiteSpace(elrivioModelOptions.ConfluenceUrl))
                {
                    ContextHelpUrl contextHelpUrlOfInfoAction = Application.ContextHelpManager.GeneratePageUrl(elrivioModelOptions, actionWithContextHelp.DocumentationPageName);
                    if (contextHelpUrlOfInfoAction.IsValid)
                    {
                        args.Footer.Text = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_CustomFillActionContainersWindowController_CreateSuperToolTip_MoreInformation, contextHelpUrlOfInfoAction.Url);
                        args.ShowFooterSeparator = true;
                        ImageInfo? contextHelpImageInfo = GetImage("BO_UserManual");
                        if (contextHelpImageInfo.HasValue)
                        {
                            args.Footer.ImageOptions.AssignSmallImage(contextHelpImageInfo.Value);
                        }
                    }
                }
            }
            args.AllowHtmlText = DevExpress.Utils.DefaultBoolean.False;
            return args;
        }

        /// <summary>
        /// A null or whitespace name returns null without asking ImageLoader.
        /// </summary>
        private static ImageInfo? GetImage(string? imageName)
        {
            if (!string.IsNullOrWhiteSpace(imageName))
            {
                return ImageLoader.Instance.GetImageInfo(imageName!);
            }
            return null;
        }

        /// <summary>
        /// Loads an entry's default tooltip and visibility once, guarded by IsToolTipLoaded. When
        /// isCacheUpdate is true and the id holds '|', it only clears that flag, so the next
        /// EvaluateToolTipForSingleChoiceItem rebuilds the item tooltip. For a plain id that has
        /// already loaded, isCacheUpdate changes nothing.
        /// </summary>
        public WinActionInfo UpdateActionCacheInternal(string actionId, IModelApplication? modelApplication, bool isCacheUpdate = false)
        {
            WinActionInfo actionInfo = FindOrCreateActionInfoInternal(actionId);
            if (isCacheUpdate && actionId.Contains('|')) { actionInfo.IsToolTipLoaded = false; }
            else if (!actionInfo.IsToolTipLoaded)
            {
                if (modelApplication != null)
                {
                    // If the model has no action with this id, no default tooltip is set, but the
                    // entry is still marked as loaded below.
                    if (modelApplication.ActionDesign.Actions[actionId] is IModelAction modelAction)
                    {
                        SuperToolTipSetupArgs args = CreateSupertTooltipArgs(modelApplication, modelAction);
                        actionInfo.UpdateDefaultSuperToolTip(args);

                        // Visibility can also be loaded by CustomizeContainerActions; whichever
                        // runs first fills it in.
                        if (!actionInfo.IsVisibilityLoaded)
                        {
                            actionInfo.ReloadVisibility(modelAction as IModelActionVisibility);
                        }
                    }
                }
                // Set even when the model is null or has no such action, so a failed lookup is not
                // repeated on each call.
                actionInfo.IsToolTipLoaded = true;
            }
            return actionInfo;
        }

        /// <summary>
        /// Choice-item overload. "StoredViewAction" items and null items get no tooltip but are
        /// still marked as loaded. Item visibility is reloaded with no model node.
        /// </summary>
        public WinActionInfo UpdateActionCacheInternal(string actionId, IModelAction? modelAction, ChoiceActionItem? modelItem)
        {
            WinActionInfo actionInfo = FindOrCreateActionInfoInternal(actionId);
            if (!actionInfo.IsToolTipLoaded)
            {
                if (modelItem != null)
                {
                    if (modelAction?.Id != "StoredViewAction")
                    {
                        SuperToolTipSetupArgs args = CreateSupertTooltipArgs(modelItem);
                        actionInfo.UpdateDefaultSuperToolTip(args);

                        if (!actionInfo.IsVisibilityLoaded)
                        {
                            actionInfo.ReloadVisibility(null);
                        }
                    }
                }
                actionInfo.IsToolTipLoaded = true;
            }
            return actionInfo;
        }

        /// <summary>
        /// Public entry to the isCacheUpdate path. It invalidates choice-item ("|") entries and
        /// otherwise behaves like a normal load.
        /// </summary>
        public WinActionInfo UpdateActionCache(string actionId, IModelApplication? modelApplication)
        {
            return UpdateActionCacheInternal(actionId, modelApplication, true);
        }

        /// <summary>
        /// Strips a trailing "_Context" and remembers the result: "Edit_Context" becomes "Edit",
        /// and "Edit" stays "Edit".
        /// </summary>
        public string FindOriginalCategory(string category)
        {
            if (!_originalCategoryMapping.TryGetValue(category, out string? originalCategory))
            {
                originalCategory = category.EndsWith("_Context") ? category[..^"_Context".Length] : category;
                _originalCategoryMapping[category] = originalCategory;
            }
            return originalCategory;
        }

        /// <summary>
        /// Empties the container and refills it, in mapping order, with the actions that the
        /// model's visibility flags allow for this template and for context versus normal use.
        /// </summary>
        public void CustomizeContainerActions(object sender, CustomizeContainerActionsEventArgs e, DevExpress.ExpressApp.XafApplication application)
        {
            e.ContainerActions.Clear();
            string originalCategory = FindOriginalCategory(e.Category);
            IList<string>? actions = FindActionMapping(originalCategory);
            // On a mapping miss, the list is built from the model's ActionToContainerMapping node.
            // If no node exists, the category name is used as the only action id. If ActionDesign
            // does not offer container mapping, actions stays null and the container stays empty.
            if (actions == null)
            {
                if (application.Model.ActionDesign is IModelActionDesignContainerMapping modelActionDesignContainerMapping)
                {
                    if (modelActionDesignContainerMapping.ActionToContainerMapping[originalCategory] is IModelActionContainer modelActionContainer)
                    {
                        actions = UpdateActionMapping(originalCategory, modelActionContainer.Select(x => x.ActionId));
                    }
                    else
                    {
                        actions = UpdateActionMapping(originalCategory, new string[] { originalCategory });
                    }
                }
            }

            if (actions != null)
            {
                // Worked out once, from the first action found, and then reused for every action
                // in this container.
                bool? isRfTemplate = null;
                // True only when FindOriginalCategory stripped "_Context", i.e. this is a
                // context-menu container.
                bool isContextCategory = originalCategory != e.Category;
                foreach (string actionId in actions)
                {
                    // Mapped ids that have no live action in this frame are skipped.
                    ActionBase? action = e.AllActions.Find(actionId);
                    if (action != null)
                    {
                        if (!isRfTemplate.HasValue)
                        {
                            isRfTemplate = action.Controller.Frame.Template is IRibbonFormTemplate;
                        }

                        WinActionInfo actionInfo = FindOrCreateActionInfoInternal(action.Id);
                        if (!actionInfo.IsVisibilityLoaded)
                        {
                            IModelAction modelAction = application.Model.ActionDesign.Actions[actionId];
                            actionInfo.ReloadVisibility(modelAction as IModelActionVisibility);
                        }
                        try
                        {
                            // The four Active writes below are batched between BeginUpdate and
                            // EndUpdate. The finally block ensures EndUpdate still runs if
                            // something throws.
                            action.Active.BeginUpdate();

                            if (isContextCategory)
                            {
                                // Ribbon templates use the context-menu flag; any other template
                                // uses the nested-context-menu flag.
                                if ((isRfTemplate == true && actionInfo.IsVisibleInContextMenu) || ((isRfTemplate == false && actionInfo.IsVisibleInNestedContextMenu)))
                                {
                                    e.ContainerActions.Add(action);
                                }
                            }
                            else
                            {
                                // Ribbon templates show an action if it is visible in the ribbon,
                                // and always in RibbonHeaderLeft or RibbonHeaderRight. Other
                                // templates use the toolbar flag.
                                if ((isRfTemplate == true && (actionInfo.IsVisibleInRibbon || e.Category == "RibbonHeaderLeft" || e.Category == "RibbonHeaderRight")) 
                                    || (isRfTemplate == false && actionInfo.IsVisibleInToolbar))
                                {
                                    e.ContainerActions.Add(action);
                                }
                            }
                            // Each key embeds the flag's value in its text and is set to true, so
                            // it never deactivates the action. It only records the model values in
                            // the Active key list.
                            action.Active[$"Application Model: IsVisibleInRibbon = {actionInfo.IsVisibleInRibbon}"] = true;
                            action.Active[$"Application Model: IsVisibleInContextMenu = {actionInfo.IsVisibleInContextMenu}"] = true;
                            action.Active[$"Application Model: IsVisibleInToolbar = {actionInfo.IsVisibleInToolbar}"] = true;
                            action.Active[$"Application Model: IsVisibleInNestedContextMenu = {actionInfo.IsVisibleInNestedContextMenu}"] = true;
                        }
                        finally
                        {
                            action.Active.EndUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached list itself, or null when the container has not been mapped yet.
        /// </summary>
        public IList<string>? FindActionMapping(string containerName)
        {
            if (_cachedAcationMapping.TryGetValue(containerName, out IList<string>? actions))
            {
                return actions;
            }
            return null;
        }

        /// <summary>
        /// The existing list instance is reused: it is cleared and then refilled. Any reference
        /// obtained earlier from FindActionMapping therefore sees the new ids.
        /// </summary>
        public IList<string> UpdateActionMapping(string containerName, IEnumerable<string> actions)
        {
            IList<string>? actionIds = FindActionMapping(containerName);
            if (actionIds == null)
            {
                actionIds = new List<string>();
                _cachedAcationMapping[containerName] = actionIds;
            }
            actionIds.Clear();
            actionIds.AddRange(actions);
            return actionIds;
        }
    }
}
