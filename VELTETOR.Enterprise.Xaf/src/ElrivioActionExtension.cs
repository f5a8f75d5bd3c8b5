/*
 * Fluent setters for the action builders. Each method writes one option onto the builder passed in
 * and returns that same builder typed as T, so a chain keeps the concrete builder type and can mix
 * the setters its interfaces allow. The generic constraint of each method decides which builders
 * may call it. Most setters store their value without checks; SetCategory, the id-based AddItem
 * overloads, SetStaticUrl and SetGetUrlDelegate validate their input and throw before changing the
 * builder. When two calls set the same option, the later call wins.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    public static class ElrivioActionExtension
    {
        #region General
        public static T SetCaption<T>(this T builder, string caption) where T : IBuildXafAction
        {
            builder.Caption = caption;
            return builder;
        }

        public static T SetCategory<T>(this T builder, string category) where T : IBuildXafAction
        {
            // A null, empty or whitespace category throws before the builder is touched, while
            // SetCaption accepts any caption, including null.
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(category, nameof(category));
            builder.Category = category;
            return builder;
        }

        public static T SetSelectionDependency<T>(this T builder, SelectionDependencyType selectionType) where T : IBuildXafAction
        {
            builder.SelectionDependencyType = selectionType;
            return builder;
        }

        /// <summary>
        /// Shorthands for SetSelectionDependency with RequireSingleObject and with
        /// RequireMultipleObjects; a later call to either replaces the earlier one.
        /// </summary>
        public static T SetSingleSelectionDependency<T>(this T builder) where T : IBuildXafAction
        {
            return builder.SetSelectionDependency(SelectionDependencyType.RequireSingleObject);
        }

        public static T SetMultipleSelectionDependency<T>(this T builder) where T : IBuildXafAction
        {
            return builder.SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects);
        }

        public static T WithoutWaitForm<T>(this T builder) where T : IGeneralActionOptionsOwner
        {
            builder.GeneralOptions.ShowWaitForm = false;
            return builder;
        }

        public static T SetConfirmationMessage<T>(this T builder, string confirmationMessage) where T : IBuildXafAction
        {
            builder.ConfirmationMessage = confirmationMessage;
            return builder;
        }

        public static T SetShortcut<T>(this T action, string shortcut) where T : IBuildXafAction
        {
            action.Shortcut = shortcut;
            return action;
        }

        public static T SetImageSize<T>(this T action, XafActionImageSize imageSize) where T : IGeneralActionOptionsOwner
        {
            action.GeneralOptions.ImageSize = imageSize;
            return action;
        }

        /// <summary>
        /// Only switches the ObjectSpaceMustBeSaved option off; no setter here switches it back on.
        /// </summary>
        public static T WithoutSavedObjectSpaceCriteria<T>(this T action) where T : IGeneralActionOptionsOwner
        {
            action.GeneralOptions.ObjectSpaceMustBeSaved = false;
            return action;
        }

        public static T SetNesting<T>(this T action, Nesting targetViewNesting) where T : IBuildXafAction
        {
            action.TargetViewNesting = targetViewNesting;
            return action;
        }

        public static T SetTargetObjectType<T>(this T action, Type objectType) where T : IBuildXafAction
        {
            action.TargetObjectType = objectType;
            return action;
        }
        #endregion General

        #region PopupActions
        public static T SetAcceptButtonCaption<T>(this T builder, string caption) where T : IBuildXafPopupWindowAction
        {
            builder.AcceptButtonCaption = caption;
            return builder;
        }

        public static T SetCancelButtonCaption<T>(this T builder, string caption) where T : IBuildXafPopupWindowAction
        {
            builder.CancelButtonCaption = caption;
            return builder;
        }

        /// <summary>
        /// Sets CommitModeWhenObjectSpaceWasModified, an option separate from the CommitMode set by
        /// SetObjectSpaceCommitMode, so both can be configured independently.
        /// </summary>
        public static T SetObjectSpaceCommitModeIfAlreadyModified<T>(this T builder, ObjectSpaceCommitMode mode) where T : IObjectSpaceActionOptionsOwner
        {
            builder.ObjectSpaceOptions.CommitModeWhenObjectSpaceWasModified = mode;
            return builder;
        }

        public static T SetTargetViewType<T>(this T builder, ViewType viewType) where T : IBuildXafAction
        {
            builder.TargetViewType = viewType;
            return builder;
        }

        public static T SetPaintStyle<T>(this T builder, ActionItemPaintStyle style) where T : IBuildXafAction
        {
            builder.PaintStyle = style;
            return builder;
        }

        public static T SetObjectSpaceType<T>(this T builder, ActionObjectSpaceType type) where T : IObjectSpaceActionOptionsOwner
        {
            builder.ObjectSpaceOptions.ObjectSpaceType = type;
            return builder;
        }

        /// <summary>
        /// Can only set RefreshObjectSpaceAfterExecution to true; there is no parameter to clear
        /// it.
        /// </summary>
        public static T SetObjectSpaceRefreshAfterExecution<T>(this T builder) where T : IBuildXafAction
        {
            builder.GeneralOptions.RefreshObjectSpaceAfterExecution = true;
            return builder;   
        }

        /// <summary>
        /// Without an argument it turns the UserMustHavePerson option on; pass false to turn it
        /// off.
        /// </summary>
        public static T SetCurrentUserWithPersonCriteria<T>(this T builde, bool value = true) where T : IBuildXafAction
        {
            builde.GeneralOptions.UserMustHavePerson = value;
            return builde;
        }

        public static T SetObjectSpaceCommitMode<T>(this T builder, ObjectSpaceCommitMode mode) where T : IObjectSpaceActionOptionsOwner
        {
            builder.ObjectSpaceOptions.CommitMode = mode;
            return builder;
        }

        public static T SetImageName<T>(this T builder, string imageName) where T : IBuildXafAction
        {
            builder.ImageName = imageName;
            return builder;
        }

        public static T SetTooltip<T>(this T builder, string tooltip) where T : IBuildXafAction
        {
            builder.ToolTip = tooltip;
            return builder;
        }

        /// <summary>
        /// Assigns localizedReason through the indexer of the Criteria value, with criteria as the
        /// key; neither string is checked for null or blank here.
        /// </summary>
        public static T SetCriteria<T>(this T builder, string criteria, string localizedReason) where T : IBuildXafAction
        {
            builder.GeneralOptions.Criteria.Value[criteria] = localizedReason;
            return builder;
        }

        public static T SetCriteriaMode<T>(this T builder, TargetObjectsCriteriaMode mode) where T : IBuildXafAction
        {
            builder.TargetObjectsCriteriaMode = mode;
            return builder;
        }
        #endregion

        #region SingleChocie actions
        public static T SetDefaultItemMode<T>(this T builder, DefaultItemMode mode) where T : IBuildXafSingleChoiceAction
        {
            builder.DefaultItemMode = mode;
            return builder;
        }

        public static T SetEmptyItemsBehavior<T>(this T builder, EmptyItemsBehavior behaviour) where T : IBuildXafSingleChoiceAction
        {
            builder.EmptyItemsBehavior = behaviour;
            return builder;
        }

        /// <summary>
        /// The count is stored without a range check, so zero or negative values reach the builder
        /// as given.
        /// </summary>
        public static T SetDropDownRowsMaxCount<T>(this T builder, int dropDownCount) where T : IBuildXafSingleChoiceAction
        {
            builder.DropDownRowsMaxCount = dropDownCount;
            return builder;
        }

        /// <summary>
        /// Also forces ImageMode to UseActionImage, so a later SetImageMode call overrides that
        /// part while ShowImageOnlyForSelectedItem stays true.
        /// </summary>
        public static T ShowImageOnlyForSelectedItem<T>(this T builder) where T : IBuildXafSingleChoiceAction
        {
            builder.ShowImageOnlyForSelectedItem = true;
            builder.ImageMode = ImageMode.UseActionImage;
            return builder;
        }

        public static T SetImageMode<T>(this T builder, ImageMode mode) where T : IBuildXafSingleChoiceAction
        {
            builder.ImageMode = mode;
            return builder;
        }

        public static T SetItemType<T>(this T builder, SingleChoiceActionItemType type) where T : IBuildXafSingleChoiceAction
        {
            builder.ItemType = type;
            return builder;
        }

        /// <summary>
        /// Same as SetItemType(ItemIsOperation); whichever of the two runs last decides ItemType.
        /// </summary>
        public static T WithoutCurrentSelection<T>(this T builder) where T : IBuildXafSingleChoiceAction
        {
            builder.ItemType = SingleChoiceActionItemType.ItemIsOperation;
            return builder;
        }

        public static T ShowItemsOnClick<T>(this T builder) where T : IBuildXafSingleChoiceAction
        {
            builder.ShowItemsOnClick = true;
            return builder;
        }

        /// <summary>
        /// The id must be non-empty; the caption falls back to the id when null, and ImageName is
        /// set only when an image name is given. Example: AddItem("Export") adds an item with id
        /// and caption "Export", no data, not selected and not starting a group.
        /// </summary>
        public static T AddItem<T>(this T builder, string id, string caption = null, object data = null, bool select = false, string imageName = null, bool beginGroup = false) where T : IBuildXafSingleChoiceAction
        {
            ElrivioArgumentException.ThrowIfNullOrEmpty(id, nameof(id));

            caption ??= id;
            ChoiceActionItem item = new ChoiceActionItem(id, caption, data) { BeginGroup = beginGroup };
            if (imageName != null)
                item.ImageName = imageName;
            builder.AddItem(item, select);

            return builder;
        }

        /// <summary>
        /// Same as the overload above, but hands back the created item through item so the caller
        /// can keep a reference to it.
        /// </summary>
        public static T AddItem<T>(this T builder, out ChoiceActionItem item, string id, string caption = null, object data = null, bool select = false, string imageName = null, bool beginGroup = false) where T : IBuildXafSingleChoiceAction
        {
            ElrivioArgumentException.ThrowIfNullOrEmpty(id, nameof(id));

            caption ??= id;
            item = new ChoiceActionItem(id, caption, data) { BeginGroup = beginGroup };
            if (imageName != null)
                item.ImageName = imageName;
            builder.AddItem(item, select);

            return builder;
        }

        /// <summary>
        /// Starts from an empty ChoiceActionItem and lets options fill it in; unlike the id-based
        /// overloads, it does not check the item's id.
        /// </summary>
        public static T AddItem<T>(this T builder, Action<ChoiceActionItem> options, bool select = false) where T : IBuildXafSingleChoiceAction
        {
            ElrivioArgumentException.ThrowIfNull(options, nameof(options));

            ChoiceActionItem item = new ChoiceActionItem();
            options(item);
            builder.AddItem(item, select);

            return builder;
        }
        #endregion

        #region HyperlinkActions
        /// <summary>
        /// A null url throws first, and a string that IsValidUrl rejects throws
        /// InvalidOperationException; in both cases StaticUrl keeps its previous value.
        /// </summary>
        public static T SetStaticUrl<T>(this T builder, string url) where T : IBuildXafHyperLinkAction
        {
            ElrivioArgumentException.ThrowIfNull(url, nameof(url));

            if (!url.IsValidUrl())
                throw new InvalidOperationException($"String '{url}' is not valid URL!");

            builder.StaticUrl = url;
            return builder;
        }

        /// <summary>
        /// Stores the delegate without calling it, so the URL is only computed when GetUrlFunction
        /// is later invoked; null is the only value rejected.
        /// </summary>
        public static T SetGetUrlDelegate<T>(this T builder, Func<string> getUrlDelegate) where T : IBuildXafHyperLinkAction
        {
            ElrivioArgumentException.ThrowIfNull(getUrlDelegate, nameof(getUrlDelegate));
            builder.GetUrlFunction = getUrlDelegate;
            return builder;
        }
        #endregion
    }
}
