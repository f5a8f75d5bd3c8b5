/*
 * Extracts translatable captions from an XAF application model into a LocalizationModelAspect, and
 * writes implicit translations back into the model. For classes, members, actions, enums,
 * navigation items and layout tabs, extraction records the caption in the current aspect. It also
 * records the caption in a default aspect: "en" if the model has one, otherwise the empty aspect
 * name. To read the default caption it briefly switches the model's shared current aspect and then
 * switches back. Each fill method restores the aspect right after every default read.
 * TranslateDefaultProperties restores it in a finally block. XafTranslationResult carries an
 * extracted model along with translations, errors and a log.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Localization;
using System.Globalization;
using System.Text;
using VELTETOR.Enterprise.BusinessModelling.Globalization;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class XafLocalizationManager
{
    public const string WRONG_ASPECT_MESSAGE = "Current localization aspect must not be 'default' or 'en'. Change language of your application.";

    public const string TRANSLATOR_SERVICE_MISSING = "The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!";

    /// <summary>
    /// Returns true only for a ModelApplicationBase whose current aspect is non-empty and not "en".
    /// For example, "de" gives true, while "en", "" and null give false.
    /// </summary>
    public static bool CheckAspectForTranslation(IModelApplication model)
    {
        if (model is ModelApplicationBase mbase)
        {
            string? currentAspect = mbase.GetCurrentAspectName();
            if (currentAspect is not null && currentAspect != "en")
            {
                return !string.IsNullOrEmpty(currentAspect);
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if the model IElrivioXafApplication.GetTranslationOptions() is created properly!
    /// </summary>
    public static bool CheckForAiTranslationOptions(XafApplication application)
    {
        // A null wrapper or null options yield false. Comparing with `== false` also gives false
        // when IsEmpty is true.
        var options = application.ToElrivioXafApplication()?.GetTranslationOptions();
        return options?.IsEmpty == false;
    }

    /// <summary>
    /// Throws an exception if the model IElrivioXafApplication.GetTranslationOptions() is not created yet!
    /// </summary>
    public static TranslationOptions GetTranslationOptions(XafApplication application, bool throwExceptionIfNotFound = true)
    {
        var options = application.ToElrivioXafApplication().GetTranslationOptions();
        // If throwExceptionIfNotFound is false, null or empty options are returned as they are, so
        // callers must check them.
        if (options is null || options.IsEmpty)
        {
            if (throwExceptionIfNotFound)
            {
                throw new InvalidOperationException("IElrivioXafApplication.GetTranslationOptions() returned null or empty TranslationOptions!");
            }
        }

        return options!;
    }

    public static bool CanHandleCurrentView(XafApplication application, IModelObjectView modelObjectView)
    {
        // Passing false prevents an exception here. Null options then fall through to false.
        // Non-null but empty options are still examined.
        TranslationOptions? options = GetTranslationOptions(application, false);
        if (modelObjectView.ModelClass?.TypeInfo is not null && options is not null)
        {
            if (options.NamespacesToTranslate?.Length > 0)
            {
                // This is a plain prefix test on the class's full name. The namespace "Acme.Sales"
                // matches "Acme.Sales.Order". A null or zero-length namespace list means no view
                // is handled.
                return options.NamespacesToTranslate.Any(modelObjectView.ModelClass.TypeInfo.FullName.StartsWith);
            }
        }
        return false;
    }

    /// <summary>
    /// Extracts textual information from the model and packs it to a LocalizationModelAspect object.
    /// </summary>
    public static LocalizationModelAspect ExtractLocalizationModel(XafApplication application, string aspect)
    {
        var result = new LocalizationModelAspect(aspect);

        // This default aspect supplies every DefaultCaption collected by the fill methods below.
        var defaultAspect = ((application.Model as ModelApplicationBase)!).GetAspectNames().Any(x => x == "en") ? "en" : string.Empty;

        // Every fill method except FillLayoutTabs assigns a fresh list. FillLayoutTabs creates its
        // list lazily and appends to it.
        FillEnums(result, application, defaultAspect);

        FillBusinessModel(result, application, defaultAspect);

        FillXafActions(result, application, defaultAspect);

        FillNavigationItems(result, application, defaultAspect);

        FillLayoutTabs(result, application, defaultAspect);

        return result;
    }

    static void FillBusinessModel(LocalizationModelAspect lmodel, XafApplication application, string defaultAspect)
    {
        var baseApplication = (application.Model as ModelApplicationBase)!;
        var aspect = baseApplication.GetCurrentAspectName();

        lmodel.Classes = [];
        foreach (IModelClass? classModel in application.Model.BOModel)
        {
            // Only classes whose model node implements IModelTranslationLocking are exported.
            if (classModel is IModelTranslationLocking locking)
            {
                var item = new LocalizationClassItem(classModel);
                // The short name is the part after the last dot, so "Acme.Sales.Order" gives
                // "Order". A name without a dot, or with the dot only at position 0, is kept
                // whole.
                var pos = classModel.Name.LastIndexOf('.');
                if (pos > 0)
                {
                    item.Name = classModel.Name[(pos + 1)..];
                }
                else
                {
                    item.Name = classModel.Name;
                }

                item.Caption = classModel.Caption;
                item.LockTranslation = locking.IsLocked();

                item.Members = [];
                item.FullName = classModel.TypeInfo.FullName;
                // The caption is read again under the default aspect, and the original aspect is
                // restored right after, before the member loop reads current captions.
                baseApplication.SetCurrentAspect(defaultAspect);
                item.DefaultCaption = classModel.Caption;
                baseApplication.SetCurrentAspect(aspect);
                foreach (IModelMember member in classModel.OwnMembers)
                {
                    // Each member is tied to its class by the class's short name, not its full
                    // name.
                    var mitem = new LocalizationClassMember(member, item.Name);
                    mitem.Caption = member.Caption;
                    mitem.Name = member.Name;
                    baseApplication.SetCurrentAspect(defaultAspect);
                    mitem.DefaultCaption = member.Caption;
                    baseApplication.SetCurrentAspect(aspect);

                    item.Members.Add(mitem);
                }

                lmodel.Classes.Add(item);
            }
        }
    }

    static void FillXafActions(LocalizationModelAspect lmodel, XafApplication application, string defaultAspect)
    {
        var baseApplication = (application.Model as ModelApplicationBase)!;
        var aspect = baseApplication.GetCurrentAspectName();

        lmodel.XafActions = [];
        foreach (IModelAction actionModel in application.Model.ActionDesign.Actions)
        {
            // An action is exported only if it supports translation locking and belongs to a
            // controller, because FullName is taken from the controller's name.
            if (actionModel is IModelTranslationLocking locking && actionModel.Controller is not null)
            {
                var item = new LocalizationXafAction(actionModel);
                item.Name = actionModel.Id;
                item.Caption = actionModel.Caption;
                item.LockTranslation = locking.IsLocked();
                item.FullName = actionModel.Controller.Name;
                baseApplication.SetCurrentAspect(defaultAspect);
                item.DefaultCaption = actionModel.Caption;
                baseApplication.SetCurrentAspect(aspect);
                // Only view controllers supply a target object type; for other controllers
                // TargetClassType stays unset.
                if (actionModel.Controller is IModelViewController mvc)
                {
                    item.TargetClassType = mvc.TargetObjectType;
                }

                lmodel.XafActions.Add(item);
            }
        }
    }

    static void FillEnums(LocalizationModelAspect lmodel, XafApplication application, string defaultAspect)
    {
        var baseApplication = (application.Model as ModelApplicationBase)!;
        var aspect = baseApplication.GetCurrentAspectName();

        // Enum captions come from the "Enums" localization group. Each child group is one enum and
        // each of its items is one value.
        var group = application.Model.Localization["Enums"];

        lmodel.Enums = [];

        foreach (IModelLocalizationGroup? groupModel in group.OfType<IModelLocalizationGroup>())
        {
            // A group must expose IModelNodeInternal, whose Id becomes FullName, and must also
            // support translation locking.
            if (groupModel is IModelNodeInternal groupNode)
            {
                if (groupModel is IModelTranslationLocking locking)
                {
                    var group_item = new LocalizationEnumItem(groupModel);
                    var pos = groupModel.Name.LastIndexOf('.');
                    if (pos > 0)
                    {
                        group_item.Name = groupModel.Name[(pos + 1)..];
                    }
                    else
                    {
                        group_item.Name = groupModel.Name;
                    }

                    // An enum's caption is its localization Value, not a Caption property.
                    group_item.Caption = groupModel.Value;
                    group_item.FullName = groupNode.Id;
                    group_item.LockTranslation = locking.IsLocked();

                    group_item.Members = [];
                    baseApplication.SetCurrentAspect(defaultAspect);
                    group_item.DefaultCaption = groupModel.Value;
                    baseApplication.SetCurrentAspect(aspect);
                    foreach (IModelLocalizationItem itemModel in groupModel.OfType<IModelLocalizationItem>())
                    {
                        var item = new LocalizationEnumMember(itemModel, group_item.Name);
                        item.Caption = itemModel.Value;
                        item.Name = itemModel.Name;
                        baseApplication.SetCurrentAspect(defaultAspect);
                        item.DefaultCaption = itemModel.Value;
                        baseApplication.SetCurrentAspect(aspect);
                        group_item.Members.Add(item);
                    }

                    lmodel.Enums.Add(group_item);
                }
            }
        }
    }

    static void FillNavigationItems(LocalizationModelAspect lmodel, XafApplication application, string defaultAspect)
    {
        var baseApplication = (application.Model as ModelApplicationBase)!;
        var aspect = baseApplication.GetCurrentAspectName();

        // If the model does not expose navigation items, NavigationItems is left untouched.
        if (application.Model is IModelApplicationNavigationItems items)
        {
            lmodel.NavigationItems = [];
            foreach (IModelNavigationItem item in items.NavigationItems.AllItems)
            {
                var litem = new LocalizationNavigationItem(item);
                litem.Caption = item.Caption;
                litem.Name = item.Id;
                if (item is IModelNavigationItemPath modelpath)
                {
                    litem.ItemPath = modelpath.ItemPath;
                }

                if (item.View is IModelObjectView view)
                {
                    litem.TargetClassType = view.ModelClass?.TypeInfo?.FullName;
                }

                // The default caption is read for every item, but only items that support
                // translation locking are added.
                baseApplication.SetCurrentAspect(defaultAspect);
                litem.DefaultCaption = item.Caption;
                baseApplication.SetCurrentAspect(aspect);

                if (item is IModelTranslationLocking locking)
                {
                    litem.LockTranslation = locking.IsLocked();
                    lmodel.NavigationItems.Add(litem);
                }
            }
        }
    }

    static void Enqueue(Queue<IModelViewLayoutElement> queue, IModelViewLayoutElement element)
    {
        // Skipping these ids also keeps their nested groups out of the walk below.
        if (element.Id != "Tab_Comments" && element.Id != "Tab_Documents") // standard tabs!
        {
            queue.Enqueue(element);
        }
    }

    static void FillLayoutTabs(LocalizationModelAspect lmodel, XafApplication application, string defaultAspect)
    {
        var baseApplication = (application.Model as ModelApplicationBase)!;
        var aspect = baseApplication.GetCurrentAspectName();

        // The queue is shared across views, but the while loop drains it before the next view
        // starts.
        Queue<IModelViewLayoutElement> queue = new Queue<IModelViewLayoutElement>();
        foreach (IModelDetailView? view in application.Model.Views.OfType<IModelDetailView>())
        {
            // The cast throws InvalidCastException for a detail view whose node does not implement
            // IModelTranslationLocking. That view's lock state applies to every tab found in it.
            bool isLocked = ((IModelTranslationLocking)view).IsLocked();

            foreach (IModelTabbedGroup? tabbedGroup in view.Layout.GetNodes<IModelTabbedGroup>())
            {
                Enqueue(queue, tabbedGroup);
            }

            foreach (IModelLayoutGroup? group in view.Layout.GetNodes<IModelLayoutGroup>())
            {
                Enqueue(queue, group);
            }

            while (queue.Count > 0)
            {
                IModelViewLayoutElement element = queue.Dequeue();
                if (element is IModelLayoutGroup lg)
                {
                    var children = lg.GetNodes<IModelLayoutViewItem>().ToArray();
                    // A group holding exactly one layout item that shows a list member is recorded
                    // as a tab. Such a group is not walked further. A single-item group whose
                    // member is not a list is neither recorded nor walked.
                    if (children.Length == 1)
                    {
                        if (children[0].ViewItem is IModelMemberViewItem mv)
                        {
                            var elrivio_prop = mv.ModelMember?.MemberInfo?.ToElrivioMemberInfo();
                            if (elrivio_prop is not null && elrivio_prop.IsList)
                            {
                                var child_prop = elrivio_prop.LastMember ?? elrivio_prop; // handles association relationships
                                // For view "Order_DetailView" and member "Lines", the name becomes
                                // "Order_DetailView::Tab_Member::Lines". The target type is the
                                // owner of the last member in the path.
                                LocalizationTabItem item = new LocalizationTabItem(lg, mv.ModelMember!)
                                {
                                    Caption = mv.Caption,
                                    Name = $"{view.Id}::Tab_Member::{mv.ModelMember!.Name}",
                                    LockTranslation = isLocked,
                                    TargetClassType = child_prop.Owner.FullName
                                };

                                baseApplication.SetCurrentAspect(defaultAspect);
                                item.DefaultCaption = mv.Caption;
                                baseApplication.SetCurrentAspect(aspect);

                                // LayoutTabs stays null when no view yields a tab.
                                lmodel.LayoutTabs ??= [];
                                lmodel.LayoutTabs.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // A group with zero or several items is walked breadth-first through its
                        // tabbed groups and nested groups.
                        foreach (IModelTabbedGroup? tabbedGroup in lg.GetNodes<IModelTabbedGroup>())
                        {
                            Enqueue(queue, tabbedGroup);
                        }

                        foreach (IModelLayoutGroup? group in lg.GetNodes<IModelLayoutGroup>())
                        {
                            Enqueue(queue, group);
                        }
                    }
                }
                else if (element is IModelTabbedGroup tg)
                {
                    foreach (IModelLayoutGroup? group in tg.GetNodes<IModelLayoutGroup>())
                    {
                        Enqueue(queue, group);
                    }
                }
            }
        }
    }

    public static void TranslateDefaultProperties(XafApplication xafApplication, bool translateEsent = false)
    {
        var application = (xafApplication.Model as ModelApplicationBase)!;
        // Keeps the aspect object that is current now so the finally block can restore it after
        // the loop switches aspects.
        var aspect = application.GetAspect(application.GetCurrentAspectIndex());

        try
        {
            foreach (string aspectName in application.GetAspectNames())
            {
                // Blank aspect names are skipped, so the empty aspect is never passed to
                // GetCultureInfo.
                if (string.IsNullOrWhiteSpace(aspectName))
                {
                    continue;
                }

                // An aspect name that is not a known culture makes GetCultureInfo throw before the
                // aspect is switched. The finally block still runs.
                CultureInfo culture = CultureInfo.GetCultureInfo(aspectName);
                application.SetCurrentAspect(aspectName);

                foreach (IModelClass classModel in xafApplication.Model.BOModel)
                {
                    // Unless translateEsent is true, classes whose full name starts with
                    // "VELTETOR.Enterprise" are left unchanged.
                    if (translateEsent == false && classModel.Name.StartsWith("VELTETOR.Enterprise")) continue;

                    foreach (IModelMember memberModel in classModel.OwnMembers)
                    {
                        if (XpoCache.ImplicitLocalization.TryGetValue(memberModel.Name, out var value))
                        {
                            // A static localization always overwrites caption and tooltip for the
                            // current aspect, whatever they held before.
                            if (XpoCache.ImplicitStaticLocalization.TryGetValue(memberModel.Name, out var staticLocalization))
                            {
                                memberModel.Caption = staticLocalization.GetCaption(culture);
                                memberModel.ToolTip = staticLocalization.GetTooltip(culture);

                                // For "en", the tooltip is also written into the empty aspect, and
                                // the loop's aspect is restored afterwards.
                                if (aspectName == "en")
                                {
                                    application.SetCurrentAspect(string.Empty);
                                    memberModel.ToolTip = staticLocalization.GetTooltip(culture);
                                    application.SetCurrentAspect(aspectName);
                                }
                            }
                            else
                            {
                                // The base caption is read from the empty aspect and compared with
                                // this aspect's caption. The translation is applied only if the
                                // member still has the base caption, and the translation is
                                // non-blank and different. For example, base "Name", German
                                // caption "Name" and translation "Bezeichnung" gives
                                // "Bezeichnung". A German caption already changed to something
                                // else is kept.
                                application.SetCurrentAspect(string.Empty);

                                string originalCaption = memberModel.Caption;
                                application.SetCurrentAspect(aspectName);

                                string translated = value.GetTranslation(culture);
                                if (!string.IsNullOrWhiteSpace(translated) &&
                                    (originalCaption == memberModel.Caption) &&
                                    originalCaption != translated)
                                {
                                    memberModel.Caption = translated;
                                }
                            }

                            // The boolean texts are set only for members that have an implicit
                            // localization entry, and each one only if its ".TRUE" or ".FALSE" key
                            // exists.
                            if (memberModel.Name == "HasComments")
                            {
                                if (XpoCache.ImplicitLocalization.TryGetValue("HasComments.TRUE", out var trueTranslation))
                                {
                                    memberModel.CaptionForTrue = trueTranslation.GetTranslation(culture);
                                }

                                if (XpoCache.ImplicitLocalization.TryGetValue("HasComments.FALSE", out var falseTranslation))
                                {
                                    memberModel.CaptionForFalse = falseTranslation.GetTranslation(culture);
                                }
                            }

                            if (memberModel.Name == "HasDocuments")
                            {
                                if (XpoCache.ImplicitLocalization.TryGetValue("HasDocuments.TRUE", out var trueTranslation))
                                {
                                    memberModel.CaptionForTrue = trueTranslation.GetTranslation(culture);
                                }

                                if (XpoCache.ImplicitLocalization.TryGetValue("HasDocuments.FALSE", out var falseTranslation))
                                {
                                    memberModel.CaptionForFalse = falseTranslation.GetTranslation(culture);
                                }
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            // Restores the aspect that was current on entry, even if a culture lookup or a caption
            // setter threw.
            application.SetCurrentAspect(aspect);
        }
    }
}

/// <summary>
/// Bundles an extracted model with the results of translating it. Translations and Errors start
/// empty and cannot be replaced from outside, though their contents can change. Log text starts in
/// a builder with an initial capacity of 1000 characters.
/// </summary>
public class XafTranslationResult
{
    public LocalizationModelAspect LocalizationModel { get; }

    public Dictionary<string, string> Translations { get; private set; } = [];

    public List<string> Errors { get; private set; } = [];

    public LogLevel LogLevel { get; set; } = LogLevel.Information;

    public StringBuilder LogBuilder { get; set; } = new StringBuilder(1000);

    public XafTranslationResult(LocalizationModelAspect localizationModel)
    {
        this.LocalizationModel = localizationModel;
    }
}
