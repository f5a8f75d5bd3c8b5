/*
 * Looks up or builds ribbon pages and groups under derived names, and registers XAF actions on a
 * controller that open list views or navigation items. Pages are named from their text and groups
 * from an action category with the prefix "ribbonGroup", so repeated find-or-create calls with the
 * same inputs reach the same object. Action creation goes through the ActionDescriptor overloads,
 * which validate the id, fill a default image name, trim the caption and add the action to the
 * owner's Actions. The SetActiveByTypeSecurity methods then resolve each action's object type and
 * pass it to PermissionHelper.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.ExpressApp.Win.Templates.Ribbon;
using DevExpress.ExpressApp.Win.Templates.Ribbon.ActionControls;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars;
using VELTETOR.Enterprise.Persistent.Impl;
using System;
using System.Collections.Generic;
using System.Linq;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xaf.Win.Ribbons;
using VELTETOR.Enterprise.Xaf.Win.UI;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using System.Xml.Linq;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Carries the settings for one action to be created; ActionId is required, a blank ImageName
    /// gets a default derived from the view, and a null Caption leaves the action's own caption
    /// untouched.
    /// </summary>
    public class ActionDescriptor
    {
        public string ActionId { get; set; }
        public string Category { get; set; }
        public string ImageName { get; set; }
        public string Caption { get; set; } 
    }

    public static class RibbonExtension
    {
        public static RibbonPage FindOrCreatePage(this XafRibbonControlV2 ribbon, string text, int mergeOrder)
        {
            return FindOrCreatePage(ribbon, text, mergeOrder, null);
        }

        public static RibbonPage FindOrCreatePage(this XafRibbonControlV2 ribbon, string text, int mergeOrder, string name)
        {
            // Derives the page name from the text when none is given: "Sales Reports" loses its
            // spaces to become "SalesReports", goes through StringUtils.ToFirstCharLowerCased and
            // gets the suffix "Page".
            if (string.IsNullOrWhiteSpace(name))
            {
                name = StringUtils.ToFirstCharLowerCased(text.Replace(" ", string.Empty)) + "Page";
            }
            RibbonPage newPage = ribbon.Pages.GetPageByName(name);
            // A new page is only constructed here, not added to ribbon.Pages, so the caller has to
            // add it; an existing page is returned as found.
            if (newPage == null)
            {
                newPage = new RibbonPage(text);
                newPage.Name = name;
            }
            // The merge order is overwritten on found and new pages alike.
            newPage.MergeOrder = mergeOrder;
            return newPage;
        }

        public static void ReorderGroups(this RibbonPage ribbonPage)
        {
            int order = 0;
            // Assigns merge orders in the groups' current collection order with a step of 100, so
            // three groups get 100, 200 and 300.
            foreach (RibbonPageGroup group in ribbonPage.Groups.Cast<RibbonPageGroup>())
            {
                order += 100;
                group.MergeOrder = order;
            }
        }

        public static void RemoveGroup(this RibbonPage ribbonPage, string actionCategory)
        {
            // Uses the same name rule as FindOrCreateActionContainer, so it removes a group
            // created there; a missing group is ignored.
            string groupName = "ribbonGroup" + actionCategory;
            RibbonPageGroup newGroup = ribbonPage.Groups.GetGroupByName(groupName);
            if (newGroup != null)
            {
                ribbonPage.Groups.Remove(newGroup);
            }
        }

        public static RibbonGroupActionControlContainer FindOrCreateActionContainer(this RibbonPage ribbonPage, string actionCategory, int mergeOrder)
        {
            return FindOrCreateActionContainer(ribbonPage, actionCategory, mergeOrder, null);
        }

        /// <summary>
        /// Returns the new action container only when the group did not exist yet; for an existing
        /// group it returns null, although text, clipping, caption button and merge order are still
        /// reapplied.
        /// </summary>
        public static RibbonGroupActionControlContainer FindOrCreateActionContainer(this RibbonPage ribbonPage, string actionCategory, int mergeOrder, string groupText)
        {
            RibbonGroupActionControlContainer actionContainer = null;
            string groupName = "ribbonGroup" + actionCategory;
            RibbonPageGroup newGroup = ribbonPage.Groups.GetGroupByName(groupName);
            if (newGroup == null)
            {
                newGroup = new RibbonPageGroup();
                // The group is added to the page before its container is built, and the container
                // registration casts the page's ribbon to XafRibbonControlV2, which throws
                // InvalidCastException for any other ribbon type.
                ribbonPage.Groups.Add(newGroup);
                newGroup.Name = groupName;
                actionContainer = new RibbonGroupActionControlContainer(actionCategory, newGroup);
                ((XafRibbonControlV2)ribbonPage.Ribbon).ActionContainers.Add(actionContainer);
            }

            // Without explicit text the group caption is the category itself.
            if (groupText == null)
            {
                groupText = actionCategory;
            }
            newGroup.Text = groupText;
            newGroup.AllowTextClipping = false;
            newGroup.ShowCaptionButton = false;
            newGroup.MergeOrder = mergeOrder;
            return actionContainer;
        }

        /// <summary>
        /// Changes only the caption of an existing group; the prefix can be changed to reach groups
        /// named by another rule. Returns false for a null page, a null group collection or no
        /// matching group.
        /// </summary>
        public static bool TryUpdateGroupCategory(this RibbonPage ribbonPage, string actionCategory, string text, string groupNamePrefix = "ribbonGroup")
        {

            if (ribbonPage?.Groups != null)
            {
                string groupName = groupNamePrefix + actionCategory;
                RibbonPageGroup newGroup = ribbonPage.Groups.GetGroupByName(groupName);
                if (newGroup != null)
                {
                    newGroup.Text = text;
                    return true;
                }
            }
            return false;
        }

        public static void InitReportRibbons(this WindowController controller, Type reportType)
        {
            // Registers two actions in the reporting category: one for the list view of reportType
            // and one for the ReportDelivery list view.
            controller
                .CreateOpenViewAction(
                    reportType,
                    new ActionDescriptor
                    {
                        Caption = "Reports (Administration)",
                        Category = TemplateFactory.REPORTING_ACTION_CATEGORY,
                        ImageName = "BO_Report",
                        ActionId = "OpenViewReportsReportingViewsAction"
                    }
                );

            // No ImageName is given here, so CreateOpenViewAction derives "BO_ReportDelivery" from
            // the view id "ReportDelivery_ListView".
            controller
                .CreateOpenViewAction(
                    typeof(VELTETOR.Enterprise.BusinessModelling.ReportDelivery),
                    new ActionDescriptor
                    {
                        Caption = "Report delivery",
                        Category = TemplateFactory.REPORTING_ACTION_CATEGORY,
                        ActionId = "OpenViewReportDeliveryReportingViewsAction"
                    }
                );
        }

        /// <summary>
        /// Marked obsolete with the error flag set, so any call to it fails to compile; it forwards
        /// to the descriptor overload without a caption.
        /// </summary>
        [Obsolete("Tato metoda je zastaralá a v další vezi ELRIVIO bude odstraněna. Použijte prosím raději její variantu CreateOpenViewAction(this DevExpress.ExpressApp.Controller owner, string viewId, ActionDescriptor actionDescriptor)", true)]
        public static OpenViewAction CreateOpenViewAction(this Controller owner, string viewId, string categoryId, string imageName, string actionId)
        {
            return CreateOpenViewAction(owner, viewId, new ActionDescriptor
            {
                Category = categoryId,
                ImageName = imageName,
                ActionId = actionId
            });
        }

        public static OpenViewAction CreateOpenViewAction(this Controller owner, Type type, ActionDescriptor actionDescriptor)
        {
            return CreateOpenViewAction(owner, CreateViewIdByType(type), actionDescriptor);
        }

        /// <summary>
        /// The descriptor and its ActionId are checked first; a null descriptor or a null or blank
        /// id throws before any action is created.
        /// </summary>
        public static OpenViewAction CreateOpenViewAction(this Controller owner, string viewId, ActionDescriptor actionDescriptor)
        {
            //validations
            ArgumentNullException.ThrowIfNull(actionDescriptor);
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(actionDescriptor.ActionId);

            OpenViewAction action = null;

            action = new OpenViewAction(owner, actionDescriptor.ActionId, actionDescriptor.Category, viewId);
            // Falls back to "BO_" plus the part of the view id before the first underscore, so
            // "Invoice_ListView" gives "BO_Invoice"; a view id without an underscore is used
            // whole.
            action.ImageName = string.IsNullOrWhiteSpace(actionDescriptor.ImageName) ? "BO_" + viewId.Split('_')[0] : actionDescriptor.ImageName;

            if (actionDescriptor.Caption != null)
            {
                action.Caption = actionDescriptor.Caption.Trim();
            }

            // The action is added to the owner before it is returned, so callers receive an
            // already registered action.
            owner.Actions.Add(action);

            return action;
        }

        public static OpenNavigationItemAction CreateOpenNavigationItemAction(this Controller owner, NavigationActionDescriptor actionDescriptor)
        {
            //validations
            ArgumentNullException.ThrowIfNull(actionDescriptor);
            ArgumentNullException.ThrowIfNull(actionDescriptor.NavigationItemRepresentation);
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(actionDescriptor.ActionId);

            OpenNavigationItemAction action = new OpenNavigationItemAction(owner, actionDescriptor.ActionId, actionDescriptor.Category, actionDescriptor.NavigationItemRepresentation, actionDescriptor.NavigationSearchType);
            // ViewObjectType is copied only when given, leaving the action's own value otherwise.
            if (actionDescriptor.ViewObjectType != null)
            {
                action.ViewObjectType = actionDescriptor.ViewObjectType;
            }
            // With a blank ImageName the default is "BO_" plus ViewObjectType.Name, so in that
            // case ViewObjectType must be set or this line throws NullReferenceException.
            action.ImageName = string.IsNullOrWhiteSpace(actionDescriptor.ImageName) ? "BO_" + actionDescriptor.ViewObjectType.Name : actionDescriptor.ImageName;

            if (actionDescriptor.Caption != null)
            {
                action.Caption = actionDescriptor.Caption.Trim();
            }

            owner.Actions.Add(action);

            return action;
        }

        /// <summary>
        /// Also a compile error when called; it passes a null image name, which the descriptor
        /// overload replaces with the "BO_" default.
        /// </summary>
        [Obsolete("Tato metoda je zastaralá a v další vezi ELRIVIO bude odstraněna. Použijte prosím raději její variantu CreateOpenViewAction(this DevExpress.ExpressApp.Controller owner, string viewId, ActionDescriptor actionDescriptor)", true)]
        public static OpenViewAction CreateOpenViewAction(this Controller owner, string viewId, string categoryId, string actionId)
        {
            return CreateOpenViewAction(owner, viewId, categoryId, null, actionId);
        }

        /// <summary>
        /// Obsolete without the error flag, so calls still compile with a warning; it reaches the
        /// Type-based descriptor overload through the five-argument variant below.
        /// </summary>
        [Obsolete("Tato metoda je zastaralá a v další vezi ELRIVIO bude odstraněna. Použijte prosím raději její variantu CreateOpenViewAction(this DevExpress.ExpressApp.Controller owner, Type type, ActionDescriptor actionDescriptor)")]
        public static OpenViewAction CreateOpenViewAction(this Controller owner, Type type, string categoryId, string actionId)
        {
            return CreateOpenViewAction(owner, type, categoryId, null, actionId);
        }

        [Obsolete("Tato metoda je zastaralá a v další vezi ELRIVIO bude odstraněna. Použijte prosím raději její variantu CreateOpenViewAction(this DevExpress.ExpressApp.Controller owner, Type type, ActionDescriptor actionDescriptor)")]
        public static OpenViewAction CreateOpenViewAction(this Controller owner, Type type, string categoryId, string imageName, string actionId)
        {
            return CreateOpenViewAction(owner, CreateViewIdByType(type), new ActionDescriptor
            {
                Category = categoryId,
                ImageName = imageName,
                ActionId = actionId
            });
        }

        /// <summary>
        /// Builds the default list view id of a type from its short name, so typeof(Invoice) gives
        /// "Invoice_ListView"; the namespace is not part of it.
        /// </summary>
        private static string CreateViewIdByType(Type type)
        {
            return type.Name + "_" + ViewType.ListView;
        }

        /// <summary>
        /// Throws InvalidOperationException with a localized message when no model view has this
        /// id. A view that is not an object view, or has no model class or type info, leaves the
        /// action unchanged; otherwise its type goes to PermissionHelper.SetActiveBySecurity.
        /// </summary>
        public static void SetActiveByTypeSecurity(this OpenViewAction action, string viewId)
        {
            //pokud je openViewAction nastavena na viewId instance, ktera neexistuje, tak metoda vyhodi vyjimku.
            if (action.Application.Model.Views.FirstOrDefault(x => x.Id == viewId) == null)
            {
                throw new InvalidOperationException(string.Format(
                    LocalizationResource.VELTETOR_ELRIVIO_RibbonExtension_SetActiveByTypeSecurity_ViewNotFound, viewId));
            }
            //view muze existovat, ale nemusí existovat typInfo (ten existuje pouze pokud existuje v xpo souboru, mohou v aplikacich existovat namespacy, ktere nepotrebujeme v xpo souborech)
            var view = action.Application.Model.Views[viewId] as IModelObjectView;

            //pokud je navázané modelclass existující, tak jej napojíme na daný akci
            if (view?.ModelClass != null && view.ModelClass.TypeInfo != null)
            {
                var type = view.ModelClass.TypeInfo.Type;
                // Type info without a CLR type is treated as an error rather than skipped.
                if (type == null)
                {
                    throw new ArgumentException("ViewObjectType is set as null !");
                }
                PermissionHelper.SetActiveBySecurity(action, type);
            }
        }

        public static void SetActiveByTypeSecurity(this IEnumerable<OpenViewAction> actions)
        {
            // An action's own ViewObjectType takes precedence; only actions without it are
            // resolved through their ViewId in the application model, which throws for an unknown
            // view id.
            foreach (var action in actions)
            {
                if (action.ViewObjectType != null) //tato veci je zavedena kvuli property viewobjecttype, ktera at tak je targetObjectType - povysime targetObjectType
                {
                    PermissionHelper.SetActiveBySecurity(action, action.ViewObjectType);
                }
                else
                {
                    action.SetActiveByTypeSecurity(action.ViewId);
                }
            }
        }
    }
}
