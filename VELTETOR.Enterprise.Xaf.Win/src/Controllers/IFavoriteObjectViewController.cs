/*
 * Lets users of a Windows XAF app mark objects of IFavoriteObject types as their own favorites,
 * and assign them to or remove them from other users' favorites. In detail views, two actions
 * toggle the current object's state through a unit of work, then clear the favorite cache and
 * reload dashboard items. In main list views whose model flag ShowFavoriteColumn is set,
 * OnViewControlsCreated adds an unbound check-box column and hooks grid, mouse and tooltip events;
 * the wrapper holding those handlers is kept in a field so UnregisterWrapperEvents can detach them
 * before re-registering and on deactivation. Further actions toggle a master-detail
 * favorite-management layout or pick users in a popup lookup list. For StoredView and
 * DashboardData views, refreshing rebuilds a stored-object cache. Objects cloned from a list view
 * are marked favorite when their object space commits.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.Utils.Controls;
using DevExpress.Utils.DPI.Internal;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Code.Cloning;
using VELTETOR.Enterprise.Xaf.Code.StoredObjects;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.Favorites;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using ListView = DevExpress.ExpressApp.ListView;

/// <summary>
///   Controller for handling views with <see cref="IFavoriteObject" />.
/// </summary>
public class IFavoriteObjectViewController : ElrivioWinViewController
{
    /// <summary>
    ///   Name of the unbound, <see cref="DevExpress.XtraGrid.Columns.GridColumn" /> with favorite state.
    /// </summary>
    public const string FAVORITE_COLUMN_FIELDNAME = "Unbound_Favorite_Column";

    /// <summary>
    /// Grid wrapper whose view and tooltip controller currently carry this controller's handlers,
    /// or null when none are attached. Keeping it lets UnregisterWrapperEvents detach from exactly
    /// the grid that was subscribed, even after the view has created new controls.
    /// </summary>
    private IGridListWrapper? _wrapperWithRegisteredEvents;
    /// <summary>
    /// Set only for StoredView and DashboardData views, so OnDeactivated can unsubscribe
    /// RefreshAction_Executing from the same controller it was attached to.
    /// </summary>
    private RefreshController? _refreshController;

    /// <summary>
    ///   Controller for handling cloning of <see cref="XafPersistentObject" />.
    /// </summary>
    private ElrivioCloneObjectViewController? _cloneObjectViewController;

    /// <summary>
    ///   Raised when the user has (un)marked object as favorite.
    /// </summary>
    public event EventHandler? FavoriteObjectChanged;

    /// <summary>
    ///   Gets a ELRIVIO action which mark/assign objects as my favorite.
    /// </summary>
    public ElrivioSimpleAction MarkAsFavoriteAction { get; private set; } = null!;

    /// <summary>
    ///   Gets a ELRIVIO action which remove objects from my favorites.
    /// </summary>
    public ElrivioSimpleAction RemoveFromFavoritesAction { get; private set; } = null!;

    /// <summary>
    ///   Gets a ELRIVIO action which displays an <see cref="GridListEditor">GridListEditor</see> unbound column in the
    ///   <see cref="DetailView">ListView</see>.
    /// </summary>
    public ElrivioSimpleAction ShowFavoriteColumnAction { get; private set; } = null!;

    /// <summary>
    ///   Gets a ELRIVIO action which hides an <see cref="GridListEditor">GridListEditor</see> unbound column in the
    ///   <see cref="DetailView">ListView</see>.
    /// </summary>
    public ElrivioSimpleAction HideFavoriteColumnAction { get; private set; } = null!;

    /// <summary>
    ///   Gets a ELRIVIO action which assign selected objects to the other user's favorites.
    /// </summary>
    public ElrivioPopupWindowAction AssignFavoriteUsersAction { get; private set; } = null!;

    /// <summary>
    ///   Gets a ELRIVIO action which remove selected objects from the other user's favorites.
    /// </summary>
    public ElrivioPopupWindowAction RemoveFavoriteUsersAction { get; private set; } = null!;

    /// <summary>
    ///   Gets a ELRIVIO action which show the appropriate '<see cref="ListView">ListView</see>' in the
    ///   '<see cref="DetailView">MasterDetailView</see>'.
    /// </summary>
    public ElrivioSimpleAction FavoriteManagementViewAction { get; private set; } = null!;

    /// <summary>
    ///   Initializes a new instance of the <see cref="IFavoriteObjectViewController" /> class.
    /// </summary>
    public IFavoriteObjectViewController()
    {
        // With TargetObjectType set, XAF activates this controller only for views whose object
        // type implements IFavoriteObject.
        TargetObjectType = typeof(IFavoriteObject);
    }

    /// <inheritdoc />
    protected override void OnActivated()
    {
        base.OnActivated();

        if (View?.ObjectTypeInfo != null)
        {
            // The refresh hook is limited to these two types because RefreshAction_Executing can
            // only rebuild the stored-object cache for StoredView or DashboardData.
            if (View.ObjectTypeInfo.Type == typeof(StoredView) ||
                View.ObjectTypeInfo.Type == typeof(DashboardData))
            {
                _refreshController = Frame.GetController<RefreshController>();

                if (_refreshController?.RefreshAction != null)
                {
                    _refreshController.RefreshAction.Executing += RefreshAction_Executing;
                }
            }
        }

        // Subscribed for every favorite view; CloneObjectViewController_CustomShowClonedObject
        // decides per cloned object whether to act.
        _cloneObjectViewController = Frame.GetController<ElrivioCloneObjectViewController>();

        if (_cloneObjectViewController != null)
        {
            _cloneObjectViewController.CustomShowClonedObject += CloneObjectViewController_CustomShowClonedObject;
        }

        if (this.IsListView(out var listView) == true)
        {
            // Disable the FavoriteManagementViewAction action when the ListView has not
            // the appropriate MasterDetailView.
            if (IsApplicableForFavoritesManagementView() == false)
            {
                // The key text records the reason the action is hidden. The early return skips the
                // icon update, which only matters while the action can be shown.
                FavoriteManagementViewAction.Active["Has master detail view with Id '" + GetFavoriteManagementViewId() + "'"]
                    = false;

                return;
            }

            // Sets the icon from the model's current MasterDetailMode, so it already matches the
            // layout when the view opens.
            UpdateFavoriteManagementViewActionImageName(listView);
        }
    }

    /// <inheritdoc />
    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // Runs before any new subscription, so re-created controls neither leave handlers on an
        // old grid nor get them twice on the same grid.
        UnregisterWrapperEvents();

        // Treats a view as a main list view when its Id has no "lookup" and exactly one
        // underscore. For example, "Contact_ListView" passes, "Contact_LookupListView" fails on
        // "lookup", and "Contact_Orders_ListView" fails with two underscores.
        // UpdateFavoriteActions applies the same test.
        if ((this.IsListView(out var listView) == true) &&
            (listView.Id.Contains("lookup", StringComparison.InvariantCultureIgnoreCase) == false) &&
            (listView.Id.Count(x => x == '_') == 1))
        {
            // All three must hold: the model exposes the flag, the flag is on, and the list editor
            // is a grid that yields a wrapper.
            if ((listView.Model is IModelFavoriteColumnListView modelFavoriteColumnListView) &&
                modelFavoriteColumnListView.ShowFavoriteColumn &&
                (IsGridListEditor(out var wrapper) == true))
            {
                // The column and all its handlers are set up only when the frame template can
                // scale for DPI.
                if (Frame?.Template is IScaleDpiProvider providerTemplate)
                {
                    #region Favorite column

                    // The column is added once per GridView; if it already exists it is kept as it
                    // was and only the handlers are attached again.
                    if (wrapper.GridView.Columns[FAVORITE_COLUMN_FIELDNAME] == null)
                    {
                        var unboundColumn = wrapper.GridView.Columns.AddField(FAVORITE_COLUMN_FIELDNAME);
                        unboundColumn.Caption = LocalizationResource.Favorite;
                        unboundColumn.Visible = true;
                        // VisibleIndex 0 places the column at the far left.
                        unboundColumn.VisibleIndex = 0;
                        // An unbound bool column has no field in the data source; the grid asks
                        // CustomUnboundColumnData for each row's value.
                        unboundColumn.UnboundDataType = typeof(bool);
                        // Widths are given at 100% scale and scaled to the current DPI. At 150%,
                        // for example, 90 becomes 135, within a range of 75 to 150.
                        unboundColumn.MaxWidth = providerTemplate.ScaleDPI.ScaleHorizontal(100);
                        unboundColumn.MinWidth = providerTemplate.ScaleDPI.ScaleHorizontal(50);
                        unboundColumn.Width = providerTemplate.ScaleDPI.ScaleHorizontal(90);
                        // Filtering is turned off for the computed column. Sorting stays on and
                        // orders rows by the unbound values.
                        unboundColumn.OptionsFilter.AllowFilter = false;
                        unboundColumn.OptionsFilter.AllowAutoFilter = false;
                        unboundColumn.OptionsColumn.AllowSort = DefaultBoolean.True;

                        // A standard check box renders the bool value and is the cell the user
                        // clicks to toggle it.
                        RepositoryItemBooleanEdit repositoryItemCheckEdit = new();
                        repositoryItemCheckEdit.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Standard;
                        unboundColumn.ColumnEdit = repositoryItemCheckEdit;
                    }

                    // Subscribed also when the column was kept, since UnregisterWrapperEvents removed
                    // the handler from the same grid.
                    wrapper.GridView.CustomUnboundColumnData += GridView_CustomUnboundColumnData;
                    // MouseMove switches the cursor over favorite cells; RowCellClick does the
                    // toggling.
                    wrapper.GridView.MouseMove += GridView_MouseMove;
                    wrapper.GridView.RowCellClick += GridView_RowCellClick;

                    // A tooltip controller is created when the grid has none, so that
                    // GetActiveObjectInfo can be hooked.
                    if (wrapper.GridControl.ToolTipController == null)
                    {
                        wrapper.GridControl.ToolTipController = new ToolTipController();
                    }

                    wrapper.GridControl.ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
                    // Remembered so that UnregisterWrapperEvents can later remove exactly these
                    // handlers.
                    _wrapperWithRegisteredEvents = wrapper;

                    #endregion
                }
            }
        }
    }

    /// <inheritdoc />
    protected override void OnDeactivated()
    {
        // Grid handlers are detached before the base deactivation, along with the refresh and
        // clone subscriptions made in OnActivated.
        UnregisterWrapperEvents();

        if (_refreshController?.RefreshAction != null)
        {
            _refreshController.RefreshAction.Executing -= RefreshAction_Executing;
        }

        if (_cloneObjectViewController != null)
        {
            _cloneObjectViewController.CustomShowClonedObject -= CloneObjectViewController_CustomShowClonedObject;
        }

        base.OnDeactivated();
    }

    /// <summary>
    ///   Unregisters the grid events registered for the favorite column.
    /// </summary>
    private void UnregisterWrapperEvents()
    {
        // Each part of the wrapper is checked for null before unsubscribing, so a grid whose view
        // or control is already gone is skipped without error.
        if (_wrapperWithRegisteredEvents != null)
        {
            if (_wrapperWithRegisteredEvents.GridView != null)
            {
                _wrapperWithRegisteredEvents.GridView.CustomUnboundColumnData -= GridView_CustomUnboundColumnData;
                _wrapperWithRegisteredEvents.GridView.MouseMove -= GridView_MouseMove;
                _wrapperWithRegisteredEvents.GridView.RowCellClick -= GridView_RowCellClick;
            }

            if ((_wrapperWithRegisteredEvents.GridControl != null) &&
                (_wrapperWithRegisteredEvents.GridControl.ToolTipController != null))
            {
                _wrapperWithRegisteredEvents.GridControl.ToolTipController.GetActiveObjectInfo -= ToolTipController_GetActiveObjectInfo;
            }

            // Clearing the field makes repeated calls, from OnViewControlsCreated and
            // OnDeactivated, do nothing.
            _wrapperWithRegisteredEvents = null;
        }
    }

    /// <summary>
    ///   ToolTipController event handler. Handles showing favorites tooltip.
    /// </summary>
    private void ToolTipController_GetActiveObjectInfo(
        object sender,
        ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        // Shows a tooltip only when the mouse is over a data-row cell of the favorite column in a
        // GridView; everywhere else e.Info is left unset.
        if (e.SelectedControl is GridControl gridControl)
        {
            if (gridControl.MainView is GridView view)
            {
                GridHitInfo hitInfo = view.CalcHitInfo(e.ControlMousePosition);

                if (hitInfo.InRowCell == true && hitInfo.InDataRow == true)
                {
                    if (hitInfo.Column?.FieldName == FAVORITE_COLUMN_FIELDNAME)
                    {
                        // The cell value comes from CustomUnboundColumnData, so true means the row
                        // is already a favorite and the text offers removal; false offers adding.
                        string info =
                            (bool)view.GetRowCellValue(hitInfo.RowHandle, hitInfo.Column)
                                ? LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ToolTipController_GetActiveObjectInfo_RemoveFromFavorites
                                : LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ToolTipController_GetActiveObjectInfo_AddToFavorites;

                        // A new Guid is used as the tooltip's object key on each call.
                        e.Info = new ToolTipControlInfo(Guid.NewGuid(), info);
                    }
                }
            }
        }
    }

    /// <summary>
    ///   Event handler for the <see cref="GridView.RowCellClick" />.
    /// </summary>
    private void GridView_RowCellClick(object sender, RowCellClickEventArgs e)
    {
        // Acts only on favorite-column cells in rows with a handle of 0 or more; XtraGrid uses
        // negative handles for group and new-item rows.
        if (e.Column?.FieldName == FAVORITE_COLUMN_FIELDNAME)
        {
            if (e.RowHandle >= 0)
            {
                // The selection is read before the update. With several objects selected, the
                // clicked cell's state decides the new state for all of them.
                var selectedObjects = this.GetSelectedObjects<IFavoriteObject>().ToArray();

                if (selectedObjects.Length > 0)
                {
                    var gridView = sender as ElrivioGridView;

                    try
                    {
                        // BeginUpdate and EndUpdate sit in try/finally, so the grid resumes
                        // updating even when the save throws.
                        gridView!.BeginUpdate();
                        var favoriteObject = gridView.GetRow(e.RowHandle) as IFavoriteObject;
                        // The new state is the inverse of the clicked cell. An unchecked cell, for
                        // example, gives markAsFavorite true.
                        var markAsFavorite = !(bool)e.CellValue;

                        using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
                        {
                            // With a single selection, the clicked row's own object (its business
                            // model type and Guid) is updated; with several, the batch overload
                            // updates every selected object.
                            if (selectedObjects.Length == 1)
                            {
                                FavoriteObjectManager.UpdateFavorite(
                                    uow,
                                    favoriteObject!.ToBusinessModelType(),
                                    favoriteObject.Guid,
                                    markAsFavorite);
                            }
                            else
                            {
                                FavoriteObjectManager.UpdateFavorite(uow, selectedObjects, markAsFavorite);
                            }

                            // The commit happens inside the using block, so the change is stored
                            // before the cache is cleared below.
                            uow.CommitChanges();
                        }

                        // The cache is cleared through the first selected object's session after
                        // the commit, so later IsMyFavorite calls see the new state.
                        FavoriteObjectManager.ClearMyFavoriteCache(selectedObjects[0].ElrivioSession, null);
                    }
                    finally
                    {
                        gridView!.EndUpdate();
                    }

                    // Reloads dashboards and raises FavoriteObjectChanged, as the detail-view
                    // actions also do.
                    RealodFavoriteActionItems();

                    // In the Favorites Management View reload whole ListView, in order to add/remove object to/from the DetailView.
                    if (IsApplicableForFavoritesManagementView() == true)
                    {
                        if (this.IsListView(out var listView) == true)
                        {
                            if (listView.IsMasterDetailModeEnabled() == true)
                            {
                                // In the favorite-management layout with its detail pane open, the
                                // whole object space is refreshed so the detail part shows the
                                // changed favorites.
                                ObjectSpace.Refresh();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///   Event handler for the <see cref="ControlNavigator.MouseMove" />.
    /// </summary>
    private void GridView_MouseMove(
        object sender,
        MouseEventArgs e)
    {
        // The handler is only attached to this controller's grid view, so the sender is assumed to
        // be an ElrivioGridView.
        var gridView = sender as ElrivioGridView;
        // Shows the hand cursor only over favorite cells in data rows; headers, other columns and
        // empty space get the default cursor.
        GridHitInfo hitInfo = gridView!.CalcHitInfo(e.Location);

        if (hitInfo.InDataRow == true)
        {
            if (hitInfo.Column?.FieldName == FAVORITE_COLUMN_FIELDNAME)
            {
                gridView.GridControl.Cursor = DXCursors.Hand;
            }
            else
            {
                gridView.GridControl.Cursor = Cursors.Default;
            }
        }
        else
        {
            gridView.GridControl.Cursor = Cursors.Default;
        }
    }

    /// <summary>
    ///   Event handler for the <see cref="GridView.CustomUnboundColumnData" />.
    /// </summary>
    private void GridView_CustomUnboundColumnData(
        object sender,
        CustomColumnDataEventArgs e)
    {
        // Each time the grid asks for the favorite column's value, it is computed from
        // IsMyFavorite. Rows that are not IFavoriteObject leave e.Value unset.
        if (e.Column.FieldName == FAVORITE_COLUMN_FIELDNAME)
        {
            if (e.Row is IFavoriteObject favoriteObject)
            {
                e.Value = FavoriteObjectManager.IsMyFavorite(favoriteObject);
            }
        }
    }

    /// <summary>
    ///   Can e invoked to create all actions in the <see cref="ViewController" />.
    /// </summary>
    /// <param name="factory">The factory to use when creating actions.</param>
    protected override void CreateActionsCore(XafActionFactory factory)
    {
        // The Mark and Remove actions target detail views. The Show and Hide column actions target
        // list views and sit under ViewOperations.
        base.CreateActionsCore(factory);

        MarkAsFavoriteAction = factory
            .CreateSimpleAction("MarkAsFavoriteAction")
            .SetTargetViewType(ViewType.DetailView)
            .OnExecute(MarkAsFavoriteActionOnExecute)
            .Build();

        RemoveFromFavoritesAction = factory
            .CreateSimpleAction("RemoveFromFavoritesAction")
            .SetTargetViewType(ViewType.DetailView)
            .OnExecute(RemoveFromFavoritesActionOnExecute)
            .Build();

        ShowFavoriteColumnAction = factory
            .CreateSimpleAction("ShowFavoriteColumnAction")
            .SetCategory("ViewOperations")
            .SetTargetViewType(ViewType.ListView)
            .OnExecute(ShowFavoriteColumnActionOnExecute)
            .Build();

        HideFavoriteColumnAction = factory
            .CreateSimpleAction("HideFavoriteColumnAction")
            .SetCategory("ViewOperations")
            .SetTargetViewType(ViewType.ListView)
            .OnExecute(HideFavoriteColumnActionOnExecute)
            .Build();

        // The management and user-assignment actions are not secured, sit under Tools, and are
        // nested at the root.
        FavoriteManagementViewAction = factory
            .CreateSimpleAction("FavoriteManagementViewAction", SecurityMode.NotSecured)
            .SetCategory("Tools")
            .SetNesting(Nesting.Root)
            .SetTargetViewType(ViewType.ListView)
            .OnExecute(FavoriteManagementViewActionOnExecute)
            .Build();

        // RequireMultipleObjects enables the action once at least one object is selected; the
        // object space is refreshed after it runs so the list shows the changes.
        AssignFavoriteUsersAction = factory
            .CreatePopupWindowAction("AssignFavoriteUsersAction", SecurityMode.NotSecured)
            .SetCategory("Tools")
            .SetNesting(Nesting.Root)
            .SetTargetViewType(ViewType.ListView)
            .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
            .SetObjectSpaceRefreshAfterExecution()
            .OnCreatePopupWindow(AssignFavoriteUsersActionPopupWindow)
            .OnExecute(AssignFavoriteUsersActionOnExecute)
            .Build();

        RemoveFavoriteUsersAction = factory
            .CreatePopupWindowAction("RemoveFavoriteUsersAction", SecurityMode.NotSecured)
            .SetCategory("Tools")
            .SetNesting(Nesting.Root)
            .SetTargetViewType(ViewType.ListView)
            .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
            .SetObjectSpaceRefreshAfterExecution()
            .OnCreatePopupWindow(RemoveFavoriteUsersActionPopupWindow)
            .OnExecute(RemoveFavoriteUsersActionOnExecute)
            .Build();
    }

    /// <inheritdoc />
    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        // Favorite availability is recomputed whenever the base class recomputes action
        // availability.
        base.UpdateActionAvailability(changeInvoker);
        UpdateFavoriteActions();
    }

    /// <summary>
    ///   Update actions availability.
    /// </summary>
    private void UpdateFavoriteActions()
    {
        // In a detail view, exactly one of Mark and Remove is active, chosen by whether the
        // current object is already my favorite; with no current object both are inactive.
        if (this.IsDetailView() == true)
        {
            var current = this.GetCurrentObject<IFavoriteObject>();
            var containsObject = (current != null) && FavoriteObjectManager.IsMyFavorite(current);

            this.MarkAsFavoriteAction.Active["Object is already my favorite"] =
                (current != null) && (containsObject == false);

            this.RemoveFromFavoritesAction.Active["Object is not my favorite"] =
                (current != null) && containsObject;
        }
        else if (this.IsListView(out var listView) == true)
        {
            if (listView.Model is IModelFavoriteColumnListView modelFavoriteColumnListView)
            {
                // The same main-view test that OnViewControlsCreated uses, so the column actions
                // appear only where the column can actually be built.
                var isMainView =
                    (listView.Id.Contains("lookup", StringComparison.InvariantCultureIgnoreCase) == false) &&
                    (listView.Id.Count(x => x == '_') == 1);

                this.ShowFavoriteColumnAction.Active["Must be main ListView"] = isMainView;
                this.HideFavoriteColumnAction.Active["Must be main ListView"] = isMainView;

                // Show is active only while the column is hidden, and Hide only while it is shown.
                // In a main view with the column shown, for example, Show is false and Hide is
                // true. Both are also gated by the main-view key.
                this.ShowFavoriteColumnAction.Active["Favorite column is already shown"] =
                    !modelFavoriteColumnListView.ShowFavoriteColumn;

                this.HideFavoriteColumnAction.Active["Favorite column is already hidden"] =
                    modelFavoriteColumnListView.ShowFavoriteColumn;
            }
            else
            {
                // Models without the flag can't show the column, so both column actions are
                // hidden.
                this.ShowFavoriteColumnAction.Active["ListView.Model is IModelFavoriteColumnListView"] = false;
                this.HideFavoriteColumnAction.Active["ListView.Model is IModelFavoriteColumnListView"] = false;
            }
        }
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void ShowFavoriteColumnActionOnExecute(SimpleExecuteContext context)
    {
        // UpdateFavoriteActions only activates this action when the model implements
        // IModelFavoriteColumnListView.
        var modelFavoriteColumnListView =
            ElrivioInvalidOperationException.ThrowIfNotType<IModelFavoriteColumnListView>(this.GetListView().Model, "listView.Model");

        modelFavoriteColumnListView.ShowFavoriteColumn = true;
        // OnViewControlsCreated reads this flag and builds the column and its handlers only while
        // it is true.
        Frame.RecreateFrameView();
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void HideFavoriteColumnActionOnExecute(SimpleExecuteContext context)
    {
        var modelFavoriteColumnListView =
            ElrivioInvalidOperationException.ThrowIfNotType<IModelFavoriteColumnListView>(this.GetListView().Model, "listView.Model");

        // With the flag false, OnViewControlsCreated still unregisters any old handlers but adds
        // no new ones.
        modelFavoriteColumnListView.ShowFavoriteColumn = false;
        Frame.RecreateFrameView();
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void RemoveFromFavoritesActionOnExecute(SimpleExecuteContext context)
    {
        // Shared path with MarkAsFavoriteAction; only the target state differs.
        ExecuteFavoriteAction(false);
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void MarkAsFavoriteActionOnExecute(SimpleExecuteContext context)
    {
        ExecuteFavoriteAction(true);
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void ExecuteFavoriteAction(bool isFavorite)
    {
        // The actions that reach this point are only active when a current object exists (see
        // UpdateFavoriteActions).
        var current = this.GetCurrentObject<IFavoriteObject>();

        using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
        {
            // The change is written in its own unit of work and committed at once, separate from
            // the view's ObjectSpace.
            FavoriteObjectManager.UpdateFavorite(uow, current!.ToBusinessModelType(), current.Guid, isFavorite);
            uow.CommitChanges();
        }

        // Clear the favorite object cache.
        FavoriteObjectManager.ClearMyFavoriteCache(current!.ElrivioSession);
        // Runs after the cache is cleared, so IsMyFavorite returns the new state and Mark and
        // Remove swap.
        UpdateFavoriteActions();

        // Reload DashboardItems and IFavoriteObject ListView, so changes can be reflected immediately.
        RealodFavoriteActionItems();
    }

    /// <summary>
    ///   Reload DashboardItems and IFavoriteObject ListView, so changes can be reflected immediately.
    /// </summary>
    private void RealodFavoriteActionItems()
    {
        // Forces dashboards to reload from the database so they include the commit, then notifies
        // FavoriteObjectChanged subscribers.
        Application.MainWindow.GetController<GeneralWinMainWindowController>().ReloadDashboardItems(forceDatabaseReload: true);
        FavoriteObjectChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void RefreshAction_Executing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Any type other than StoredView maps to DashboardData; OnActivated subscribes this
        // handler only for those two types.
        StoredObjectType storedObjectType =
            View?.ObjectTypeInfo?.Type == typeof(StoredView)
                ? StoredObjectType.StoredView
                : StoredObjectType.DashboardData;

        // Runs on Executing, so the cache is rebuilt before the refresh itself. The session is
        // taken from the ObjectSpace cast to IElrivioSessionProvider.
        StoredObjectCacheManager.RecraeteCache(((IElrivioSessionProvider)ObjectSpace).ElrivioSession, storedObjectType);
    }

    /// <summary>
    ///   Event handler -&gt; Show <see cref="DetailView" /> within the <b>Clone</b> action, when the
    ///   <see cref="XafPersistentObject" /> is in the Dashboard or StoredView.
    /// </summary>
    private void CloneObjectViewController_CustomShowClonedObject(object? sender, CustomShowClonedObjectEventArgs e)
    {
        object clonedObject = e.ClonedObject;

        if (clonedObject is IFavoriteObject dataObject)
        {
            // A cloned DashboardData is shown in "DashboardData_DetailView", and Handled marks the
            // display as done. This branch does not exclude the list-view branch below.
            if (dataObject is DashboardData)
            {
                var dashboardViewId = "DashboardData_DetailView";

                e.ShowViewParameters.CreatedView =
                    Application.CreateDetailView(e.TargetObjectSpace, dashboardViewId, true, e.ClonedObject);

                e.Handled = true;
            }

            // When cloning from a list view, the clone is marked favorite while its object space
            // commits.
            if (View is ListView)
            {
                // The three handlers are declared as null first so each lambda can refer to the
                // others. Whichever of Committed or Disposed comes first removes all three. The
                // mark therefore happens on the first commit only, and the object space releases
                // the closures that capture e and dataObject.
                EventHandler? disposedHandler = null;
                EventHandler<System.ComponentModel.CancelEventArgs>? committingHandler = null;
                EventHandler? commitedEventHandler = null;

                committingHandler = new EventHandler<System.ComponentModel.CancelEventArgs>(
                    (innerSender, innerArgs) =>
                    {
                        FavoriteObjectManager.UpdateFavorite(dataObject, true);
                    });

                commitedEventHandler = new EventHandler(
                    (innderSender, innerArgs) =>
                    {
                        e.TargetObjectSpace.Committed -= commitedEventHandler;
                        e.TargetObjectSpace.Committing -= committingHandler;
                        e.TargetObjectSpace.Disposed -= disposedHandler;
                    });

                disposedHandler = new EventHandler(
                    (innerSender, innerArgs) =>
                    {
                        e.TargetObjectSpace.Committed -= commitedEventHandler;
                        e.TargetObjectSpace.Committing -= committingHandler;
                        e.TargetObjectSpace.Disposed -= disposedHandler;
                    });

                e.TargetObjectSpace.Committing += committingHandler;
                e.TargetObjectSpace.Disposed += disposedHandler;
                e.TargetObjectSpace.Committed += commitedEventHandler;
            }
        }
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void AssignFavoriteUsersActionOnExecute(PopupWindowExecuteContext context)
    {
        // Every chosen user gets all selected favorite objects, loaded through the popup's object
        // space. For example, 2 users and 3 objects give two UpdateFavorite calls of 3 objects
        // each. Selected items that are not PermissionPolicyUser are dropped by OfType.
        if (context.PopupWindowView is ListView userListView)
        {
            if ((userListView.SelectedObjects != null) && (userListView.SelectedObjects.Count > 0))
            {
                var chosenUsers = userListView.GetSelectedObjects().OfType<PermissionPolicyUser>().ToArray();
                var favoriteObjects = this.GetSelectedObjects<IFavoriteObject>(context.ObjectSpace).ToArray();

                foreach (var user in chosenUsers)
                {
                    FavoriteObjectManager.UpdateFavorite(favoriteObjects, true, user.Id);
                }
            }
        }
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void AssignFavoriteUsersActionPopupWindow(PopupWindowCreateContext context)
    {
        // The popup lists users through the lookup list view, with a collection source in the
        // popup's object space.
        var collectionSourceBase = Application.CreateCollectionSource(
            context.ObjectSpace,
            typeof(PermissionPolicyUser),
            "PermissionPolicyUser_LookupListView");

        context.ObjectToShow = Application.CreateListView(
            "PermissionPolicyUser_LookupListView",
            collectionSourceBase,
            isRoot: true);
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void RemoveFavoriteUsersActionOnExecute(PopupWindowExecuteContext context)
    {
        // Mirrors AssignFavoriteUsersActionOnExecute, passing false so the chosen users lose the
        // selected objects as favorites.
        if (context.PopupWindowView is ListView userListView)
        {
            if ((userListView.SelectedObjects != null) && (userListView.SelectedObjects.Count > 0))
            {
                var chosenUsers = userListView.GetSelectedObjects().OfType<PermissionPolicyUser>().ToArray();
                var favoriteObjects = this.GetSelectedObjects<IFavoriteObject>(context.ObjectSpace).ToArray();

                foreach (var user in chosenUsers)
                {
                    FavoriteObjectManager.UpdateFavorite(favoriteObjects, false, user.Id);
                }
            }
        }
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void RemoveFavoriteUsersActionPopupWindow(PopupWindowCreateContext context)
    {
        // Unlike the assign popup, this list is narrowed to users who already have at least one of
        // the selected objects as a favorite.
        var objectSpace = Application.CreateElrivioObjectSpace();

        CollectionSourceBase collectionSource = this.Application.CreateCollectionSource(
            objectSpace,
            typeof(PermissionPolicyUser),
            "PermissionPolicyUser_LookupListView");

        HashSet<BusinessModelType> businessModelTypes = new(10);
        HashSet<Guid> guids = new(10);
        foreach (var favoriteObject in this.GetSelectedObjects<IFavoriteObject>())
        {
            // The check runs before adding, so at most 1000 Guids go into the criteria below.
            if (guids.Count >= 1000)
            {
                break; // Limit (IN parameter) is 1000 values
            }

            businessModelTypes.Add(favoriteObject.ToBusinessModelType());
            guids.Add(favoriteObject.Guid);
        }

        StringBuilder stringBuilderGuid = new(50);

        // Builds the right side of the ObjectGuid comparison. One Guid gives "= {guid}". Several
        // give a quoted IN list whose trailing ", " is cut by Remove: "IN ('a', 'b', " becomes "IN
        // ('a', 'b')". The action requires a selection, so at least one Guid is expected.
        if (guids.Count == 1)
        {
            stringBuilderGuid.Append($"= {{{guids.First().ToString()}}}");
        }
        else
        {
            stringBuilderGuid.Append($"IN (");
            foreach (var guid in guids)
            {
                stringBuilderGuid.Append($"'{guid}', ");
            }

            stringBuilderGuid.Remove(stringBuilderGuid.Length - 2, 2);
            stringBuilderGuid.Append($")");
        }

        // The view's full type name is placed into the criteria text as written below.
        var viewClassFullName = View.ObjectTypeInfo?.FullName;

        // Get all users that have some of the selected objects in favorite users collection.
        CriteriaOperator criteriaOperatorParsed = context.ObjectSpace
            .ParseCriteria($"[<UserToFavoriteObjectLink>][UserId = ^.Id AND ObjectType = ##VELTETOR_ModelType#{viewClassFullName}# AND ObjectGuid {stringBuilderGuid}]");

        // The free join [<UserToFavoriteObjectLink>] with ^.Id keeps users that have a matching
        // link. The same criteria is also stored in the context metadata under "Criteria".
        collectionSource.Criteria["Existing favorite users"] = criteriaOperatorParsed;
        context.SetMetadataValue("Criteria", criteriaOperatorParsed);

        context.ObjectToShow = Application.CreateListView(
            "PermissionPolicyUser_LookupListView",
            collectionSource,
            isRoot: true);
    }

    /// <summary>
    ///   Execute action
    /// </summary>
    private void FavoriteManagementViewActionOnExecute(SimpleExecuteContext context)
    {
        // OnActivated normally hides this action in such views, so reaching this point signals a
        // mismatched model.
        if (IsApplicableForFavoritesManagementView() == false)
        {
            throw new InvalidOperationException(
                "View is not applicable for this action! ListView must have MasterDetailView with Id '" +
                GetFavoriteManagementViewId() + "'");
        }

        if (this.IsListView(out var listView) == true)
        {
            // Toggles the layout. List-only switches to list plus detail, with the split at 65
            // percent and SplitterPosition -1; any other mode goes back to list-only.
            if (listView.Model.MasterDetailMode == MasterDetailMode.ListViewOnly)
            {
                listView.Model.MasterDetailMode = MasterDetailMode.ListViewAndDetailView;
                listView.Model.SplitLayout.RelativePosition = 65f /* Percent */;
                listView.Model.SplitLayout.SplitterPosition = -1;
            }
            else
            {
                listView.Model.MasterDetailMode = MasterDetailMode.ListViewOnly;
            }

            Frame.RecreateFrameView();
            // Called after recreating the view so the icon follows the new mode.
            UpdateFavoriteManagementViewActionImageName(listView);
        }
    }

    /// <summary>
    ///   Update the <see cref="IFavoriteObjectViewController.FavoriteManagementViewAction" /> ImageName after
    ///   execution action. Change between black and yellow icon.
    /// </summary>
    private void UpdateFavoriteManagementViewActionImageName(ListView listView)
    {
        // A black icon means the detail pane is closed; yellow means it is open.
        if (listView.Model.MasterDetailMode == MasterDetailMode.ListViewOnly)
        {
            FavoriteManagementViewAction.ImageName = "Action_FavoriteManagementView;Black";
        }
        else
        {
            FavoriteManagementViewAction.ImageName = "Action_FavoriteManagementView;Yellow";
        }
    }

    /// <summary>
    ///   Check whether the <see cref="View" /> is applicable for the '<see cref="DetailView">MasterDetailView</see>' that
    ///   contains appropriate <see cref="ListView" />.
    /// </summary>
    private bool IsApplicableForFavoritesManagementView()
    {
        // Applicable only for a list view whose model's MasterDetailView Id matches exactly. For
        // type Contact, for example, that Id is "Contact_FavoriteManagement_DetailView".
        return
            this.IsListView(out var listView) &&
            (listView.Model.MasterDetailView != null) &&
            (listView.Model.MasterDetailView.Id == GetFavoriteManagementViewId());
    }

    /// <summary>
    ///   Get a '<see cref="DetailView">MasterDetailView</see>' id which must contains appropriate
    ///   <see cref="ListView" />.
    /// </summary>
    private string GetFavoriteManagementViewId()
    {
        // Uses the short type name; if ObjectTypeInfo is null, the result is only
        // "_FavoriteManagement_DetailView".
        return View.ObjectTypeInfo?.Name + "_FavoriteManagement_DetailView";
    }
}
