/*
 * Saves a Windows list view's column layout, unbound columns, list-view model settings and active
 * filter as StoredView records, and restores them later. On activation it hooks the frame's
 * reset-view action and rebuilds the stored-view choice action from the cache. Each stored view
 * gets a parent item with four children (View, Header, Data Set, Filter), enabled according to its
 * StoredViewType. Saving goes through ToStoredView, which turns the current model into
 * StoredViewData and works out which StoredViewType choices to offer. Restoring validates the
 * record, writes it back through RestoreView and RestoreColumns, recreates the frame view and then
 * applies the data set. A data set is handed to the grid view for grid editors; otherwise it is
 * held as a collection-source criterion under the "StoredDataSet" key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.PivotGrid;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPivotGrid;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Validation.Results;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelListView;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings;
using VELTETOR.Enterprise.Xaf.Code.StoredObjects;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.Favorites;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Data.Filtering;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using System.Diagnostics.CodeAnalysis;
using StoredViewObjectHelper = VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI.StoredViewObjectHelper;

namespace VELTETOR.Enterprise.Xaf.Win.Code.StoredObjects;

/// <summary>
/// Adds StoredView-specific action items and save, apply and filter logic to the inherited
/// stored-object handling. RestoreView replaces the ListView property with the frame's recreated
/// view, so every call after a restore works on the new view instance.
/// </summary>
public class StoredViewControllerHandler : StoredObjectControllerHandler
{
    /// <summary>
    /// Localized texts used as keys in the Enabled lists of child items, so the same text also
    /// serves as the reason shown for a disabled item.
    /// </summary>
    public static string VIEW_HAS_NO_DATASET => Localization.LocalizationResource.StoredViewDoesNotHaveADataSet;
    public static string VIEW_HAS_NO_HEADER => Localization.LocalizationResource.StoredViewDoesNotHaveAHeader;
    /// <summary>
    /// Fixed IdOriginal for the generated favorites data set, so it can be told apart from data
    /// sets built in NewDataSet, which get a Guid string.
    /// </summary>
    public const string MY_FAVORITE_DATASET_ID = "my-favorite-auto-generated-data-set";

    public const string IMAGE_DATA_SET = "Enum_StoredViewType_DataSet";

    /// <summary>
    /// Used for Header-type parent items and for the Header child, while View-type items use
    /// "BO_StoredView".
    /// </summary>
    public const string IMAGE_VIEW = "Enum_StoredViewType_View";

    /// <summary>
    /// Key in CollectionSource.Criteria under which the applied stored data set criterion is kept.
    /// ToStoredView and GetCurrentFilterForDataSet read it, and UpdateStoredFilterCore sets or
    /// removes it.
    /// </summary>
    private const string STORED_DATASET_CRITERIA_ID = "StoredDataSet";

    /// <summary>
    /// Reset controller of the frame, captured on activation. It stays null when the frame has no
    /// such controller, and then the default-view item is disabled and ResetViewSettings throws.
    /// </summary>
    private ResetViewSettingsController _resetViewSettingsController;

    public StoredViewControllerHandler(SingleChoiceAction storedListViewAction, ElrivioViewController viewController, ListView listView)
        : base(storedListViewAction, viewController, listView) { }


    /// <summary>
    /// Shortcut to the StoredView list view, with no object key.
    /// </summary>
    protected override ViewShortcut CreateShortcut() => new(nameof(StoredView) + "_ListView", null);

    /// <summary>
    /// After the base activation, subscribes to the reset action's changes, disables the stored
    /// action when the model says columns are locked, and builds the items without recreating the
    /// cache.
    /// </summary>
    protected override void ExecuteOnActivatedCore()
    {
        base.ExecuteOnActivatedCore();

        // The subscription made here is removed in ExecuteOnDeactivatedCore, so the reset action
        // stops calling into this handler once the view is deactivated.
        _resetViewSettingsController = ViewController.Frame.GetController<ResetViewSettingsController>();
        if (_resetViewSettingsController?.ResetViewSettingsAction != null)
        {
            _resetViewSettingsController.ResetViewSettingsAction.Changed += ResetViewSettingsAction_Changed;
        }

        var columnsLocked = false;
        if (ListView.Model is IModelListViewColumnsLocked viewColumnsLocked)
        {
            columnsLocked = viewColumnsLocked.AreColumnsLocked;
        }

        // "List view is locked" is one key of the action's Enabled list. The action is enabled
        // only while every key is true, so this leaves reasons set elsewhere untouched.
        StoredXafAction.Enabled.SetItemValue("List view is locked", !columnsLocked);
        // A null session reads the existing cache without rebuilding it.
        ReloadActionItems(null);
    }

    protected override void ExecuteOnDeactivatedCore()
    {
        base.ExecuteOnDeactivatedCore();

        if (_resetViewSettingsController?.ResetViewSettingsAction != null)
        {
            _resetViewSettingsController.ResetViewSettingsAction.Changed -= ResetViewSettingsAction_Changed;
        }
    }

    private void ResetViewSettingsAction_Changed(object sender, ActionChangedEventArgs e)
    {
        // Only Active and Enabled changes are mirrored onto the default-view item; other property
        // changes of the reset action are ignored.
        if (e.ChangedPropertyType == ActionChangedType.Active || e.ChangedPropertyType == ActionChangedType.Enabled)
        {
            SetResetViewActionStatus();
        }
    }

    /// <summary>
    /// Items that always come first: save, build data set, favorites and the default view. The
    /// default view item's id is what SetResetViewActionStatus looks for.
    /// </summary>
    private void AddMandatoryActionItems()
    {
        AddSaveAction(StoredXafAction);
        AddBuildDataSetAction(StoredXafAction);
        AddFavoriteAction(StoredXafAction, Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_AddMandatoryStoredListViewActionItems_ManageStoredViews);

        StoredXafAction.Items.Add(new ChoiceActionItem(DEFAULT_VIEW_ACTION_ID, Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_AddMandatoryStoredListViewActionItems_DefaultView, null) { ImageName = "Action_ResetViewSettings" });
    }

    /// <summary>
    /// Rebuilds all items: the mandatory ones, then one parent per cached stored view for the
    /// listed type, each with four children. With a session, the cache is recreated first so that
    /// views just committed through that session appear.
    /// </summary>
    protected override void ReloadActionItems(IElrivioSession session)
    {
        if (session != null)
        {
            StoredObjectCacheManager.RecraeteCache(session, StoredObjectType.StoredView);
        }

        var items = StoredObjectCacheManager.GetStoredListViews(ListView.ObjectTypeInfo.Type);

        try
        {
            // EndUpdate sits in finally, so an exception while building items does not leave the
            // action inside BeginUpdate.
            StoredXafAction.Items.Clear();
            StoredXafAction.BeginUpdate();
            AddMandatoryActionItems();

            if (items != null)
            {
                // Only the first stored view gets BeginGroup, which separates the stored views
                // from the mandatory items above them.
                bool first = true;

                // Sorted by OrderIndex, then alphabetically by Caption for equal indexes.
                foreach (var item in items.OrderBy(x => x.OrderIndex).ThenBy(x => x.Caption))
                {
                    var id = item.Guid.ToString();
                    // Parent id and image follow the type. DataSet (and any other value) gives
                    // "DataSet_<guid>" with the data-set image, View gives "View_<guid>" with
                    // BO_StoredView, and Header gives "View_<guid>" with the view image. A Header
                    // view with Guid g therefore gets the id "View_g".
                    var image = IMAGE_DATA_SET;
                    var idB = $"{nameof(StoredViewType.DataSet)}_{id}";
                    if (item.StoredViewType == StoredViewType.View)
                    {
                        image = "BO_StoredView";
                        idB = $"{nameof(StoredViewType.View)}_{id}";
                    }
                    else if (item.StoredViewType == StoredViewType.Header)
                    {
                        image = IMAGE_VIEW;
                        idB = $"{nameof(StoredViewType.View)}_{id}";
                    }

                    var storedObject = new ChoiceActionItem(idB, item.Caption, item)
                    {
                        BeginGroup = first,
                        ImageName = image
                    };
                    first = false;

                    // All four children carry the same cached item as Data, and their ids differ
                    // only by the prefix View_, Header_, DataSet_ or Filter_ before the Guid.
                    var fullView = new ChoiceActionItem($"{nameof(StoredViewType.View)}_{id}", "View", item)
                    {
                        ImageName = "BO_StoredView",
                        Caption = Localization.LocalizationResource.StoredViewControllerHandler_ReloadActionItems_View
                    };
                    // View and Header need layout data, so they are enabled only for View or
                    // Header types. For a pure DataSet they are disabled with the "no header"
                    // reason.
                    fullView.Enabled[VIEW_HAS_NO_HEADER] = item.StoredViewType == StoredViewType.View || item.StoredViewType == StoredViewType.Header;

                    var header = new ChoiceActionItem($"{nameof(StoredViewType.Header)}_{id}", "Header", item)
                    {
                        BeginGroup = true,
                        ImageName = IMAGE_VIEW,
                        Caption = Localization.LocalizationResource.StoredViewControllerHandler_ReloadActionItems_Header
                    };

                    header.Enabled[VIEW_HAS_NO_HEADER] = item.StoredViewType == StoredViewType.View || item.StoredViewType == StoredViewType.Header;

                    var dataSet = new ChoiceActionItem($"{nameof(StoredViewType.DataSet)}_{id}", "Data Set", item)
                    {
                        ImageName = IMAGE_DATA_SET,
                        Caption = Localization.LocalizationResource.StoredViewControllerHandler_ReloadActionItems_DataSet
                    };

                    // Data Set and Filter need a filter, so they are enabled only for View or
                    // DataSet types.
                    dataSet.Enabled[VIEW_HAS_NO_DATASET] = item.StoredViewType == StoredViewType.View || item.StoredViewType == StoredViewType.DataSet;

                    var filterAsDataSet = new ChoiceActionItem($"Filter_{id}", "Filter", item)
                    {
                        ImageName = "Action_Filter",
                        Caption = Localization.LocalizationResource.Filter
                    };

                    filterAsDataSet.Enabled[VIEW_HAS_NO_DATASET] = item.StoredViewType == StoredViewType.View || item.StoredViewType == StoredViewType.DataSet;
                    // Filter carries three independent reasons: the type must hold a data set, the
                    // list editor must be a grid, and the cached item must allow the data set to
                    // be applied as a filter. Any one of them being false disables the item.
                    filterAsDataSet.Enabled["Supported only for grid editor"] = ViewController.IsGridListEditor();

                    var applyUnsupportedDataset = Localization.LocalizationResource.UnableToApplyThisDataSetAsAFilterExcessiveComplexity;
                    filterAsDataSet.Enabled[applyUnsupportedDataset] = item.DataSetCanBeAppliedAsFilter;

                    storedObject.Items.Add(fullView);
                    storedObject.Items.Add(header);
                    storedObject.Items.Add(dataSet);
                    storedObject.Items.Add(filterAsDataSet);
                    StoredXafAction.Items.Add(storedObject);
                }
            }
        }
        finally
        {
            StoredXafAction.EndUpdate();
        }

        // Items were recreated, so the default-view item's Enabled entries are set again from the
        // reset action.
        SetResetViewActionStatus();
    }


    /// <summary>
    /// Returns null unless the type implements IFavoriteObject. Otherwise it returns an unsaved
    /// StoredViewData with the localized "my favorites" name, the fixed favorites id and the
    /// favorites criteria as the filter text.
    /// </summary>
    public static StoredViewData CreateMyFavoriteFilter(ITypeInfo typeInfo)
    {
        StoredViewData myFavoriteFilter = null;

        if (typeInfo != null && typeInfo.Implements<IFavoriteObject>())
        {
            myFavoriteFilter = new StoredViewData
            {
                Name = Localization.LocalizationResource.MyFavorites,
                IdOriginal = MY_FAVORITE_DATASET_ID,
                DataSet = new StoredDataSetData
                {
                    Filter = FavoriteObjectManager.CreateFavoriteCriteria(typeInfo).ToString()
                }
            };
        }

        return myFavoriteFilter;
    }
    /// <summary>
    /// Opens an editable dialog over a new StoredView filled from the current list view, in its own
    /// object space. On accept it trims the parts the chosen Type does not use, updates favorites,
    /// commits and reloads the action items.
    /// </summary>
    public void SaveCurrentListView(SingleChoiceActionExecuteEventArgs args)
    {
        // Keeps the new StoredView out of the list view's own object space; only the accept
        // handler commits it.
        var popupObjectSpace = ViewController.Application.CreateElrivioObjectSpace();

        var storedListView = ToStoredView(popupObjectSpace, ListView);

        EventHandler<DialogControllerAcceptingEventArgs> onAccept = (sender, e) =>
        {
            var storedListView = e.AcceptActionArgs.CurrentObject as StoredView;

            // The chosen Type decides what is kept. DataSet drops Header and ListView, Header
            // drops DataSet, and View keeps all three. Each trim is written back through
            // UpdateProperties before commit.
            if (storedListView.Type == StoredViewType.DataSet)
            {
                var storedListViewData = storedListView.ToStoredDataObject();
                storedListViewData.Header = null;
                storedListViewData.ListView = null;
                storedListView.UpdateProperties(storedListViewData);
            }
            else if (storedListView.Type == StoredViewType.Header)
            {
                var storedListViewData = storedListView.ToStoredDataObject();
                storedListViewData.DataSet = null;
                storedListView.UpdateProperties(storedListViewData);
            }

            // Updated before CommitChanges, so the favorite change is saved in the same commit as
            // the view.
            FavoriteObjectManager.UpdateFavorite(storedListView, true);
            popupObjectSpace.CommitChanges();
            // Passing the popup session recreates the cache, so the new view shows up in the
            // action.
            ReloadActionItems(popupObjectSpace.ElrivioSession);

            var type = ListView.ObjectTypeInfo;
            // The list view's object space is refreshed only when the listed type implements
            // IFavoriteObject.
            if (type?.Implements<IFavoriteObject>() ?? false)
            {
                ListView.ObjectSpace.Refresh();
            }
        };

        var detailView = ViewController.Application.CreateDetailView(popupObjectSpace, $"{nameof(StoredView)}_DetailView_Dialog", false, storedListView);
        detailView.ViewEditMode = ViewEditMode.Edit;

        SetupSingleChoiceExecuteArgs(ViewController.Application, args, detailView, onAccept);
    }

    /// <summary>
    /// Overwrites one of the current user's existing stored views for this target type with the
    /// current layout. If the user has none, it asks whether to create one and, on Yes, continues
    /// as SaveCurrentListView.
    /// </summary>
    public void SaveAs(SingleChoiceActionExecuteEventArgs args)
    {
        var userId = ViewController.ObjectSpace.GetCurrentUserId();
        // Owner id equals the current user and TargetType equals the business model key of the
        // listed type. The same criteria both counts the views and limits the lookup list.
        var userCriteria = new BinaryOperator($"{nameof(ElrivioBaseObject.ObjectOwner)}.{nameof(IIntIdentifiedObject.Id)}", userId);

        var targetType = new BinaryOperator(nameof(StoredView.TargetType), ListView.ObjectTypeInfo.ToBusinessModelType().Key);

        var criteria = CriteriaOperator.And(userCriteria, targetType);

        var count = ViewController.ObjectSpace.GetObjectsCount(typeof(StoredView), criteria);
        if (count == 0)
        {
            ViewController.Application.HideWaitForm();

            var title = StoredViewObjectHelper.STORED_VIEW_CAPTION;
            var message = Localization.LocalizationResource.NoTargetsAreCurrentlyAvailableWouldYouLikeToCreateANew0;
            var result = ViewController.Application.ShowQuestion(message, title, MessageDialogButtons.YesNo);
            if (result == GeneralDialogResult.Yes)
            {
                SaveCurrentListView(args);
            }

            // Returns in both cases, so a No answer does nothing further.
            return;
        }

        var popupObjectSpace = ViewController.Application.CreateElrivioObjectSpace();

        const string lookupListViewId = "StoredView_LookupListView";

        var collectionSource = ViewController.Application.CreateCollectionSource(popupObjectSpace, typeof(StoredView), lookupListViewId);
        // Limits the lookup list to exactly the views that were counted above.
        collectionSource.Criteria["My stored views"] = criteria;

        var listView = ViewController.Application.CreateListView(lookupListViewId, collectionSource, true);
        listView.Caption = $"{StoredViewObjectHelper.STORED_VIEW_CAPTION} - {Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_StoredFilterAction_Execute_SaveAs}";

        EventHandler<DialogControllerAcceptingEventArgs> onAccept = null;
        onAccept = (sender, e) =>
        {
            // More than one selection cancels the accept and raises a user error. An empty
            // selection skips the block below, so the dialog closes without saving.
            if (e.AcceptActionArgs.SelectedObjects.Count > 1)
            {
                e.Cancel = true;
                throw ResponsibleActorException.User("Only one object can be selected.");
            }

            if (e.AcceptActionArgs.SelectedObjects.Count > 0)
            {
                // The selected objects come from the popup object space and are kept in that
                // object space here, before ToStoredView fills the view.
                var storedListView = popupObjectSpace.EnsureBusinessObjects(e.AcceptActionArgs.SelectedObjects).First() as StoredView;

                // Passing the selected view makes ToStoredView overwrite that object's data
                // instead of creating a new one. If that step or the commit fails, the dialog
                // view's object space is rolled back and the exception is rethrown.
                try
                {
                    storedListView = ToStoredView(popupObjectSpace, ListView, storedListView);

                    storedListView.ElrivioUnitOfWork.CommitChanges();

                    // The unit of work that committed is passed on, so the cache is recreated with
                    // the saved data.
                    ReloadActionItems(storedListView.ElrivioUnitOfWork);
                }
                catch (Exception)
                {
                    (sender as DialogController)?.Frame?.View?.ObjectSpace?.Rollback();
                    throw;
                }
            }
        };

        SetupSingleChoiceExecuteArgs(ViewController.Application, args, listView, onAccept);
    }
    /// <summary>
    /// Layout only: RestoreView is called with onlyViewMode set, so the list's data set is left as
    /// it is. The validation result is shown afterwards.
    /// </summary>
    public void ApplyHeader(CachedStoredObject obj)
    {
        var storedView = ThrowExceptionIfCantApplyStoredObject(ViewController.ObjectSpace.ElrivioSession, obj.Guid);

        var res = RestoreView(storedView, true);

        ShowValidationResult(ViewController.Application, res, typeof(StoredView));
    }

    /// <summary>
    /// Applies layout and data set together, because RestoreView ends by applying the data set when
    /// onlyViewMode is false.
    /// </summary>
    public void ApplyView(CachedStoredObject obj)
    {
        var storedView = ThrowExceptionIfCantApplyStoredObject(ViewController.ObjectSpace.ElrivioSession, obj.Guid);

        var res = RestoreView(storedView, false);

        ShowValidationResult(ViewController.Application, res, typeof(StoredView));
    }

    /// <summary>
    /// Applies only the data set, without touching the layout. When validation reports a DataSet
    /// error, ApplyDataSetFromValidationResult receives no filter and clears the data set that is
    /// currently applied. That error is then shown.
    /// </summary>
    public void ApplyDataSet(CachedStoredObject obj)
    {
        var storedView = ThrowExceptionIfCantApplyStoredObject(ViewController.ObjectSpace.ElrivioSession, obj.Guid);

        var validationResult = ApplicationValidator.CreateValidator().ValidateStoredView(storedView);

        ApplyDataSetFromValidationResult(validationResult);

        if (validationResult.Errors.Any(x => x.PropertyName == nameof(StoredView.DataSet)))
        {
            ShowValidationResult(ViewController.Application, validationResult, typeof(StoredView));
        }
    }

    /// <summary>
    /// Puts the stored data-set filter into the grid's own filter instead of applying it as a data
    /// set, and clears any applied stored data set. When DataSet errors exist, the grid is left
    /// unchanged. It uses GridListEditor, which matches the grid-only condition on the Filter item.
    /// </summary>
    public void ApplyFilter(CachedStoredObject obj)
    {
        var storedView = ThrowExceptionIfCantApplyStoredObject(ViewController.ObjectSpace.ElrivioSession, obj.Guid);
        var validationResult = ApplicationValidator.CreateValidator()
            .ValidateStoredView(storedView);

        if (validationResult.Errors.Any(x => x.PropertyName == nameof(StoredView.DataSet)))
        {
            ShowValidationResult(ViewController.Application, validationResult, typeof(StoredView));
            return;
        }

        try
        {
            // Both grid changes happen inside one update bracket, and EndUpdate runs even if
            // parsing throws.
            GridListEditor.BeginUpdate();

            // A view without a DataSet passes a null filter text here.
            var criteria = GridListEditor.GetCurrentObjectSpace().ElrivioSession.ParseCriteriaSafely(validationResult.Data.DataSet?.Filter);

            GridListEditor.ElrivioGridView.UpdateStoredDataSet(null);
            GridListEditor.ElrivioGridView.ActiveFilterCriteria = criteria;
        }
        finally
        {
            GridListEditor.EndUpdate();
        }
    }

    /// <summary>
    /// Shows a dialog for a new data set over the listed type. On accept it validates and test-runs
    /// the criteria, saves a StoredView when requested, and applies the data set to the current
    /// list view in every case.
    /// </summary>
    public void NewDataSet(SingleChoiceActionExecuteEventArgs args)
    {
        var popupObjectSpace = ViewController.Application.CreateElrivioObjectSpace();

        // The non-persistent object space is added before the dialog object is created in this
        // object space's session.
        popupObjectSpace.AddNonPersistentObjectSpace();

        var dialog = new NewDataSetDialog(popupObjectSpace.ElrivioSession);

        // Defaults: the translated DataSet caption as the name and the listed type as the target.
        dialog.Name = XpoCache.FindTranslation(StoredViewType.DataSet, null);
        dialog.SystemType = ListView.ObjectTypeInfo.Type;

        EventHandler<DialogControllerAcceptingEventArgs> onAccept = (sender, e) =>
        {
            // The dialog object is validated for the Save context before its values are read.
            popupObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects([dialog], "Save", true, true, true, ValidationResultType.Error);
            
            var settings = e.AcceptActionArgs.CurrentObject as NewDataSetDialog;

            var filter = new StoredViewData
            {
                Name = settings.Name,
                IdOriginal = Guid.NewGuid().ToString(),
                TargetType = settings.SystemType.ToBusinessModelType(),
                DataSet = new StoredDataSetData
                {
                    Filter = settings.GetCriteria()
                }
            };

            try
            {
                // Test query that loads only Id for at most one record. Reading Count forces the
                // criteria to be evaluated against the chosen type, so a bad filter fails here and
                // is reported as a user error with the underlying message.
                using (var view = new ElrivioXPView(popupObjectSpace, settings.SystemType))
                {
                    view.AddProperty(nameof(IIntIdentifiedObject.Id));
                    view.Criteria = popupObjectSpace.ElrivioSession.ParseCriteriaSafely(filter.DataSet.Filter);
                    view.TopReturnedRecords = 1;

                    _ = view.Count;

                    // The text is replaced with the parsed criteria's ToString, so the stored
                    // filter is in normalized form.
                    filter.DataSet.Filter = view.Criteria.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ResponsibleActorException.User(string.Format(Localization.LocalizationResource.InvalidCriteria00ErrorMessage01, Environment.NewLine, ex.Message));
            }

            // Only with SaveAsNewObject is a StoredView persisted. Favorites, commit, cache reload
            // and, when the open list shows StoredView objects, a refresh follow.
            if (settings.SaveAsNewObject)
            {
                var storedView = new StoredView(popupObjectSpace.ElrivioSession.Session);
                storedView.UpdateProperties(filter);
                FavoriteObjectManager.UpdateFavorite(storedView, true);

                popupObjectSpace.CommitChanges();

                ReloadActionItems(popupObjectSpace.ElrivioSession);

                if (ListView.ObjectTypeInfo?.Type == typeof(StoredView))
                {
                    ListView.ObjectSpace.Refresh();
                }
            }

            // A grid editor takes the data set directly. Other editors get it as a
            // collection-source criterion plus model fields.
            if (ListView.Editor is ElrivioGridListEditor gridListEditor)
            {
                gridListEditor.ElrivioGridView.UpdateStoredDataSet(filter);
            }
            else
            {
                ApplyDataSetForNonGridEditor(filter);
            }
        };

        var detailView = ViewController.Application.CreateDetailView(dialog);

        SetupSingleChoiceExecuteArgs(ViewController.Application, args, detailView, onAccept);
    }

    /// <summary>
    /// Builds StoredView data from the list view. The model is saved first so that it reflects the
    /// editor's current state. The header, list settings and data set are rebuilt from scratch,
    /// while the object's other data is kept. With a null storedListView, a new StoredView is
    /// created in the given object space.
    /// </summary>
    private StoredView ToStoredView(IElrivioObjectSpace objectSpace, ListView listView, StoredView storedListView = null)
    {
        ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
        ElrivioArgumentException.ThrowIfNull(listView, nameof(listView));

        listView.SaveModel();

        var unitOfWork = objectSpace.ElrivioUnitOfWork;

        if (storedListView == null)
        {
            storedListView = new StoredView(unitOfWork.Session);
        }

        var storedView = storedListView.ToStoredDataObject(false);

        storedView.TargetType = BusinessModelType.Get(ListView.ObjectTypeInfo);
        storedView.Header = new StoredHeaderData();
        storedView.Header.Columns.AddRange(ToStoredColumns(listView));
        storedView.Header.UnboundColumns.AddRange(ToStoredUnboundColumns(listView));

        storedView.ListView = new StoredListViewData();
        storedView.ListView.AllowEdit = listView.Model.AllowEdit;
        storedView.ListView.IsFooterVisible = listView.Model.IsFooterVisible;
        storedView.ListView.IsGroupPanelVisible = listView.Model.IsGroupPanelVisible;
        storedView.ListView.AutoExpandAllGroups = listView.Model.AutoExpandAllGroups;
        storedView.ListView.TopReturnedObjects = listView.Model.TopReturnedObjects;
        storedView.ListView.GroupSummary = listView.Model.GroupSummary;
        storedView.ListView.MasterDetailMode = listView.Model.MasterDetailMode;
        storedView.ListView.EditorType = listView.Model.EditorType.FullName;
        storedView.ListView.DataAccessMode = listView.Model.DataAccessMode;

        // Both casts are dereferenced without checks, so the list view model must implement these
        // interfaces.
        var modelListView = ListView.Model as IElrivioModelListView;
        var modelListViewWin = ListView.Model as IElrivioModelListViewWin;
        storedView.ListView.SafeDeletedObjectVisibility = modelListView.SafeDeletedObjectVisibility;
        storedView.ListView.IsSortingEnabled = modelListView.IsSortingEnabled;
        storedView.ListView.IsColumnAutoWidthEnabled = modelListView.IsColumnAutoWidthEnabled;
        storedView.ListView.EmptyDataText = modelListViewWin.EmptyDataText;


        var hideViewToolbar = ListView.Model as IModelViewHideViewToolBar;
        // Null counts as false here; only an explicit true hides the toolbar.
        storedView.ListView.HideToolbar = hideViewToolbar.HideToolBar == true && hideViewToolbar.HideToolBar == true;
        if (ListView.Model is IModelListViewShowAutoFilterRow autoFilterRow)
        {
            storedView.ListView.ShowAutoFilterRow = autoFilterRow.ShowAutoFilterRow;
        }

        if (ListView.Model is IModelListViewPreviewColumn previewColumn)
        {
            storedView.ListView.PreviewColumnName = previewColumn.PreviewColumnName?.PropertyName;
        }

        if (ListView.Model is IModelPivotListView p && p.PivotSettings != null)
        {
            storedView.ListView.PivotSettings = p.PivotSettings.Settings;
            storedView.ListView.PivotSettingsShowChart = p.PivotSettings.ShowChart;
        }

        if (ListView.Model is IModelFavoriteColumnListView fav)
        {
            storedView.ListView.ShowFavoriteColumn = fav.ShowFavoriteColumn;
        }
        else
        {
            // Models without the favorite-column interface always save false.
            storedView.ListView.ShowFavoriteColumn = false;
        }

        if (ListView.Model is IModelRangeControlModuleListView rangeControl)
        {
            var settings = rangeControl.RangeControlModuleSettings;
            if (settings != null)
            {
                storedView.ListView.RangeControlSettings = new StoredRangeControlData
                {
                    CanUserSelectDate = settings.CanUserSelectDate,
                    CanUserSelectViewType = settings.CanUserSelectViewType,
                    AvailableSchedulerViewTypes = settings.AvailableSchedulerViewTypes,
                    EndRangeOffsetInDays = settings.EndRangeOffsetInDays,
                    IsRangeControlModuleEnabled = settings.IsRangeControlModuleEnabled,
                    PropertyName = settings.PropertyName,
                    SetRangeControlToTodayAfterStart = settings.SetRangeControlToTodayAfterStart,
                    SchedulerViewType = settings.SchedulerViewType.ToString(),
                    StartRangeOffsetInDays = settings.StartRangeOffsetInDays
                };
            }
        }

        // Each model handler copies its own settings into the stored data. RestoreView calls
        // SaveToModel on the same handlers for the reverse direction.
        foreach (var handler in Modelhandlers)
        {
            handler.LoadFromModel(ListView.Model, storedView);
        }


        // The active filter is combined with the applied stored data set, the data set first. For
        // example, "[Status] = 1" and "[Amount] > 5" give "[Status] = 1 AND [Amount] > 5". If
        // either part is empty, only the other is used.
        storedView.DataSet = new StoredDataSetData();
        storedView.DataSet.Filter = listView.GetActiveFilter(false);

        if (listView.CollectionSource.Criteria.TryGetValue(STORED_DATASET_CRITERIA_ID, out var currentCriteria) && currentCriteria != null)
        {
            if (string.IsNullOrWhiteSpace(storedView.DataSet.Filter))
            {
                storedView.DataSet.Filter = currentCriteria.ToString();
            }
            else
            {
                storedView.DataSet.Filter = $"{currentCriteria} AND {storedView.DataSet.Filter}";
            }
        }

        // A blank combined filter stores no data set at all.
        if (string.IsNullOrWhiteSpace(storedView.DataSet.Filter))
        {
            storedView.DataSet = null;
        }

        // Offered types are rebuilt. DataSet is added only with a filter. Header is always added,
        // because Header and ListView were set above. View is added only when both are present. A
        // list with no filter therefore offers Header alone.
        storedListView.StoredViewTypeDataSource.Clear();

        if (storedView.DataSet != null)
        {
            storedListView.StoredViewTypeDataSource.Add(StoredViewType.DataSet);
        }

        if (storedView.Header != null || storedView.ListView != null)
        {
            storedListView.StoredViewTypeDataSource.Add(StoredViewType.Header);
        }

        if (storedListView.StoredViewTypeDataSource.Contains(StoredViewType.Header)
            && storedListView.StoredViewTypeDataSource.Contains(StoredViewType.DataSet))
        {
            storedListView.StoredViewTypeDataSource.Add(StoredViewType.View);
        }

        // Writes the data into the StoredView and returns the same instance that was passed in or
        // created.
        storedListView.UpdateProperties(storedView);

        return storedListView;
    }

    /// <summary>
    /// Returns the stored data set criterion and the active filter joined with " AND ", with the
    /// data set first. For example, no data set and "[A] = 1" give "[A] = 1", and both empty give
    /// an empty string.
    /// </summary>
    private string GetCurrentFilterForDataSet(ListView listView, bool normalizeUnboundColumns = true)
    {
        var filter = listView.GetActiveFilter(false);

        if (normalizeUnboundColumns)
        {
            filter = NormalizeUnboundColumns(filter);
        }

        string filterForDataSet = null;
        if (listView.CollectionSource.Criteria.TryGetValue(STORED_DATASET_CRITERIA_ID, out var criteria))
        {
            filterForDataSet = criteria?.ToString();
        }

        string delimiter = null;

        if (!string.IsNullOrWhiteSpace(filter) && !string.IsNullOrWhiteSpace(filterForDataSet))
        {
            delimiter = " AND ";
        }

        return filterForDataSet + delimiter + filter;
    }

    /// <summary>
    /// Replaces references to visible unbound grid columns with their expressions. For example,
    /// with an unbound "Total" column whose expression is "[Price] * [Qty]", the filter "[Total]
    /// &gt; 10" becomes "[Price] * [Qty] &gt; 10". A blank filter returns null. Without visible
    /// unbound columns, the text is returned unparsed.
    /// </summary>
    private string NormalizeUnboundColumns(string filter)
    {
        if (string.IsNullOrWhiteSpace(filter))
        {
            return null;
        }

        var unboundColumns = GridListEditor.ElrivioGridView.VisibleColumns.OfType<XafUnboundGridColumn>().ToDictionary(x => x.FieldName);
        if (unboundColumns.Count > 0)
        {
            var criteria = ListView.ObjectSpace.ToElrivioObjectSpace().ElrivioSession.ParseCriteriaSafely(filter);

            // The replacement works on the parsed criteria's text, so property references appear
            // in bracketed form.
            filter = criteria.ToString();

            var visitor = new ElrivioCriteriaVisitor();
            var v = visitor.Visit(criteria);

            // The criteria visitor's property list gives each referenced name, and only names
            // matching an unbound column's FieldName are replaced.
            foreach (var prop in v.Properties)
            {
                if (unboundColumns.TryGetValue(prop.PropertyName, out var col))
                {
                    filter = filter.Replace($"[{prop.PropertyName}]", col.UnboundExpression);
                }
            }
        }

        return filter;
    }

    /// <summary>
    /// Copies the reset action's Enabled and Active states onto the default-view item as two
    /// separate keys. When the controller or its action is missing, both keys are false and the
    /// item stays disabled.
    /// </summary>
    internal void SetResetViewActionStatus()
    {
        if (StoredXafAction != null)
        {
            var a = _resetViewSettingsController?.ResetViewSettingsAction;
            var item = StoredXafAction.Items.FirstOrDefault(x => x.Id == DEFAULT_VIEW_ACTION_ID);

            if (item != null)
            {
                item.Enabled["ResetViewSettingsAction is not enabled"] = a != null && a.Enabled;
                item.Enabled["ResetViewSettingsAction is not active"] = a != null && a.Active;
            }
        }
    }

    /// <summary>
    /// Validates the stored view and returns at once on an Error result, leaving the view
    /// untouched. Otherwise it restores columns (for grid or unknown editors), then list-view model
    /// settings, recreates the frame view and, unless onlyViewMode is set, applies the data set.
    /// The validation result is always returned so callers can show it.
    /// </summary>
    private StoredViewValidationResult RestoreView(StoredView storedView, bool onlyViewMode)
    {
        var validationResult = ApplicationValidator.CreateValidator().ValidateStoredView(storedView);

        if (validationResult.Result == ValidationResult.Error)
        {
            return validationResult;
        }

        var sw = validationResult.Data;
        Type editorType = null;

        if (sw.ListView != null)
        {
            // The editor type is resolved from its stored full name. The view's name is passed
            // along with it, presumably for error reporting.
            editorType = GetEditorType(sw.ListView.EditorType, nameof(StoredListViewData), nameof(StoredView.Name), storedView.Name);
        }

        if (sw.Header != null)
        {
            // Columns are restored when no editor type was resolved or it derives from
            // GridListEditor. Validation results pick out which stored columns are usable.
            if (editorType == null || typeof(GridListEditor).IsAssignableFrom(editorType))
            {
                RestoreColumns(ListView, validationResult.ColumnResults, sw.Header.UnboundColumns);
            }
        }

        if (sw.ListView != null)
        {
            ListView.Model.AllowEdit = sw.ListView.AllowEdit;
            ListView.Model.IsFooterVisible = sw.ListView.IsFooterVisible;
            ListView.Model.IsGroupPanelVisible = sw.ListView.IsGroupPanelVisible;
            ListView.Model.AutoExpandAllGroups = sw.ListView.AutoExpandAllGroups;
            ListView.Model.TopReturnedObjects = sw.ListView.TopReturnedObjects;
            ListView.Model.MasterDetailMode = sw.ListView.MasterDetailMode;
            ListView.Model.GroupSummary = sw.ListView.GroupSummary;

            var change = false;
            if (ListView.Model.EditorType == editorType && typeof(PivotGridListEditor).IsAssignableFrom(editorType))
            {
                // pivot grid view doesn't update model on EditorType setter so force a refresh afterwards
                change = true;
            }
            // Assigned even when null, after the pivot check above compared the model's old value
            // with it.
            ListView.Model.EditorType = editorType;

            ListView.Model.DataAccessMode = sw.ListView.DataAccessMode;
            var modelListView = ListView.Model as IElrivioModelListView;
            var modelListViewWin = ListView.Model as IElrivioModelListViewWin;
            modelListViewWin.EmptyDataText = sw.ListView.EmptyDataText;
            modelListView.IsSortingEnabled = sw.ListView.IsSortingEnabled;
            modelListView.SafeDeletedObjectVisibility = sw.ListView.SafeDeletedObjectVisibility;
            modelListView.IsColumnAutoWidthEnabled = sw.ListView.IsColumnAutoWidthEnabled;

            if (ListView.Model is IModelViewHideViewToolBar hideViewToolbar)
            {
                hideViewToolbar.HideToolBar = sw.ListView.HideToolbar;
            }

            if (ListView.Model is IModelListViewShowAutoFilterRow autoFilterRow)
            {
                autoFilterRow.ShowAutoFilterRow = sw.ListView.ShowAutoFilterRow;
            }

            // The preview column is set only when a name was stored, validation accepts it, and
            // the model already has a preview column node.
            if (!string.IsNullOrWhiteSpace(sw.ListView.PreviewColumnName) && validationResult.IsPreviewColumnNameValid())
            {
                if (ListView.Model is IModelListViewPreviewColumn previewColumn && previewColumn.PreviewColumnName != null)
                {
                    previewColumn.PreviewColumnName.PropertyName = sw.ListView.PreviewColumnName;
                }
            }

            // Checked against the editor type just assigned, so pivot settings are restored only
            // when the restored view is a pivot editor.
            if (!string.IsNullOrWhiteSpace(sw.ListView.PivotSettings) && typeof(PivotGridListEditor).IsAssignableFrom(ListView.Model.EditorType))
            {
                if (ListView.Model is IModelPivotListView p && p.PivotSettings != null)
                {
                    p.PivotSettings.Settings = sw.ListView.PivotSettings;
                    p.PivotSettings.ShowChart = sw.ListView.PivotSettingsShowChart;
                }
            }

            if (sw.ListView.RangeControlSettings != null)
            {
                if (ListView.Model is IModelRangeControlModuleListView rangeControl)
                {
                    var settings = rangeControl.RangeControlModuleSettings;

                    if (settings != null)
                    {
                        settings.CanUserSelectViewType = sw.ListView.RangeControlSettings.CanUserSelectViewType;
                        settings.CanUserSelectDate = sw.ListView.RangeControlSettings.CanUserSelectDate;

                        // A blank list of view types keeps the model's current value.
                        if (!string.IsNullOrWhiteSpace(sw.ListView.RangeControlSettings.AvailableSchedulerViewTypes))
                        {
                            settings.AvailableSchedulerViewTypes = sw.ListView.RangeControlSettings.AvailableSchedulerViewTypes;
                        }

                        settings.EndRangeOffsetInDays = sw.ListView.RangeControlSettings.EndRangeOffsetInDays;
                        settings.IsRangeControlModuleEnabled = sw.ListView.RangeControlSettings.IsRangeControlModuleEnabled;
                        settings.PropertyName = sw.ListView.RangeControlSettings.PropertyName;
                        settings.SetRangeControlToTodayAfterStart = sw.ListView.RangeControlSettings.SetRangeControlToTodayAfterStart;
                        settings.StartRangeOffsetInDays = sw.ListView.RangeControlSettings.StartRangeOffsetInDays;
                        settings.SetRangeControlToTodayAfterStart = sw.ListView.RangeControlSettings.SetRangeControlToTodayAfterStart;

                        // Parsed case-insensitively from the ToString form written by
                        // ToStoredView. Any unparseable value falls back to Daily.
                        if (Enum.TryParse<RangeControlViewType>(sw.ListView.RangeControlSettings.SchedulerViewType, true, out var viewType))
                        {
                            settings.SchedulerViewType = viewType;
                        }
                        else
                        {
                            settings.SchedulerViewType = RangeControlViewType.Daily;
                        }
                    }
                }
            }

            // Model handlers write their own parts of the stored data back into the model.
            foreach (var handler in Modelhandlers)
            {
                handler.SaveToModel(ListView.Model, sw);
            }

            // For pivot editors, the model's Filter is cleared.
            if (typeof(PivotGridListEditor).IsAssignableFrom(ListView.Model.EditorType))
            {
                ListView.Model.Filter = null;
            }

            if (change) ListView.LoadModel();
        }

        // Model changes take effect through a recreated frame view. This happens only when layout
        // or list settings were restored.
        if (sw.Header != null || sw.ListView != null)
        {
            ViewController.Frame.RecreateFrameView();
        }

        // The recreated view is a new instance, so ListView is re-read before the data set is
        // applied to it.
        ListView = (ListView)ViewController.Frame.View; // force update
        if (!onlyViewMode)
        {
            ApplyDataSetFromValidationResult(validationResult);
        }

        return validationResult;
    }

    /// <summary>
    /// Builds a minimal StoredViewData holding the name, IdOriginal and filter. It stays null when
    /// validation reports a DataSet error or the filter is blank, and passing null clears any
    /// applied data set.
    /// </summary>
    private void ApplyDataSetFromValidationResult(StoredViewValidationResult validationResult)
    {
        StoredViewData storedFilter = null;
        if (!validationResult.Errors.Any(x => x.PropertyName == nameof(StoredView.DataSet)))
        {
            if (!string.IsNullOrWhiteSpace(validationResult.Data.DataSet?.Filter))
            {
                storedFilter = new StoredViewData
                {
                    Name = validationResult.Data.Name,
                    IdOriginal = validationResult.Data.IdOriginal,
                    DataSet = new StoredDataSetData
                    {
                        Filter = validationResult.Data.DataSet.Filter
                    }
                };
            }
        }

        if (ListView.Editor is ElrivioGridListEditor gridListEditor)
        {
            gridListEditor.ElrivioGridView.UpdateStoredDataSet(storedFilter);
        }
        else
        {
            ApplyDataSetForNonGridEditor(storedFilter);
        }
    }

    /// <summary>
    /// The criterion is updated first, then the model's stored data-set fields mirror the id, name
    /// and filter. Null clears all three.
    /// </summary>
    private void ApplyDataSetForNonGridEditor(StoredViewData storedFilter)
    {
        UpdateStoredFilterCore(storedFilter);

        if (ListView.Model is IElrivioModelListViewWin modelListViewWin)
        {
            modelListViewWin.StoredDataSetIdOriginal = storedFilter?.IdOriginal;
            modelListViewWin.StoredDataSetName = storedFilter?.Name;
            modelListViewWin.StoredDataSetFilter = storedFilter?.DataSet?.Filter;
        }
    }

    /// <summary>
    /// A null or blank filter removes the criterion. Otherwise the filter is parsed, and an equal
    /// criterion text leaves the collection source unchanged. A parse or apply failure clears the
    /// model fields, removes the criterion when a collection source was reached, and shows an error
    /// for the data set.
    /// </summary>
    private void UpdateStoredFilterCore(StoredViewData storedFilter)
    {
        var changed = false;
        CollectionSourceBase collectionSource = null;
        if (storedFilter == null || string.IsNullOrWhiteSpace(storedFilter.DataSet?.Filter))
        {
            changed = ListView.CollectionSource?.Criteria?.Remove(STORED_DATASET_CRITERIA_ID) ?? false;
        }
        else
        {
            try
            {
                // ParseCriteria is used, so bad criteria text throws into the catch block below.
                var criteria = ListView.CollectionSource.ObjectSpace.ToElrivioObjectSpace().ElrivioSession.ParseCriteria(storedFilter.DataSet?.Filter);

                collectionSource = ListView.CollectionSource;
                if (collectionSource != null)
                {
                    if (criteria == null)
                    {
                        changed = collectionSource.Criteria.Remove(STORED_DATASET_CRITERIA_ID);
                    }
                    else
                    {
                        if (collectionSource.Criteria.TryGetValue(STORED_DATASET_CRITERIA_ID, out var current))
                        {
                            // Compared by text, so an equal criterion is not replaced.
                            if (current.ToString().Equals(criteria.ToString()))
                            {
                                changed = false;
                            }
                            else
                            {
                                collectionSource.Criteria[STORED_DATASET_CRITERIA_ID] = criteria;
                                changed = true;
                            }
                        }
                        else
                        {

                            collectionSource.Criteria[STORED_DATASET_CRITERIA_ID] = criteria;
                            changed = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ListView.Model is IElrivioModelListViewWin modelListViewWin)
                {
                    modelListViewWin.StoredDataSetIdOriginal = null;
                    modelListViewWin.StoredDataSetFilter = null;
                    modelListViewWin.StoredDataSetName = null;
                }

                changed = true;
                collectionSource?.Criteria.Remove(STORED_DATASET_CRITERIA_ID);

                if (storedFilter != null)
                {
                    ShowErrorForStoredDataSet(ViewController.Application, storedFilter, ex);
                }
            }
        }
    }

    internal void ShowFavorites(XafApplication application, SingleChoiceActionExecuteEventArgs e)
    {
        // ReloadActionItems is passed along, so the favorites dialog can reload the stored-view
        // items.
        ShowFavorites(application, e, ListView, StoredViewObjectHelper.STORED_VIEW_CAPTION, ReloadActionItems);
    }



    /// <summary>
    /// Yields visible columns only, meaning those with a non-negative Index, in Index order. The
    /// sequence is lazy and is read when callers enumerate it.
    /// </summary>
    public static IEnumerable<StoredColumnData> ToStoredColumns(ListView listView)
    {
        var columns = listView.Model.Columns.Where(x => x.Index != null && x.Index >= 0).OrderBy(x => x.Index);
        foreach (var column in columns)
        {
            var storedColumn = new StoredColumnData();

            storedColumn.Index = column.Index.Value;
            storedColumn.SortIndex = column.SortIndex;
            storedColumn.Id = column.Id;
            storedColumn.PropertyName = column.PropertyName;
            storedColumn.AllowEdit = column.AllowEdit;
            storedColumn.SortOrder = column.SortOrder;
            storedColumn.GroupInterval = column.GroupInterval;
            storedColumn.GroupIndex = column.GroupIndex;
            storedColumn.LookupPropertyName = column.LookupProperty;
            storedColumn.PropertyEditorType = column.PropertyEditorType.FullName;
            storedColumn.Width = column.Width;

            // ContentVisibility is stored only when it differs from the member's own setting, or
            // when the member lacks that interface. A column that matches its member stores no
            // value.
            if (column is IElrivioModelCommonMemberViewItem g)
            {
                if (column.ModelMember is IElrivioModelCommonMemberViewItem def)
                {
                    if (def.ContentVisibility != g.ContentVisibility)
                    {
                        storedColumn.ContentVisibility = g.ContentVisibility;
                    }
                }
                else
                {
                    storedColumn.ContentVisibility = g.ContentVisibility;
                }
            }

            if (column is IModelViewMemberColumnHeader cheader)
            {
                storedColumn.ColumnHeaderContentVisibility = cheader.ColumnHeaderContentVisibility;
                storedColumn.ColumnHeaderImageVariant = cheader.ColumnHeaderImageVariant;
                storedColumn.CustomColumnHeaderImageName = cheader.CustomColumnHeaderImageName;
            }

            if (column is IGridViewColumnAnchor anchor)
            {
                storedColumn.ColumnAnchor = anchor.ColumnAnchor;
            }

            if (column is IModelMemberEmptyDataText emptyDataText)
            {
                storedColumn.EmptyDataText = emptyDataText.EmptyDataText;
            }

            // Summary types are joined in summary Index order. For example, Sum then Count give
            // "Sum,Count", which RestoreColumns splits again.
            if (column.Summary != null && column.Summary.Count > 0)
            {
                storedColumn.Summaries = string.Join(",", column.Summary.OrderBy(x => x.Index).Select(x => x.SummaryType.ToString()));
            }

            yield return storedColumn;
        }
    }

    /// <summary>
    /// Yields only for models with unbound-column support, and only unbound columns with a
    /// non-negative Index, in Index order. Other models yield nothing.
    /// </summary>
    public static IEnumerable<StoredColumnUnboundData> ToStoredUnboundColumns(ListView listView)
    {
        if (listView.Model is IElrivioModelListViewWin listViewWin)
        {
            if (listViewWin.UnboundColumns?.Count > 0)
            {
                foreach (var column in listViewWin.UnboundColumns.Where(x => x.Index != null && x.Index >= 0).OrderBy(x => x.Index.Value))
                {
                    var storedColumn = new StoredColumnUnboundData();
                    storedColumn.Index = column.Index.Value;
                    storedColumn.SortIndex = column.SortIndex;
                    storedColumn.Id = column.Id;
                    storedColumn.DataType = column.DataType.ToString();
                    storedColumn.Expression = column.Expression;
                    storedColumn.Caption = column.Caption;
                    storedColumn.DisplayFormat = column.DisplayFormat;
                    storedColumn.SortOrder = column.SortOrder;
                    storedColumn.GroupIndex = column.GroupIndex;
                    storedColumn.Width = column.Width;

                    yield return storedColumn;
                }
            }
        }
    }

    /// <summary>
    /// Makes the model's columns match the stored set. Model columns whose Id is not among the
    /// valid stored columns are removed, missing ones are added, and every stored property is
    /// written. Unbound columns follow the same rule, then the view reloads its model.
    /// </summary>
    private static void RestoreColumns(ListView listView, IEnumerable<StoredHeaderColumnValidationResult> columns, IEnumerable<StoredColumnUnboundData> unboundColumns)
    {
        var currentColumns = new Dictionary<string, IModelColumn>(20);
        var currentUnboundColumns = new Dictionary<string, IModelUnboundColumn>(20);
        var storedColumns = new Dictionary<string, StoredColumnData>(20);
        var storedUnboundColumns = new Dictionary<string, StoredColumnUnboundData>(20);
        // Only columns that passed validation are kept. A repeated Id keeps the last one.
        foreach (var column in columns.Where(x => x.Result == ValidationResult.Ok))
        {
            storedColumns[column.Column.Id] = column.Column;
        }

        if (unboundColumns != null)
        {
            // Stored unbound columns with a negative Index are ignored and therefore removed from
            // the model below.
            foreach (var column in unboundColumns.Where(x => x.Index >= 0))
            {
                storedUnboundColumns[column.Id] = column;
            }
        }

        // Columns are copied to an array first, because Remove changes the collection being
        // enumerated.
        var originalColumns = listView.Model.Columns.ToArray();
        foreach (var column in originalColumns)
        {
            if (storedColumns.ContainsKey(column.Id))
            {
                currentColumns[column.Id] = column;
            }
            else
            {
                column.Remove();
            }
        }

        if (listView.Model is IElrivioModelListViewWin modelListViewWin)
        {
            if (modelListViewWin.UnboundColumns?.Count > 0)
            {
                var originalUnboundColumns = modelListViewWin.UnboundColumns.ToArray();
                foreach (var column in originalUnboundColumns)
                {
                    if (storedUnboundColumns.ContainsKey(column.Id))
                    {
                        currentUnboundColumns[column.Id] = column;
                    }
                    else
                    {
                        column.Remove();
                    }
                }
            }
        }


        foreach (var column in storedColumns.Values)
        {
            if (!currentColumns.TryGetValue(column.Id, out var existingColumn))
            {
                existingColumn = listView.Model.Columns.AddNode<IModelColumn>(column.Id);
                currentColumns[column.Id] = existingColumn;
            }

            existingColumn.AllowEdit = column.AllowEdit;
            existingColumn.SortOrder = column.SortOrder;
            existingColumn.GroupInterval = column.GroupInterval;
            existingColumn.GroupIndex = column.GroupIndex;
            existingColumn.PropertyName = column.PropertyName;
            existingColumn.Index = column.Index;
            existingColumn.SortIndex = column.SortIndex;
            // Width is written only when stored; otherwise the model keeps its current width.
            if (column.Width.HasValue)
            {
                existingColumn.Width = column.Width.Value;
            }
            existingColumn.PropertyEditorType = GetEditorType(column.PropertyEditorType, nameof(StoredColumnData), nameof(StoredColumnData.Id), column.Id);
            existingColumn.LookupProperty = column.LookupPropertyName;

            if (existingColumn is IElrivioModelCommonMemberViewItem g)
            {
                if (column.ContentVisibility.HasValue)
                {
                    g.ContentVisibility = column.ContentVisibility.Value;
                }
            }

            if (existingColumn is IModelViewMemberColumnHeader cheader)
            {
                cheader.ColumnHeaderContentVisibility = column.ColumnHeaderContentVisibility;
                cheader.ColumnHeaderImageVariant = column.ColumnHeaderImageVariant;
                cheader.CustomColumnHeaderImageName = column.CustomColumnHeaderImageName;
            }

            if (existingColumn is IGridViewColumnAnchor anchor)
            {
                anchor.ColumnAnchor = column.ColumnAnchor;
            }

            if (existingColumn is IModelMemberEmptyDataText emptyDataText)
            {
                emptyDataText.EmptyDataText = column.EmptyDataText;
            }

            // Summaries are rebuilt from the stored text. Unknown names are skipped without using
            // up an index, so "Sum,Bogus,Max" gives Summary0 as Sum and Summary1 as Max. Parsing
            // here is case-sensitive.
            if (existingColumn.Summary != null)
            {
                if (existingColumn.Summary.Count > 0)
                {
                    existingColumn.Summary.ClearNodes();
                }

                var indexS = 0;
                if (!string.IsNullOrWhiteSpace(column.Summaries))
                {
                    foreach (var summary in column.Summaries.Split(','))
                    {
                        if (Enum.TryParse<SummaryType>(summary, out var result))
                        {
                            var sum = existingColumn.Summary.AddNode<IModelColumnSummaryItem>("Summary" + indexS);
                            sum.Index = indexS;
                            sum.SummaryType = result;
                            indexS++;
                        }
                    }
                }
            }
        }

        if (listView.Model is IElrivioModelListViewWin modelListViewWin2)
        {
            if (storedUnboundColumns.Count > 0)
            {
                // Unbound columns are added and set under the empty aspect. The previous aspect is
                // restored in finally, even if setting a column throws.
                var currentApplication = (ModelApplicationBase)modelListViewWin2.Application;
                var current = currentApplication.CurrentAspect;
                try
                {
                    currentApplication.SetCurrentAspect(string.Empty);

                    foreach (var column in storedUnboundColumns.Values)
                    {
                        if (!currentUnboundColumns.TryGetValue(column.Id, out var existingColumn))
                        {
                            existingColumn = modelListViewWin2.UnboundColumns.AddNode<IModelUnboundColumn>(column.Id);
                            currentUnboundColumns[column.Id] = existingColumn;
                        }

                        existingColumn.SortOrder = column.SortOrder;
                        existingColumn.GroupIndex = column.GroupIndex;
                        existingColumn.Index = column.Index;
                        existingColumn.SortIndex = column.SortIndex;
                        existingColumn.Expression = column.Expression;
                        existingColumn.Caption = column.Caption;
                        existingColumn.CustomPropertyKey = column.CustomPropertyKey;
                        // Parsed case-insensitively; any unknown data type falls back to String.
                        if (Enum.TryParse<UnboundColumnDataType>(column.DataType, true, out var type))
                        {
                            existingColumn.DataType = type;
                        }
                        else
                        {
                            existingColumn.DataType = UnboundColumnDataType.String;
                        }
                        if (column.Width.HasValue)
                        {
                            existingColumn.Width = column.Width.Value;
                        }

                        if (!string.IsNullOrWhiteSpace(column.DisplayFormat))
                        {
                            existingColumn.DisplayFormat = column.DisplayFormat;
                        }
                    }
                }
                finally
                {
                    currentApplication.SetCurrentAspect(current);
                }
            }
        }

        // Reloads the list view from the changed model so that removed and added columns take
        // effect.
        listView.LoadModel();
    }

    /// <summary>
    /// Runs the frame's reset action when the controller was found. Otherwise it throws with the
    /// list view's Id, or "null_view" when there is no list view.
    /// </summary>
    internal void ResetViewSettings()
    {
        var action = _resetViewSettingsController;
        if (action != null)
        {
            action.ResetViewSettingsAction.DoExecute();
        }
        else
        {
            var viewId = "null_view";
            if (ListView != null)
            {
                viewId = ListView.Id;
            }

            throw new InvalidOperationException(string.Format(Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_StoredListViewAction_Execute_UnableToResetViewSettings, viewId));
        }
    }
}
