/*
 * Base class for controllers that drive a list view's stored views, data sets and favorites
 * through one single-choice action. Each instance holds the action, the owning view controller and
 * the list view. The owning controller calls ExecuteOnCreated, ExecuteOnActivated and
 * ExecuteOnDeactivated so that the favorite-change subscription is added and removed in pairs and
 * subclasses get their hooks. Subclasses rebuild the action's items in ReloadActionItems. Static
 * helpers build the nested choice items, open modal dialogs, find stored views under the current
 * user's visibility rules, show validation and error alerts, and resolve editor types from stored
 * type names through a cached map. They also run the favorites editor, which commits changes and
 * then reloads the items.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Validation.Results;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Exceptions;
using System;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Code.StoredObjects
{
    /// <summary>
    /// Subclasses supply how items are rebuilt and which shortcut opens the management view. The
    /// static members are shared by every controller that uses stored objects.
    /// </summary>
    public abstract class StoredObjectControllerHandler
    {
        /// <summary>
        /// These ids are assigned to choice items by the Add*Action helpers. SAVE_AS_ACTION_ID is
        /// also used as an image name for the top-level save item.
        /// </summary>
        public const string DEFAULT_VIEW_ACTION_ID = "Action_DefaultView";
        public const string SAVE_CURRENT_VIEW_ACTION_ID = "Action_SaveCurrentFilter";
        public const string NEW_DATASET_ACTION_ID = "Action_NewDataSet";
        public const string MANAGE_ACTION_ID = "Action_ManageStoredFilters";
        public const string SAVE_AS_ACTION_ID = "Action_Save";
        public const string FAVORITE_ACTION_ID = "Action_Favorite";


        /// <summary>
        /// Called with the list view's session whenever the favorite controller reports a change,
        /// so the action's items can show the new favorite state.
        /// </summary>
        protected abstract void ReloadActionItems(IElrivioSession session);

        /// <summary>
        /// Used only by ManageObjects to build the view that opens for managing stored objects.
        /// </summary>
        protected abstract ViewShortcut CreateShortcut();


        protected SingleChoiceAction StoredXafAction { get; }
        protected ElrivioViewController ViewController { get; }
        /// <summary>
        /// Settable so a subclass can switch to another list view. The favorite handler tolerates
        /// it being null.
        /// </summary>
        protected ListView ListView { get; set; }
        /// <summary>
        /// Null when the list view's editor is not an ElrivioGridListEditor, so subclasses must
        /// check it before use.
        /// </summary>
        protected ElrivioGridListEditor GridListEditor { get; }
        /// <summary>
        /// Null when the frame has no controller that implements the interface. Activation and
        /// deactivation then skip the favorite subscription.
        /// </summary>
        protected IFavoriteObjectViewController FavoriteViewController { get; }


        /// <summary>
        /// All three arguments are required. viewController.Frame must already be set, because the
        /// favorite controller is looked up on it here.
        /// </summary>
        public StoredObjectControllerHandler(SingleChoiceAction storedAction, ElrivioViewController viewController, ListView listView)
        {
            ElrivioArgumentException.ThrowIfNull(storedAction, nameof(storedAction));
            ElrivioArgumentException.ThrowIfNull(listView, nameof(listView));
            ElrivioArgumentException.ThrowIfNull(viewController, nameof(viewController));

            StoredXafAction = storedAction;
            ViewController = viewController;
            ListView = listView;

            FavoriteViewController = viewController.Frame.GetController<IFavoriteObjectViewController>();

            GridListEditor = listView.Editor as ElrivioGridListEditor;
        }

        /// <summary>
        /// Pair each call with ExecuteOnDeactivated. Two activations without a deactivation would
        /// subscribe twice, and every favorite change would then reload the items twice.
        /// </summary>
        public void ExecuteOnActivated()
        {
            if (FavoriteViewController != null)
            {
                FavoriteViewController.FavoriteObjectChanged += FavoriteController_FavoriteObjectChanged;
            }

            ExecuteOnActivatedCore();
        }

        public void ExecuteOnCreated()
        {
            ExecuteOnCreatedCore();
        }

        /// <summary>
        /// Unsubscribes before the subclass hook, so no reload can be triggered while the subclass
        /// tears down.
        /// </summary>
        public void ExecuteOnDeactivated()
        {
            if (FavoriteViewController != null)
            {
                FavoriteViewController.FavoriteObjectChanged -= FavoriteController_FavoriteObjectChanged;
            }

            ExecuteOnDeactivatedCore();
        }

        /// <summary>
        /// Empty by default. Subclasses override only the lifecycle steps they need.
        /// </summary>
        protected virtual void ExecuteOnActivatedCore() { }

        protected virtual void ExecuteOnCreatedCore() { }

        protected virtual void ExecuteOnDeactivatedCore() { }


        /// <summary>
        /// Rebuilds the action items whenever favorites change. This only happens if the list view
        /// has an Elrivio object space.
        /// </summary>
        private void FavoriteController_FavoriteObjectChanged(object sender, EventArgs e)
        {
            // A null ListView or a non-Elrivio object space skips the reload silently.
            if ((ListView?.ObjectSpace as IElrivioObjectSpace) is IElrivioObjectSpace elrivioObjectSpace)
            {
                ReloadActionItems(elrivioObjectSpace.ElrivioSession);
            }
        }


        /// <summary>
        /// Opens the view that the subclass's shortcut describes. ShowViewSource ties the new view
        /// to the given frame and to the stored action, so the view strategy can position and own
        /// it.
        /// </summary>
        public void ManageObjects(XafApplication application, Frame frame)
        {
            ViewShortcut viewShortcut = CreateShortcut();
            ShowViewParameters showViewParameters = new ShowViewParameters();
            showViewParameters.CreatedView = application.ProcessShortcut(viewShortcut);
            application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(frame, StoredXafAction));
        }

        /// <summary>
        /// Finds the stored view whose Guid equals id, or throws a user-facing exception with code
        /// 1001 when none is found or the user may not see it. The session must implement
        /// ICurrentUserProvider; otherwise the casts throw.
        /// </summary>
        public static StoredView ThrowExceptionIfCantApplyStoredObject(IElrivioSession session, Guid id)
        {
            CriteriaOperator visibilityCriteria = ElrivioVisibilityHelper.ComposeCriteriaForCurrentUser((ICurrentUserProvider)session);
            CriteriaOperator currentCriteria = new BinaryOperator(nameof(StoredView.Guid), id);
            IElrivioSecurityUser currentUser = ((ICurrentUserProvider)session).GetCurrentUserFromSecurity();
            // Users whose account type is Admin or higher search by Guid alone. Everyone else also
            // needs the visibility criteria, so a view hidden from them is reported the same way
            // as a missing one.
            CriteriaOperator totalCriteria = (currentUser != null && currentUser.AccountType >= SecurityAccountType.Admin) ? currentCriteria : CriteriaOperator.And(currentCriteria, visibilityCriteria);

            StoredView storedView = SessionExtension.FindObject<StoredView>(session, totalCriteria);

            if (storedView == null)
            {
                throw VELTETOR.Utils.Exceptions.ResponsibleActorException.User(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjects_StoredObjectControllerHandler_ThrowExceptionIfCantApplyStoredObject_No_Permissions, null, 1001);
            }

            return storedView;
        }

        /// <summary>
        /// Adds a top-level save item with two children, "as new" and "replace", and returns the
        /// top-level item so callers can enable or hide it.
        /// </summary>
        public static ChoiceActionItem AddSaveAction(SingleChoiceAction action)
        {
            string saveCaption = LocalizationResource.Stored_Save_Action;
            string saveAsNewCaption = LocalizationResource.AsNew;
            string overrideCaption = LocalizationResource.Replace;

            ChoiceActionItem saveAction = new ChoiceActionItem(SAVE_CURRENT_VIEW_ACTION_ID, saveCaption, null) { ImageName = SAVE_AS_ACTION_ID };
            // This child has the same id as its parent, so a handler cannot tell them apart by id
            // alone. The "replace" child uses SAVE_AS_ACTION_ID instead.
            ChoiceActionItem saveAsNewAction = new ChoiceActionItem(SAVE_CURRENT_VIEW_ACTION_ID, saveAsNewCaption, null) { ImageName = "Action_New" };
            ChoiceActionItem saveOverrideAction = new ChoiceActionItem(SAVE_AS_ACTION_ID, overrideCaption, null) { ImageName = action.ImageName };

            saveAction.Items.Add(saveAsNewAction);
            saveAction.Items.Add(saveOverrideAction);
            action.Items.Add(saveAction);

            return saveAction;
        }

        /// <summary>
        /// Adds a single, childless item for creating a data set and returns it.
        /// </summary>
        public static ChoiceActionItem AddBuildDataSetAction(SingleChoiceAction action)
        {
            string dataSetCaption = LocalizationResource.NewDataSet;

            ChoiceActionItem dataSetAction = new ChoiceActionItem(NEW_DATASET_ACTION_ID, dataSetCaption, null) { ImageName = "Enum_StoredViewType_DataSet" };
            action.Items.Add(dataSetAction);

            return dataSetAction;
        }

        /// <summary>
        /// Adds a favorites item with two children. The first child shares FAVORITE_ACTION_ID with
        /// its parent. The second carries MANAGE_ACTION_ID, the caller's caption and the action's
        /// image. The parent is returned.
        /// </summary>
        public static ChoiceActionItem AddFavoriteAction(SingleChoiceAction action, string manageCaption)
        {
            string markCurrentCaption = LocalizationResource.ManageFavorites;
            string unmarkCurrentCaption = LocalizationResource.CurrentView;
            string imageName = "General_Star";

            ChoiceActionItem markCurrentAction = new ChoiceActionItem(FAVORITE_ACTION_ID, markCurrentCaption, null) { ImageName = imageName };
            ChoiceActionItem unmarkCurrentAction = new ChoiceActionItem(FAVORITE_ACTION_ID, unmarkCurrentCaption, null) { ImageName = imageName };
            ChoiceActionItem allAction = new ChoiceActionItem(MANAGE_ACTION_ID, manageCaption, null) { ImageName = action.ImageName };

            markCurrentAction.Items.Add(unmarkCurrentAction);
            markCurrentAction.Items.Add(allAction);
            action.Items.Add(markCurrentAction);

            return markCurrentAction;
        }

        /// <summary>
        /// Makes the action open listView in a new modal popup. A DialogController is added whose
        /// accept commits the view's object space and then runs acceptingHandler. Cancel rolls back
        /// only when rollbackOnCancel is true.
        /// </summary>
        public static void SetupSingleChoiceExecuteArgs(XafApplication application, SingleChoiceActionExecuteEventArgs args, View listView, EventHandler<DialogControllerAcceptingEventArgs> acceptingHandler, bool rollbackOnCancel = true)
        {
            args.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
            args.ShowViewParameters.Context = TemplateContext.PopupWindow;
            args.ShowViewParameters.CreateAllControllers = true;
            // All controllers are created for the popup, so the view behaves like a normal list
            // view inside the dialog.
            args.ShowViewParameters.CreatedView = listView;

            DialogController dc = application.CreateController<DialogController>();
            dc.SaveOnAccept = true;
            if (rollbackOnCancel)
            {
                // The same static handler is attached to every dialog. It rolls back whatever
                // object space the cancelled dialog's view uses.
                dc.Cancelling += Dc_Cancelling;
            }
            dc.Accepting += acceptingHandler;
            dc.Disposed += DialogDisposed;
            args.ShowViewParameters.Controllers.Add(dc);

            // Runs when the dialog controller is disposed and detaches every handler attached
            // above, including itself, so the controller no longer references the caller's
            // handler. It reads the same captured rollbackOnCancel value, so only a subscribed
            // Cancelling handler is removed.
            void DialogDisposed(object sender, EventArgs e)
            {
                if (rollbackOnCancel)
                {
                    dc.Cancelling -= Dc_Cancelling;
                }
                dc.Accepting -= acceptingHandler;
                dc.Disposed -= DialogDisposed;
            }
        }

        /// <summary>
        /// Shows nothing on Success. Otherwise it shows one alert with a "more information" button
        /// that opens the full plain-text result in a message box.
        /// </summary>
        internal static void ShowValidationResult(XafApplication application, ApplicationValidationResult result, Type storedObjectType)
        {
            if (result.Result != ValidationResult.Success)
            {
                string alertCaption = null;
                string typeName = null;
                string errorText = result.ToPlainText();

                alertCaption = LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_StoredListView_Errors;
                typeName = StoredViewObjectHelper.STORED_VIEW_CAPTION;

                ElrivioAlertButton buttonMoreInfo = new ElrivioAlertButton(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_MoreInformation, "Alert_Info", () => IndependentMessageBox.Show(application, errorText, alertCaption));

                // Fatal results get the fatal caption and an error image. Any other non-success
                // result gets the warning caption and image.
                string moreCaption = result.Result == ValidationResult.Fatal ?
                    string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_View_Fatal_Errors, typeName) :
                    string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_View_Errors, typeName);
                ElrivioAlertInfo alert = new ElrivioAlertInfo(alertCaption, moreCaption);
                alert.Buttons.Add(buttonMoreInfo);
                alert.ImageName = result.Result == ValidationResult.Fatal ? "ErrorReporter_Error" : "ErrorReporter_Warning";

                application.ShowAlert(alert);
            }
        }

        /// <summary>
        /// Always shows an error alert using the fatal caption with the data-set type name. The
        /// button reveals only ex.Message, not the stack trace.
        /// </summary>
        public static void ShowErrorForStoredDataSet(XafApplication application, StoredViewData data, Exception ex)
        {
            string alertCaption = null;
            string typeName = null;
            string errorText = ex.Message;

            alertCaption = LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_StoredFilter_Errors;
            typeName = StoredViewObjectHelper.STORED_DATASET_CAPTION;

            ElrivioAlertButton buttonMoreInfo = new ElrivioAlertButton(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_MoreInformation, "Alert_Info", () => IndependentMessageBox.Show(application, errorText, alertCaption));

            string moreCaption = string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_View_Fatal_Errors, typeName);
            ElrivioAlertInfo alert = ElrivioAlertInfo.CreateError(alertCaption, moreCaption);
            alert.Buttons.Add(buttonMoreInfo);

            application.ShowAlert(alert);
        }

        /// <summary>
        /// Maps each editor type's full name to its Type. The map is built once, on first access,
        /// from the module assemblies loaded at that moment, so assemblies loaded later are not
        /// included.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, Type> PropertyEditorTypes
        {
            get
            {
                if (propertyEditorTypes == null)
                {
                    propertyEditorTypes = new();
                    foreach (Type type in AppDomainUtils.GetTypesFromLoadedAssemblies(AssemblySource.Modules))
                    {
                        // Both property editors and list editors are included, so one lookup
                        // serves either kind of stored editor name.
                        if (typeof(PropertyEditor).IsAssignableFrom(type) || typeof(ListEditor).IsAssignableFrom(type))
                        {
                            // Indexing instead of Add means two types with the same full name do
                            // not throw; the one enumerated last wins.
                            propertyEditorTypes[type.FullName] = type;
                        }
                    }
                }

                return propertyEditorTypes;
            }
        }

        /// <summary>
        /// Resolves a stored editor name to a loaded editor type. objectType, idPropertyName and
        /// idValue only feed the error messages, so a failure can be traced to the stored record.
        /// </summary>
        internal static Type GetEditorType(string propertyEditorType, string objectType, string idPropertyName, string idValue)
        {
            // Drops any assembly part: "A.B.Editor, A.B" yields "A.B.Editor". A string without a
            // comma is kept whole, and null stays null.
            var typeIndex = propertyEditorType?.IndexOf(',') ?? -1;
            string propertyEditorTypeString = typeIndex >= 0 ? propertyEditorType.Substring(0, typeIndex) : propertyEditorType;
            propertyEditorTypeString = GetLegacyEditorInString(propertyEditorTypeString);

            // The empty check runs on the original string after the mapping. This works because
            // the mapping returns null or blank input unchanged.
            if (string.IsNullOrWhiteSpace(propertyEditorType))
            {
                throw new InvalidOperationException($"{objectType} must have PropertyEditorType! {idPropertyName}: {idValue}");
            }

            // An unmapped name that is not in the cache ends in the "not found" exception rather
            // than a null result.
            if (PropertyEditorTypes.TryGetValue(propertyEditorTypeString, out Type result))
            {
                return result;
            }

            throw new InvalidOperationException($"PropertyEditor for type '{propertyEditorTypeString}' was not found! Object: {objectType} {idPropertyName}: {idValue}");
        }

        /// <summary>
        /// Rewrites editor names stored under older namespaces to their current full names. Names
        /// it does not recognise are returned unchanged.
        /// </summary>
        private static string GetLegacyEditorInString(string propertyEditorTypeString)
        {
            if (string.IsNullOrWhiteSpace(propertyEditorTypeString))
            {
                return propertyEditorTypeString;
            }

            // The exact matches return at once, so the prefix rule below never applies to them.
            // For example, the General.Win MultiChoise name becomes ElrivioEnumPropertyEditor, not
            // a Win.Editors MultiChoise name.
            switch (propertyEditorTypeString)
            {
                case "VELTETOR.Enterprise.Xaf.Modules.DMS.Win.Editors.DocumentLookupPropertyEditor":
                    return "VELTETOR.Enterprise.Xaf.Win.Editors.DocumentLookupPropertyEditor";
                case "VELTETOR.Enterprise.Xaf.Modules.DMS.Win.Editors.ProgressBarPropertyEditor":
                    return "VELTETOR.Enterprise.Xaf.Win.Editors.ProgressBarPropertyEditor";
                case "VELTETOR.Enterprise.Xaf.Win.Editors.MultiChoiseEnumPropertyEditor":
                case "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.MultiChoiseEnumPropertyEditor":
                    return "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioEnumPropertyEditor";
            }

            // For example, "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.X" becomes
            // "VELTETOR.Enterprise.Xaf.Win.Editors.X". Replace rewrites every occurrence of the
            // prefix text, not only the leading one.
            if (propertyEditorTypeString.StartsWith("VELTETOR.Enterprise.Xaf.Modules.General.Win."))
            {
                propertyEditorTypeString = propertyEditorTypeString.Replace("VELTETOR.Enterprise.Xaf.Modules.General.Win.", "VELTETOR.Enterprise.Xaf.Win.");
            }

            return propertyEditorTypeString;
        }


        /// <summary>
        /// Fills a popup list of stored views that apply to the source list's type, each marked
        /// with its current favorite state. Accepting the popup saves only the toggles that
        /// changed. Then, only when something changed, it commits and calls reloadItemsAction.
        /// </summary>
        public static void ShowFavorites(XafApplication application, SingleChoiceActionExecuteEventArgs args, ListView sourceListView, string objectCaption, Action<IElrivioSession> reloadItemsAction)
        {
            // A separate object space keeps the popup's edits apart from the source view, so they
            // are committed or dropped on their own.
            IElrivioObjectSpace popupObjectSpace = application.CreateElrivioObjectSpace();
            string listViewId = nameof(StoredFavoriteObject) + "_ListView";
            CollectionSource collectionSource = new CollectionSource(popupObjectSpace, typeof(StoredFavoriteObject));

            // Collects the ids of views the current user has marked as favorite. These ids
            // decide which rows start out marked as favorite.
            System.Collections.Generic.HashSet<int> reviewIds = new System.Collections.Generic.HashSet<int>();

            using (ElrivioXPView elrivioQueryRecordView = new(popupObjectSpace, typeof(StoredView)))
            {
                elrivioQueryRecordView.AddProperty("Id");
                elrivioQueryRecordView.Criteria = FavoriteObjectManager.CreateFavoriteCriteria(typeof(StoredView));

                foreach (ViewRecord viewRecord in elrivioQueryRecordView)
                {
                    reviewIds.Add((int)viewRecord["Id"]);
                }
            }

            // Loads only the needed columns for stored views that are favorites or visible to the
            // current user. A favorite the user can no longer see still appears, so it can be
            // removed.
            using (ElrivioXPView elrivioQueryRecordView = new(popupObjectSpace, typeof(StoredView)))
            {
                elrivioQueryRecordView.AddProperty("Id");
                elrivioQueryRecordView.AddProperty("Name");
                elrivioQueryRecordView.AddProperty("ObjectOwner", "ObjectOwner.Name");
                elrivioQueryRecordView.AddProperty("TargetType", "TargetType");
                elrivioQueryRecordView.AddProperty("IsExcludedFromInheritedTypes", "IsExcludedFromInheritedTypes");
                var visibilityCriteria = ElrivioVisibilityHelper.ComposeCriteriaForCurrentUser((ICurrentUserProvider)popupObjectSpace.ElrivioSession);
                var favoriteCriteria = FavoriteObjectManager.CreateFavoriteCriteria(typeof(StoredView));
                elrivioQueryRecordView.Criteria = CriteriaOperator.Or(favoriteCriteria, visibilityCriteria);

                Type objectType = sourceListView.ObjectTypeInfo.Type;

                foreach (ViewRecord viewRecord in elrivioQueryRecordView)
                {
                    bool isExcludedFromInheritedTypes = (bool)viewRecord["IsExcludedFromInheritedTypes"];
                    ElrivioTypeInfo elrivioTypeInfo = (viewRecord["TargetType"] as BusinessModelType)?.SystemTypeInfo;
                    // A view is listed when its target type equals the list's type exactly, or is
                    // a base type of it and the view is not excluded from inherited types. For
                    // example, a view targeting a base class appears on a derived list unless
                    // IsExcludedFromInheritedTypes is true. Rows without a resolvable target type
                    // are skipped.
                    if (elrivioTypeInfo != null && (objectType == elrivioTypeInfo.Type || (!isExcludedFromInheritedTypes && elrivioTypeInfo.Type.IsAssignableFrom(objectType))))
                    {
                        string name = (string)viewRecord["Name"];
                        string owner = (string)viewRecord["ObjectOwner"];
                        int id = (int)viewRecord["Id"];
                        bool isFavorite = reviewIds.Contains(id);
                        collectionSource.Add(new StoredFavoriteObject(popupObjectSpace.ElrivioSession, id, isFavorite, name, owner));
                    }
                }
            }

            // The final argument marks the list view as root, so it acts as the main view of its
            // popup window.
            ListView listView = application.CreateListView(listViewId, collectionSource, true);
            listView.Caption = objectCaption;

            // Passes false for rollbackOnCancel, so cancelling does not roll back through
            // Dc_Cancelling.
            SetupSingleChoiceExecuteArgs(application, args, listView, (sender, e) =>
            {
                System.Collections.Generic.List<int> addFavorites = new System.Collections.Generic.List<int>(10);
                System.Collections.Generic.List<int> removeFavorites = new System.Collections.Generic.List<int>(10);

                // The user is read from the popup's object space, so the id passed to
                // UpdateFavorite belongs to that space.
                var currentUser = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(popupObjectSpace, false);
                // Get all StoredFilterFavorites
                foreach (StoredFavoriteObject stored in collectionSource.List.OfType<StoredFavoriteObject>())
                {
                    // Only rows whose IsFavorite changed in this dialog are counted, so rows left
                    // untouched cause no update.
                    if (stored.IsPropertyChanged(nameof(StoredFavoriteObject.IsFavorite)))
                    {
                        if (stored.IsFavorite)
                        {
                            addFavorites.Add(stored.ObjectId);
                        }
                        else
                        {
                            removeFavorites.Add(stored.ObjectId);
                        }
                    }
                }

                // Add new StoredFilterFavorites
                if (addFavorites.Count > 0)
                {
                    FavoriteObjectManager.UpdateFavorite(popupObjectSpace.GetObjectsQuery<StoredView>().Where(x => addFavorites.Contains(x.Id)).ToArray(), true, currentUser.Id);
                }

                // Remove StoredFilterFavorites
                if (removeFavorites.Count > 0)
                {
                    FavoriteObjectManager.UpdateFavorite(popupObjectSpace.GetObjectsQuery<StoredView>().Where(x => removeFavorites.Contains(x.Id)).ToArray(), false, currentUser.Id);
                }

                // Committing and reloading are skipped when nothing changed, which avoids a
                // needless save and rebuild of the items.
                if (addFavorites.Count > 0 || removeFavorites.Count > 0)
                {
                    popupObjectSpace.CommitChanges();
                    reloadItemsAction(popupObjectSpace.ElrivioSession);
                }
            }, false);
        }


        /// <summary>
        /// Static and process-wide, so every handler instance and caller shares this one list.
        /// </summary>
        public static System.Collections.Generic.List<IStoredObjectModelHandler> Modelhandlers { get; } = new(5);

        /// <summary>
        /// Backing field for PropertyEditorTypes; it stays null until the first lookup.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, Type> propertyEditorTypes = null;


        /// <summary>
        /// Rolls back the object space of the cancelled dialog's view. A null at any step of the
        /// chain makes it do nothing.
        /// </summary>
        internal static void Dc_Cancelling(object sender, EventArgs e)
        {
            (sender as DialogController)?.Frame?.View?.ObjectSpace?.Rollback();
        }
    }
}
