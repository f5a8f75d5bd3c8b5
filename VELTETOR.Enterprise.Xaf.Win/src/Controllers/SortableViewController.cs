/*
 * Lets users of grid-based list views over ISortable objects order the grid ascending or
 * descending by the OrderIndex property. The controller stays active only when the view uses a
 * grid list editor and the business model class declares an OrderIndex member. That activation key
 * is removed on each view change, so every new view is checked afresh. Once controls exist, the
 * grid's EndSorting event keeps the two actions' enabled states in step with the first sorted
 * column. Running an action writes the order into the view model, applies it to the grid (adding
 * the column if absent), then updates the enabled states.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Utils;
using System;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class SortableViewController : ElrivioWinViewController
{
    /// <summary>
    /// The property that both the view model and the grid are sorted by. It is also the grid
    /// column's field name.
    /// </summary>
    private const string SORT_PROPERTY_NAME = "OrderIndex";

    /// <summary>
    /// Key under which both actions' Active state is set, so the actions hide together when the
    /// member check in OnActivated fails.
    /// </summary>
    private const string DISABLED_SETDEFAULTxxxORDERACTION_DESCRIPTION = "ZAKÁZAL VELTETOR.Enterprise.Xaf.Win.Controllers.GridViewControllers.SortableGridViewController ! Je používán Grid...";

    /// <summary>
    /// Filled as a side effect of IsSortModelMemberExists. It is null when the model class has no
    /// own member with the sort name.
    /// </summary>
    private DevExpress.ExpressApp.Model.IModelMember ModelMemberForSorting;

    /// <summary>
    /// Designer container that owns both actions, so disposing it in Dispose disposes them too.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private DevExpress.ExpressApp.Actions.SimpleAction SetDefautAscendingOrderAction;
    private DevExpress.ExpressApp.Actions.SimpleAction SetDefautDescendingOrderAction;

    public override Boolean ShowActionsInPermissionLookup => false;

    public SortableViewController()
        : base()
    {
        // Creates both actions inside components. RegisterActions has to follow, because it needs
        // the created instances.
        InitializeComponent();
        RegisterActions(components);
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        Boolean isSortModelMemberExists = IsSortModelMemberExists(SORT_PROPERTY_NAME);
        // Keyed by the controller Name. A false value deactivates the controller for this view.
        Active.SetItemValue(Name, isSortModelMemberExists);
        SetDefautAscendingOrderAction.Active.SetItemValue(DISABLED_SETDEFAULTxxxORDERACTION_DESCRIPTION, isSortModelMemberExists);
        SetDefautDescendingOrderAction.Active.SetItemValue(DISABLED_SETDEFAULTxxxORDERACTION_DESCRIPTION, isSortModelMemberExists);
    }

    protected override void OnViewChanging(View view)
    {
        base.OnViewChanging(view);
        // Drops the key so a result computed for the previous view can't carry over before
        // OnActivated recomputes it.
        Active.RemoveItem(Name);
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();
        IGridListWrapper elrivioGridListEditor;
        // GridView may be null here, hence the check. OnDeactivated removes the handler under the
        // same condition.
        if (IsGridListEditor(out elrivioGridListEditor) && elrivioGridListEditor.GridView != null)
        {
            elrivioGridListEditor.GridView.EndSorting += SortableGridViewController_EndSorting;
        }
    }

    private void SortableGridViewController_EndSorting(Object sender, EventArgs e)
    {
        IGridListWrapper elrivioGridListEditor;
        if (IsGridListEditor(out elrivioGridListEditor) && elrivioGridListEditor.GridView != null)
        {
            DevExpress.XtraGrid.Views.Grid.GridView gridView = elrivioGridListEditor.GridView;

            // Only the first sorted column decides the action states. For example, OrderIndex
            // first with descending order passes Descending, which disables the descending action.
            // Another column first, or no sorting at all, passes None and enables both actions.
            if (gridView.SortedColumns.Count > 0)
            {
                if (gridView.SortedColumns[0].FieldName == SORT_PROPERTY_NAME)
                {
                    EnableOrDisableActions(gridView.SortedColumns[0].SortOrder);
                }
                else
                {
                    EnableOrDisableActions(DevExpress.Data.ColumnSortOrder.None);
                }
            }
            else
            {
                EnableOrDisableActions(DevExpress.Data.ColumnSortOrder.None);
            }
        }
    }

    protected override void OnDeactivated()
    {
        IGridListWrapper elrivioGridListEditor;
        if (IsGridListEditor(out elrivioGridListEditor) && elrivioGridListEditor.GridView != null)
        {
            elrivioGridListEditor.GridView.EndSorting -= SortableGridViewController_EndSorting;
        }
        base.OnDeactivated();
    }

    private void SetDefautAscendingOrderAction_Execute(Object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
    {
        SetSorting(DevExpress.Data.ColumnSortOrder.Ascending);
    }

    private void SetDefautDescendingOrderAction_Execute(Object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
    {
        SetSorting(DevExpress.Data.ColumnSortOrder.Descending);
    }

    public void EnableOrDisableActions(DevExpress.Data.ColumnSortOrder columnSortOrder)
    {
        // An action is disabled only when the grid already uses its direction. The keys here are
        // the action ids, kept apart from the Active key set in OnActivated.
        SetDefautAscendingOrderAction.Enabled.SetItemValue(SetDefautAscendingOrderAction.Id, columnSortOrder != DevExpress.Data.ColumnSortOrder.Ascending);
        SetDefautDescendingOrderAction.Enabled.SetItemValue(SetDefautDescendingOrderAction.Id, columnSortOrder != DevExpress.Data.ColumnSortOrder.Descending);
    }

    private void SetSorting(DevExpress.Data.ColumnSortOrder columnSortOrder)
    {
        // The view model is updated first, then the live grid, then the action states. The states
        // are set directly because the code itself doesn't rely on EndSorting for this.
        SetApplicationModelSorting(columnSortOrder);
        SetGridSorting(columnSortOrder);
        EnableOrDisableActions(columnSortOrder);
    }


    private void SetGridSorting(DevExpress.Data.ColumnSortOrder sortingDirection)
    {
        IGridListWrapper elrivioGridListEditor;
        if (IsGridListEditor(out elrivioGridListEditor) && elrivioGridListEditor.GridView != null)
        {
            DevExpress.XtraGrid.Views.Grid.GridView gridView = elrivioGridListEditor.GridView;
            // Removes every existing sort, so OrderIndex ends up as the only sorted grid column.
            gridView.ClearSorting();

            DevExpress.XtraGrid.Columns.GridColumn gridColumn = gridView.Columns.ColumnByFieldName(SORT_PROPERTY_NAME);
            if (gridColumn == null)
            {
                // The grid may lack the column when the view model does not list it.
                gridColumn = AddColumnToGrid();
            }

            // AddColumnToGrid returns null outside a list view, and then no sort is applied.
            if (gridColumn != null)
            {
                gridColumn.SortOrder = sortingDirection;
            }
        }
    }

    private DevExpress.XtraGrid.Columns.GridColumn AddColumnToGrid()
    {
        if (IsListView(out DevExpress.ExpressApp.ListView activeListView))
        {
            // Checks the object type info rather than the application model, and throws when the
            // member is missing.
            if (View.ObjectTypeInfo.FindMember(SORT_PROPERTY_NAME) == null)
            {
                throw new InvalidOperationException($"The action was run above {View.ObjectTypeInfo.Type} but did not find a property named {SORT_PROPERTY_NAME}!");
            }

            DevExpress.ExpressApp.Model.IModelColumn modelColumn = activeListView.Model.Columns.FirstOrDefault(i => i.PropertyName == SORT_PROPERTY_NAME);
            if (modelColumn == null)
            {
                // When the view model lacks the column, this adds a model node with the default
                // property editor. It changes the view's model, not only the grid.
                modelColumn = activeListView.Model.Columns.AddNode<DevExpress.ExpressApp.Model.IModelColumn>(SORT_PROPERTY_NAME);
                modelColumn.PropertyName = SORT_PROPERTY_NAME;
                modelColumn.PropertyEditorType = typeof(DevExpress.ExpressApp.Win.Editors.DefaultPropertyEditor);
            }

            // Only a GridListEditor can host the new column; any other editor throws.
            if (activeListView.Editor is not DevExpress.ExpressApp.Win.Editors.GridListEditor gridListEditor)
            {
                throw new InvalidOperationException("Action not running above table view!");
            }

            DevExpress.XtraGrid.Columns.GridColumn gridColumn = gridListEditor.GridView.Columns.ColumnByFieldName(SORT_PROPERTY_NAME);
            if (gridColumn == null)
            {
                // AddColumn builds the grid column from the model node, and the following lookup
                // fetches it. That lookup returns null if no column was created.
                gridListEditor.AddColumn(modelColumn);
                gridColumn = gridListEditor.GridView.Columns.ColumnByFieldName(SORT_PROPERTY_NAME);
            }
            return gridColumn;
        }
        return null;
    }

    private void SetApplicationModelSorting(DevExpress.Data.ColumnSortOrder sorting)
    {
        if (IsListView(out DevExpress.ExpressApp.ListView activeListView))
        {
            foreach (DevExpress.ExpressApp.Model.IModelColumn column in activeListView.Model.Columns)
            {
                if (column.PropertyName == SORT_PROPERTY_NAME)
                {
                    // OrderIndex gets SortIndex 0 with the requested order, and every other column
                    // gets -1 and None, so OrderIndex is the only model sort. If no model column
                    // is named OrderIndex, the loop leaves every column unsorted.
                    column.SortIndex = 0;
                    column.SortOrder = sorting;
                }
                else
                {
                    column.SortIndex = -1;
                    column.SortOrder = DevExpress.Data.ColumnSortOrder.None;
                }
            }
        }
    }

    private Boolean IsSortModelMemberExists(String sortPropertyName)
    {
        // Throws on a null, empty or whitespace name.
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(sortPropertyName, nameof(sortPropertyName));

        Boolean isSortModelMemberExists = true;

        // The result is false for a non-grid editor, for a type with no model class, or when the
        // class's OwnMembers hold no member with this name. Only OwnMembers is searched.
        if (!IsGridListEditor())
        {
            isSortModelMemberExists = false;
        }
        else
        {
            DevExpress.ExpressApp.Model.IModelClass modelClass = Application.Model.BOModel.GetClass(View.ObjectTypeInfo.Type);
            if (modelClass == null)
            {
                isSortModelMemberExists = false;
            }
            else
            {
                ModelMemberForSorting = modelClass.OwnMembers.FirstOrDefault(i => i.Name == sortPropertyName);
                if (ModelMemberForSorting == null)
                {
                    isSortModelMemberExists = false;
                }
            }
        }
        return isSortModelMemberExists;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        SetDefautAscendingOrderAction = new DevExpress.ExpressApp.Actions.SimpleAction(components);
        SetDefautDescendingOrderAction = new DevExpress.ExpressApp.Actions.SimpleAction(components);
        // 
        // SetDefautAscendingOrderAction
        // 
        SetDefautAscendingOrderAction.Caption = "Set Defaut Ascending Order";
        SetDefautAscendingOrderAction.Category = "ViewOperations";
        SetDefautAscendingOrderAction.ConfirmationMessage = null;
        SetDefautAscendingOrderAction.Id = "SetDefautAscendingOrderAction";
        SetDefautAscendingOrderAction.ImageName = "Action_SetDefautAscendingOrder";
        SetDefautAscendingOrderAction.Shortcut = null;
        SetDefautAscendingOrderAction.Tag = null;
        SetDefautAscendingOrderAction.TargetObjectsCriteria = null;
        SetDefautAscendingOrderAction.TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.ISortable);
        SetDefautAscendingOrderAction.TargetViewId = null;
        SetDefautAscendingOrderAction.ToolTip = null;
        SetDefautAscendingOrderAction.TypeOfView = null;
        SetDefautAscendingOrderAction.Execute += SetDefautAscendingOrderAction_Execute;
        // 
        // SetDefautDescendingOrderAction
        // 
        SetDefautDescendingOrderAction.Caption = "Set Defaut Descending Order";
        SetDefautDescendingOrderAction.Category = "ViewOperations";
        SetDefautDescendingOrderAction.ConfirmationMessage = null;
        SetDefautDescendingOrderAction.Id = "SetDefautDescendingOrderAction";
        SetDefautDescendingOrderAction.ImageName = "Action_SetDefautDescendingOrder";
        SetDefautDescendingOrderAction.Shortcut = null;
        SetDefautDescendingOrderAction.Tag = null;
        SetDefautDescendingOrderAction.TargetObjectsCriteria = null;
        SetDefautDescendingOrderAction.TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.ISortable);
        SetDefautDescendingOrderAction.TargetViewId = null;
        SetDefautDescendingOrderAction.ToolTip = null;
        SetDefautDescendingOrderAction.TypeOfView = null;
        SetDefautDescendingOrderAction.Execute += SetDefautDescendingOrderAction_Execute;
        // 
        // SortableViewController
        // 
        TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.ISortable);
        TargetViewType = DevExpress.ExpressApp.ViewType.ListView;
        TypeOfView = typeof(DevExpress.ExpressApp.ListView);
    }
    #endregion
}
