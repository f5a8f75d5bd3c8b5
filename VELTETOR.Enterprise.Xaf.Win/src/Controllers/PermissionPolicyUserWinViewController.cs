/*
 * A WinForms view controller for user objects that adds four actions: linking and unlinking users
 * as favorites of the master object behind a nested list, and changing the language or regional
 * format of all selected users at once. On activation it inspects the list view's property
 * collection source to decide whether link and unlink apply, and the master-changed handler then
 * limits them to the favorite management detail view. Bulk edits and unlinking write through a
 * nested object space that is committed before the view's own ObjectSpace. Deactivation detaches
 * the master-changed handler that activation attaches.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public class PermissionPolicyUserWinViewController : ElrivioWinViewController
    {
        /// <summary>
        /// Cached the first time a favorite-users list activates this controller and reused on
        /// later activations; it is used only to reach the MultiEdit action.
        /// </summary>
        private GeneralListViewController _generalListViewController;

        /// <summary>
        /// Initializes the controller
        /// </summary>
        public PermissionPolicyUserWinViewController() : base() => TargetObjectType = typeof(PermissionPolicyUser);

        /// <summary>
        /// An action that links a user to the favorite.
        /// </summary>
        /// <value>An action of the <see cref="ElrivioPopupWindowAction"/> type.</value>
        public ElrivioPopupWindowAction LinkFavoriteUserAction { get; set; }

        /// <summary>
        /// An action that unlinks a user from the favorite.
        /// </summary>
        /// <value>An action of the <see cref="ElrivioSimpleAction"/> type.</value>
        public ElrivioSimpleAction UnlinkFavoriteUserAction { get; set; }

        /// <summary>
        /// The action that allows you to change the language of the selected users.
        /// </summary>
        /// <value>An action of the <see cref="ElrivioSingleChoiceAction"/> type.</value>
        public ElrivioSingleChoiceAction ChangeUserLanguageAction { get; set; }

        /// <summary>
        /// The action that allows you to change the region of the selected users.
        /// </summary>
        /// <value>An action of the <see cref="ElrivioSingleChoiceAction"/> type.</value>
        public ElrivioSingleChoiceAction ChangeUserRegionalFormatAction { get; set; }

        /// <inheritdoc/>
        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            // The popup lets the user pick users to link, and it appears only in nested list
            // views. After execution the object space is refreshed so that the nested list shows
            // the new links.
            LinkFavoriteUserAction = factory.CreatePopupWindowAction("LinkFavoriteUserAction", SecurityMode.ObjectChangeAction)
                                            .SetCaption("Link")
                                            .SetCategory("Link")
                                            .SetImageName("Action_LinkUnlink_Link")
                                            .SetTargetViewType(ViewType.ListView)
                                            .SetNesting(Nesting.Nested)
                                            .OnCreatePopupWindow(LinkFavoriteUserActionOnCreatePopupWindow)
                                            .OnExecute(LinkFavoriteUserActionOnExecute)
                                            .SetObjectSpaceRefreshAfterExecution()
                                            .Build();

            // Needs at least one selected row. The confirmation in OnExecuting runs before
            // OnExecute and can cancel it.
            UnlinkFavoriteUserAction = factory.CreateSimpleAction("UnlinkFavoriteUserAction", SecurityMode.ObjectChangeAction)
                                              .SetCaption("Unlink")
                                              .SetCategory("Link")
                                              .SetImageName("Action_LinkUnlink_Unlink")
                                              .SetMultipleSelectionDependency()
                                              .SetTargetViewType(ViewType.ListView)
                                              .SetNesting(Nesting.Nested)
                                              .OnExecuting(UnlinkFavoriteUserActionOnExecuting)
                                              .OnExecute(UnlinkFavoriteUserActionOnExecute)
                                              .SetObjectSpaceRefreshAfterExecution()
                                              .Build();

            // When the action has no items it is deactivated rather than shown with an empty list.
            // OnActivated passes the action to the main window controller's language handler.
            ChangeUserLanguageAction = factory.CreateSingleChoiceAction("ChangeUserLanguageAction", SecurityMode.ObjectChangeAction)
                                              .SetCategory("Tools")
                                              .SetMultipleSelectionDependency()
                                              .SetImageName("Action_Language")
                                              .ShowItemsOnClick()
                                              .WithoutCurrentSelection()
                                              .SetObjectSpaceRefreshAfterExecution()
                                              .SetEmptyItemsBehavior(DevExpress.ExpressApp.Actions.EmptyItemsBehavior.Deactivate)
                                              .OnExecuting(ChangeUserLanguageActionOnExecuting)
                                              .OnExecute(ChangeUserLanguageActionActionOnExecute)
                                              .Build();

            ChangeUserRegionalFormatAction = factory.CreateSingleChoiceAction("ChangeUserRegionalFormatAction", SecurityMode.ObjectChangeAction)
                                                    .SetCategory("Tools")
                                                    .SetMultipleSelectionDependency()
                                                    .SetImageName("Action_RegionalFormat")
                                                    .ShowItemsOnClick()
                                                    .WithoutCurrentSelection()
                                                    .SetObjectSpaceRefreshAfterExecution()
                                                    .SetEmptyItemsBehavior(DevExpress.ExpressApp.Actions.EmptyItemsBehavior.Deactivate)
                                                    .OnExecuting(ChangeUserRegionActionOnExecuting)
                                                    .OnExecute(ChangeUserRegionActionOnExecute)
                                                    .Build();
        }

        private void ChangeUserLanguageActionActionOnExecute(SingleChoiceExecuteContext context)
        {
            // The item's Data is turned into a string and read as a language code. If Data is
            // null, or its text is empty or whitespace, the exception below is thrown and no user
            // is changed.
            object? dataValue = context.GetSelectedItem().Data;
            string elrivioLanguageCode = dataValue?.ToString();

            if (string.IsNullOrWhiteSpace(elrivioLanguageCode))
            {
                throw new InvalidOperationException("Selected choice action item has no data!");
            }
            else
            {
                ElrivioLanguage elrivioLanguage = ElrivioLanguageExtension.FromCode(elrivioLanguageCode);

                // The selected users are loaded into the nested space and edited there. Its commit
                // comes first, and then ObjectSpace is committed. Committing only the nested space
                // would leave the outer ObjectSpace uncommitted.
                using (IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
                {
                    foreach (PermissionPolicyUser user in GetSelectedObjects<PermissionPolicyUser>(nestedObjectSpace))
                    {
                        user.Language = elrivioLanguage;
                    }

                    nestedObjectSpace.CommitChanges();
                }

                ObjectSpace.CommitChanges();
            }

        }

        /// <summary>
        /// Cancels unless the answer is Yes. The format fills {0} with the caption of the chosen
        /// region and {1} with a newline. Unlike the language prompt, it does not lowercase the
        /// caption.
        /// </summary>
        private void ChangeUserRegionActionOnExecuting(SingleChoiceExecutingContext context) =>
                context.Cancel = XtraMessageBox.Show(string.Format(LocalizationResource.TheSelectedUsersWillHaveTheirRegionSetTo0ForTheChangeToTakeEffectTheUsersMustSignOutOfTheApplicationAndSignInAgain11WouldYouLikeToContinue, ChangeUserRegionalFormatAction.SelectedItem.Caption, Environment.NewLine),
                                                        CaptionHelper.GetActionCaption(ChangeUserRegionalFormatAction.Id),
                                                        System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.None) != System.Windows.Forms.DialogResult.Yes;

        private void ChangeUserRegionActionOnExecute(SingleChoiceExecuteContext context)
        {
            // The selected item's Data is read directly as the regional format value, with no text
            // parsing as in the language action.
            ElrivioRegionalFormat regionalFormat = context.GetSelectedItemData<ElrivioRegionalFormat>();

            // Same nested-then-outer commit order as the language change.
            using (IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
            {
                foreach (PermissionPolicyUser user in GetSelectedObjects<PermissionPolicyUser>(nestedObjectSpace))
                {
                    user.RegionalFormat = regionalFormat;
                }

                nestedObjectSpace.CommitChanges();
            }

            ObjectSpace.CommitChanges();
        }

        /// <summary>
        /// Cancels unless the answer is Yes. The chosen language caption is lowercased before it is
        /// inserted as {0}, and {1} is a newline.
        /// </summary>
        private void ChangeUserLanguageActionOnExecuting(SingleChoiceExecutingContext context) => context.Cancel = XtraMessageBox.Show(string.Format(LocalizationResource.TheSelectedUsersWillHaveTheirLanguageSetTo0ForTheChangeToTakeEffectTheUsersMustSignOutOfTheApplicationAndSignInAgain11WouldYouLikeToContinue, ChangeUserLanguageAction.SelectedItem.Caption.ToLowerInvariant(), Environment.NewLine),
                                                                    CaptionHelper.GetActionCaption(ChangeUserLanguageAction.Id),
                                                                    System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.None) != System.Windows.Forms.DialogResult.Yes;



        /// <inheritdoc/>
        protected override void OnActivated()
        {
            base.OnActivated();
            // Both choice actions are passed to the main window controller on each activation,
            // together with the type of each action.
            GeneralWinMainWindowController.HandleLanguageActionOnActivated(ElrivioApplication, ChangeUserLanguageAction, LanguageXafActionType.ChangeUserLanguageAction);
            GeneralWinMainWindowController.HandleRegionalFormatActionOnActivated(ElrivioApplication, ChangeUserRegionalFormatAction, RegionalFormatXafActionType.ChangeUserRegionalFormatAction);
            // The link and unlink checks below run only in list views whose collection source is a
            // PropertyCollectionSource. In any other view they keep whatever Active state they
            // already had.
            if (IsListView(out var listView))
            {
                if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
                {
                    // All three must hold: the master type is known, it implements
                    // IFavoriteObject, and the collection is the favorite-users member. For
                    // example, a different collection of the same favorite master takes the else
                    // branch, and both actions are hidden.
                    if ((propertyCollectionSource.MasterObjectType != null) && typeof(IFavoriteObject).IsAssignableFrom(propertyCollectionSource.MasterObjectType)
                        && (propertyCollectionSource.MemberInfo.Name == DashboardData.FavoriteForUsersPropertyName))
                    {
                        if (_generalListViewController == null)
                        {
                            _generalListViewController = Frame.GetController<GeneralListViewController>();
                        }

                        // Multi-edit is switched off under its own key while this favorite-users
                        // list is shown.
                        _generalListViewController.MultiEditAction.Active["Favorite management view does not support MultiEdit"] = false;
                        // Removed again in OnDeactivated, so reactivation does not stack handlers.
                        propertyCollectionSource.MasterObjectChanged += PropertyCollectionSource_MasterObjectChanged;
                        LinkFavoriteUserAction.Active["Master object is not empty"] = propertyCollectionSource.MasterObject != null;
                        UnlinkFavoriteUserAction.Active["Master object is not empty"] = propertyCollectionSource.MasterObject != null;
                        // Called once now so that the management-view check also applies to the
                        // current master, not only to later master changes.
                        PropertyCollectionSource_MasterObjectChanged(propertyCollectionSource, EventArgs.Empty);
                    }
                    else
                    {
                        // Each Active entry is a named reason. An action is shown only while all
                        // of its reasons are true, so this key alone is enough to hide it.
                        LinkFavoriteUserAction.Active["Only for FavoriteForUsers member"] = false;
                        UnlinkFavoriteUserAction.Active["Only for FavoriteForUsers member"] = false;
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            if (IsListView(out var listView))
            {
                if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
                {
                    propertyCollectionSource.MasterObjectChanged -= PropertyCollectionSource_MasterObjectChanged;
                }
            }

            base.OnDeactivated();
        }

        private void PropertyCollectionSource_MasterObjectChanged(object sender, EventArgs e)
        {
            PropertyCollectionSource propertyCollectionSource = (PropertyCollectionSource)sender;
            // Only a master object that implements IElrivioObject can be checked for the management
            // view. Any other master, including null, hides both actions.
            if (propertyCollectionSource.MasterObject is IElrivioObject elrivioMasterObject)
            {
                // Reset to true here because an earlier master may have set this key to false.
                LinkFavoriteUserAction.Active["Master object is not empty"] = true;
                UnlinkFavoriteUserAction.Active["Master object is not empty"] = true;

                // Holds only when the master's session is a unit of work whose object space is
                // owned by a list view, and that list view's edit view is a detail view with the
                // id "<type name>_FavoriteManagement_DetailView". For a type info named Dashboard,
                // the id must be "Dashboard_FavoriteManagement_DetailView".
                bool isManagementView = elrivioMasterObject.ElrivioSession.IsUnitOfWork(out var unitOfWork) && unitOfWork.ObjectSpace != null
                                        && unitOfWork.ObjectSpace.Owner is ListView nestedListView
                                        && nestedListView.EditView is DetailView detailView
                                        && detailView.Id == detailView.ObjectTypeInfo?.Name + "_FavoriteManagement_DetailView";

                LinkFavoriteUserAction.Active["Favorite management view"] = isManagementView;
                UnlinkFavoriteUserAction.Active["Favorite management view"] = isManagementView;
            }
            else
            {
                LinkFavoriteUserAction.Active["Master object is not empty"] = false;
                UnlinkFavoriteUserAction.Active["Master object is not empty"] = false;
                // The management key is reset to true so that a value left from an earlier master
                // does not linger. The "Master object is not empty" key set just above is what
                // keeps both actions hidden.
                LinkFavoriteUserAction.Active["Favorite management view"] = true;
                UnlinkFavoriteUserAction.Active["Favorite management view"] = true;
            }
        }

        private void LinkFavoriteUserActionOnCreatePopupWindow(PopupWindowCreateContext context)
        {
            // The lookup list is built in the popup's own object space, so the users it shows
            // belong to that space.
            var collectionSource = Application.CreateCollectionSource(context.ObjectSpace, typeof(PermissionPolicyUser), "PermissionPolicyUser_LookupListView");
            context.ObjectToShow = Application.CreateListView("PermissionPolicyUser_LookupListView", collectionSource, true);
        }

        private void LinkFavoriteUserActionOnExecute(PopupWindowExecuteContext context)
        {
            // If the popup's view is not a list view, or has no selection, nothing happens.
            if ((context.PopupWindowView is ListView listView) && (listView.SelectedObjects != null) && (listView.SelectedObjects.Count > 0))
            {
                // The master favorite is loaded into the popup's object space, the same space as
                // the chosen users.
                var favoriteObject = GetMasterFavoriteObject(context.ObjectSpace);

                if (favoriteObject != null)
                {
                    var userObjects = listView.GetSelectedObjects().OfType<PermissionPolicyUser>().ToArray();
                    var participantObjects = GetSelectedObjects<IFavoriteObject>(context.ObjectSpace).ToArray();

                    foreach (PermissionPolicyUser userObject in userObjects)
                    {
                        // Each chosen user is linked by id to the favorite, which is identified by
                        // its business model type and Guid. The true flag links; the unlink path
                        // passes false.
                        FavoriteObjectManager.UpdateFavorite(context.ObjectSpace.ElrivioSession, favoriteObject.ToBusinessModelType(), favoriteObject.Guid, true, userObject.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Unlinking goes ahead only when the shared confirmation helper returns Yes. Any other
        /// answer cancels the action.
        /// </summary>
        private void UnlinkFavoriteUserActionOnExecuting(SimpleExecutingContext context) =>
            context.Cancel = XafConfirmationHelper.AskConfirmationToUnlinkSelectedObjects(this) != GeneralDialogResult.Yes;

        private void UnlinkFavoriteUserActionOnExecute(SimpleExecuteContext context)
        {
            using (IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
            {
                // Both the master favorite and the selected users are loaded into the nested
                // space, so the updates below work on one set of objects.
                var favoriteObject = GetMasterFavoriteObject(nestedObjectSpace);
                var userObjects = context.GetSelectedObjects<PermissionPolicyUser>(nestedObjectSpace).ToArray();

                foreach (PermissionPolicyUser userObject in userObjects)
                {
                    FavoriteObjectManager.UpdateFavorite(nestedObjectSpace.ElrivioSession, favoriteObject.ToBusinessModelType(), favoriteObject.Guid, false, userObject.Id);
                }

                // The nested space is committed before the outer ObjectSpace, as in the bulk
                // language and region changes.
                nestedObjectSpace.CommitChanges();
            }

            ObjectSpace.CommitChanges();
        }

        private IFavoriteObject GetMasterFavoriteObject(IElrivioObjectSpace? objectSpace = null)
        {
            // With no argument, or null, the view's own ObjectSpace is used.
            objectSpace ??= ObjectSpace;
            // Finds the master through the nested list view and casts it to IFavoriteObject, which
            // gives null if it does not implement the interface. GetObject then returns that
            // master's instance in the given object space, so callers can use it with objects from
            // that space.
            return objectSpace.GetObject<IFavoriteObject>(View.FindMasterObjectFromNestedListView() as IFavoriteObject);
        }
    }
}
