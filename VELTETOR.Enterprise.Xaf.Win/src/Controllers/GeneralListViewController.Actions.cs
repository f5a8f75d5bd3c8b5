/*
 * Creates the list-view toolbar actions through the action factory's fluent builder and handles
 * the ones that drive a grid-like list editor. CreateActionsCore stores each built action in a
 * property with a private setter. The other part of this class then switches these actions on and
 * off through keyed Active and Enabled entries, and holds the remaining execute handlers. The
 * grid-like handlers here ask IsGridLikeListEditor for the editor wrapper and do nothing when the
 * current editor has none.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public partial class GeneralListViewController
    {
        public ElrivioSingleChoiceAction FontSizeChangeAction { get; private set; }
        public ElrivioSingleChoiceAction ChangeListEditorAction { get; private set; }
        public ElrivioSingleChoiceAction StoredViewAction { get; private set; }
        public ElrivioSimpleAction HidePreviewColumnAction { get; private set; }
        public ElrivioPopupWindowAction MultiEditAction { get; private set; }
        public ElrivioSimpleAction ClearActiveFilterAction { get; private set; }
        public ElrivioSimpleAction SelectAllAction { get; private set; }
        public ElrivioSimpleAction ClearSortingAction { get; private set; }
        public ElrivioSimpleAction InvertSelectionAction { get; private set; }
        public ElrivioSimpleAction CollapseAllAction { get; private set; }
        public ElrivioSimpleAction ExpandAllAction { get; private set; }
        public ElrivioPopupWindowAction AddCustomColumnAction { get; private set; }
        public ElrivioSingleChoiceAction CopyToClipBoardListViewAction { get; private set; }

        /// <summary>
        /// Runs the base factory set-up first, then assigns every action property above; handlers
        /// elsewhere in the class dereference these properties directly.
        /// </summary>
        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            // Built with no items. GenerateFontSizeChangeActionItems adds ten entries only when
            // the editor supports font changes, and EmptyItemsBehavior.Disable keeps the action
            // disabled while the list is empty. The drop-down limit of 10 matches those ten
            // entries.
            this.FontSizeChangeAction = factory.CreateSingleChoiceAction(nameof(FontSizeChangeAction))
                .SetCategory(ActionCategories.ViewOperations)
                .SetCaption("Font Size")
                .SetDropDownRowsMaxCount(10)
                .ShowImageOnlyForSelectedItem()
                .SetTargetViewType(ViewType.ListView)
                .SetEmptyItemsBehavior(DevExpress.ExpressApp.Actions.EmptyItemsBehavior.Disable)
                .OnExecute(this.FontSizeChangeActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            // Created with security ignored; SetupChangeListEditorAction rebuilds its items on
            // each activation, one per registered editor.
            this.ChangeListEditorAction = factory.CreateSingleChoiceAction(nameof(ChangeListEditorAction), SecurityMode.Ignore)
                .SetCategory(ActionCategories.ViewOperations)
                .SetItemType(DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsMode)
                .OnExecute(this.ChangeListEditorActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            // Starts without items; its contents belong to the StoredViewControllerHandler built
            // in UpdateStoredComponentHandlersOnActivated, and the executed item's Id picks the
            // handler method in StoredListViewActionOnExecute.
            this.StoredViewAction = factory.CreateSingleChoiceAction(nameof(StoredViewAction))
                .SetCategory(ActionCategories.View)
                .SetItemType(DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsMode)
                .OnExecute(this.StoredListViewActionOnExecute)
                .SetDefaultItemMode(DevExpress.ExpressApp.Actions.DefaultItemMode.FirstActiveItem)
                .Build();
            this.StoredViewAction.CustomizeControl += StoredViewAction_CustomizeControl;

            // Shown only while the list model has a preview column; OnActivated sets that Active
            // key from IsAnyColumnInPreview.
            this.HidePreviewColumnAction = factory.CreateSimpleAction(nameof(HidePreviewColumnAction))
                .SetCategory(ActionCategories.ViewOperations)
                .SetTooltip("Hide column from preview.")
                .OnExecute(this.HidePreviewColumnActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            // The popup view is prepared by MultiEditActionOnCraetePopupWindow, and
            // MultiEditActionOnExecute copies the popup's changes to the other selected objects.
            this.MultiEditAction = factory.CreatePopupWindowAction(nameof(MultiEditAction))
                .SetCategory(ActionCategories.ObjectsManipulation)
                .SetCaption("Edit(Multi Record)")
                .SetObjectSpaceCommitMode(ObjectSpaceCommitMode.WhenCreatingWindow)
                .OnExecute(this.MultiEditActionOnExecute)
                .OnCreatePopupWindow(this.MultiEditActionOnCraetePopupWindow)
                .Build();

            // Enabled only while an active filter or data set is applied;
            // UpdateClearActiveFilterActionStatus keeps this in step with the editor's filter
            // events.
            this.ClearActiveFilterAction = factory.CreateSimpleAction(nameof(ClearActiveFilterAction))
                .SetCategory(ActionCategories.Filters)
                .OnExecute(this.ClearActiveFilterActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            // SelectAll, ClearSorting, InvertSelection, ExpandAll and CollapseAll share one Active
            // key, which OnActivated sets only for editors that expose IGridLikeListEditorWrapper.
            this.SelectAllAction = factory.CreateSimpleAction(nameof(SelectAllAction))
                .SetCategory(ActionCategories.ViewOperations)
                .OnExecute(this.SelectAllActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            this.ClearSortingAction = factory.CreateSimpleAction(nameof(ClearSortingAction))
                .SetCategory(ActionCategories.ViewOperations)
                .OnExecute(this.ClearSortingActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            this.InvertSelectionAction = factory.CreateSimpleAction(nameof(InvertSelectionAction))
                .SetCategory(ActionCategories.ViewOperations)
                .OnExecute(this.InvertSelectionActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            // Collapse All and Expand All are also hidden by SetExpandAndCollapseActionVisibility
            // while the grid has no grouping.
            this.CollapseAllAction = factory.CreateSimpleAction(nameof(CollapseAllAction))
                .SetCategory(ActionCategories.View)
                .SetImageName("Action_CollapseAllGroups")
                .SetPaintStyle(DevExpress.ExpressApp.Templates.ActionItemPaintStyle.Image)
                .OnExecute(this.CollapseAllActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            this.ExpandAllAction = factory.CreateSimpleAction(nameof(ExpandAllAction))
                .SetCategory(ActionCategories.View)
                .SetImageName("Action_ExpandAllGroups")
                .SetPaintStyle(DevExpress.ExpressApp.Templates.ActionItemPaintStyle.Image)
                .OnExecute(this.ExpandAllActionOnExecute)
                .WithoutSavedObjectSpaceCriteria()
                .Build();

            // The dialog comes from AddCustomColumnActionOnCreatePopupWindow, and
            // AddCustomColumnActionOnExecute writes the chosen columns into the list model.
            this.AddCustomColumnAction = factory.CreatePopupWindowAction(nameof(AddCustomColumnAction))
                .SetCategory(ActionCategories.ViewOperations)
                .SetTargetViewType(ViewType.ListView)
                .OnCreatePopupWindow(this.AddCustomColumnActionOnCreatePopupWindow)
                .OnExecute(this.AddCustomColumnActionOnExecute)
                .Build();

            // Each item carries a GridCopyToClipboardMode as its data, which
            // CopyToClipBoardListViewActionOnExecute reads back; e.g. choosing "Row with header"
            // passes RowAndHeader to the grid view.
            this.CopyToClipBoardListViewAction = factory.CreateSingleChoiceAction(nameof(CopyToClipBoardListViewAction))
                .SetCategory(ActionCategories.View)
                .SetCaption("Copy")
                .WithoutSavedObjectSpaceCriteria()
                .WithoutWaitForm()
                .SetItemType(DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsMode)
                .AddItem("Cell", null, GridCopyToClipboardMode.Cell, false, "CopyToClipBoardListViewAction_Cell", false)
                .AddItem("Row", null, GridCopyToClipboardMode.Row, false, "CopyToClipBoardListViewAction_Row", false)
                .AddItem("Row with header", null, GridCopyToClipboardMode.RowAndHeader, false, "CopyToClipBoardListViewAction_RowWithHeader", false)
                .OnExecute(this.CopyToClipBoardListViewActionOnExecute)
                .Build();
        }

        /// <summary>
        /// Makes the bar button close its submenu on click and raise its click immediately;
        /// controls of any other type are left unchanged.
        /// </summary>
        private void StoredViewAction_CustomizeControl(object sender, DevExpress.ExpressApp.Actions.CustomizeControlEventArgs e)
        {
            if (e.Control is DevExpress.XtraBars.BarButtonItem barButtonItem)
            {
                barButtonItem.CloseSubMenuOnClickMode = DevExpress.Utils.DefaultBoolean.True;
                barButtonItem.ItemClickFireMode = DevExpress.XtraBars.BarItemEventFireMode.Immediate;
            }
        }

        /// <summary>
        /// Subscribed in OnActivated on the grid-like wrapper; once grouping starts, Expand All and
        /// Collapse All can apply, so their visibility is recomputed.
        /// </summary>
        private void GridLikeWrapper_StartGrouping(object sender, EventArgs e)
        {
            this.SetExpandAndCollapseActionVisibility();
        }

        /// <summary>
        /// Delegates straight to the wrapper; when IsGridLikeListEditor finds none, the click does
        /// nothing.
        /// </summary>
        private void ExpandAllActionOnExecute(SimpleExecuteContext context)
        {
            if (this.IsGridLikeListEditor(out var wrapper))
            {
                wrapper.ExpandAll();
            }
        }

        private void CollapseAllActionOnExecute(SimpleExecuteContext context)
        {
            if (this.IsGridLikeListEditor(out var wrapper))
            {
                wrapper.CollapseAll();
            }
        }

        private void InvertSelectionActionOnExecute(SimpleExecuteContext context)
        {
            if (this.IsGridLikeListEditor(out var wrapper))
            {
                wrapper.InvertSelection();
            }
        }


        /// <summary>
        /// Clears all column sorting, then reports ColumnSortOrder.None to the sortable controller
        /// fetched in OnActivated so that its actions match the unsorted state. The
        /// null-conditional check skips the report when that controller is missing or inactive.
        /// </summary>
        private void ClearSortingActionOnExecute(SimpleExecuteContext context)
        {
            if (this.IsGridLikeListEditor(out var wrapper))
            {
                wrapper.ClearSorting();
                // Incremental search fix: re-enable ClearSortingAction when sorting is removed.
                if (this._sortableViewController?.Active == true)
                {
                    this._sortableViewController.EnableOrDisableActions(DevExpress.Data.ColumnSortOrder.None);
                }
            }
        }

        private void SelectAllActionOnExecute(SimpleExecuteContext context)
        {
            if (this.IsGridLikeListEditor(out var wrapper))
            {
                wrapper.SelectAll();
            }
        }

        /// <summary>
        /// Needs a grid editor whose view is an ElrivioGridView. Any other editor ignores the action.
        /// </summary>
        private void CopyToClipBoardListViewActionOnExecute(SingleChoiceExecuteContext context)
        {
            if (this.IsGridListEditor(out var wrapper))
            {
                if (wrapper.GridView is ElrivioGridView elrivioGridView)
                {
                    // The item data set in CreateActionsCore supplies the mode; e.g. the "Cell"
                    // item yields GridCopyToClipboardMode.Cell.
                    var mode = context.GetSelectedItemData<GridCopyToClipboardMode>();
                    elrivioGridView.CopyToClipBoard(mode);
                }
            }
        }

    }
}
