/*
 * Adapts an XAF GridListEditor, with its GridView and GridControl, to the shared grid-like wrapper
 * contract so that common code can filter, select, group, resize and manage columns. The grid
 * controls may not exist when the wrapper is built. In that case ControlsCreated later captures
 * them and registers the view events. Filter, filter-enabled, data set and grouping events from an
 * ElrivioGridView are forwarded through the base Invoke methods. ReloadColumnsInternal fills the
 * base column caches, ColumnCreated marks them stale, and a disposed column is passed to
 * HandleColumDisposed. GridViewColumnInfo exposes one grid column through IGridLikeColumnInfo.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Customization;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Editors;

#endregion

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Wrappers
{
    internal sealed class GridListEditorWrapper : BaseGridLikeWrapper, IGridListWrapper
    {
        /// <summary>
        /// Reads the editor's view rather than the cached GridView property, so it turns true as
        /// soon as the editor has a view, even before ControlsCreated refreshes the cache.
        /// </summary>
        public bool IsGridViewInitialized
        {
            get { return GridListEditor.GridView != null; }
        }

        public GridView GridView { get; private set; }
        public GridControl GridControl { get; private set; }

        public GridListEditor GridListEditor { get; private set; }

        public override System.Windows.Forms.Control Control
        {
            get { return GridControl; }
        }

        public override bool ActiveFilterEnabled
        {
            // Reports false while no view has been captured.
            get { return GridView?.ActiveFilterEnabled ?? false; }
        }

        public GridListEditorWrapper(ListView listView, GridListEditor gridListEditor) : base(listView)
        {
            GridListEditor = gridListEditor;
            GridListEditor.ColumnAdded += GridListEditor_ColumnAdded;
            GridListEditor.ColumnCreated += GridListEditor_ColumnCreated;

            // Defers capture only when either control is still missing; if both exist now, the
            // assignments below are the ones kept.
            if ((GridListEditor.GridView == null) || (GridListEditor.Grid == null))
            {
                GridListEditor.ControlsCreated += GridListEditor_ControlsCreated;
            }

            // Either value can be null at this point until ControlsCreated fills it in.
            GridView = GridListEditor.GridView;
            GridControl = GridListEditor.Grid;

            // Has no effect unless the captured view is an ElrivioGridView, so only that view type
            // forwards events to subscribers of the wrapper.
            RegisterGridViewEvents();
        }

        private void RegisterGridViewEvents()
        {
            if (GridView is ElrivioGridView elrivioGridView)
            {
                elrivioGridView.ActiveFilterChanged += ElrivioGridView_ActiveFilterChanged;
                elrivioGridView.ActiveFilterEnabledChanged += ElrivioGridView_ActiveFilterEnabledChanged;
                elrivioGridView.DataSetChanged += ElrivioGridView_DataSetChanged;
                elrivioGridView.StartGrouping += GridView_StartGrouping;
            }
        }

        public override bool IsGroupingEnabled()
        {
            // With no view, the lifted comparison null > 0 is false, so this returns false rather
            // than throwing.
            return GridView?.GroupCount > 0;
        }

        private void GridView_StartGrouping(object sender, EventArgs e)
        {
            InvokeStartGroupingEvent(e);
        }

        private void ElrivioGridView_ActiveFilterChanged(object sender, EventArgs e)
        {
            InvokeAfterFilterChangedEvent(e);
        }

        private void ElrivioGridView_ActiveFilterEnabledChanged(object sender, EventArgs e)
        {
            InvokeAfterFilterEnabledChangedEvent(e);
        }

        private void ElrivioGridView_DataSetChanged(object sender, EventArgs e)
        {
            InvokeDataSetChangedEvent(e);
        }
        
        private void GridListEditor_ControlsCreated(object sender, EventArgs e)
        {
            // Each control is replaced only when the editor now has it, so an earlier capture is
            // never overwritten with null.
            if (GridListEditor.GridView != null)
            {
                GridView = GridListEditor.GridView;
            }
            if (GridListEditor.Grid != null)
            {
                GridControl = GridListEditor.Grid;
            }
            // Hooks the forwarding events on the view captured just above.
            RegisterGridViewEvents();
        }

        private void GridListEditor_ColumnCreated(object sender, ColumnCreatedEventArgs e)
        {
            HandleColumnCreated(e.Column);
        }

        private void HandleColumnCreated(GridColumn gridColumn)
        {
            // Marks the column cache stale so it is rebuilt; the tooltip adjustment is skipped
            // when FindColumn returns null for a column not cached yet.
            ForceReloadColumns = true;
            FindColumn(gridColumn)?.AdjustTooltipText();
        }

        private void GridListEditor_ColumnAdded(object sender, EventArgs e)
        {
            HandleColumnsAddedEvent();
        }

        protected override void DisposeCore()
        {
            // All three editor events are detached; removing the ControlsCreated handler is a
            // no-op if it was never added.
            GridListEditor.ColumnAdded -= GridListEditor_ColumnAdded;
            GridListEditor.ColumnCreated -= GridListEditor_ColumnCreated;
            GridListEditor.ControlsCreated -= GridListEditor_ControlsCreated;
            base.DisposeCore();
        }


        public void SwitchGroupPanelVisibility()
        {
            GridView.OptionsView.ShowGroupPanel = !GridView.OptionsView.ShowGroupPanel;
        }

        public override void ExpandAll()
        {
            GridView.ExpandAllGroups();
        }

        public override void CollapseAll()
        {
            GridView.CollapseAllGroups();
        }

        public void SwitchFindPanelVisibility()
        {
            if (GridView.IsFindPanelVisible)
            {
                GridView.HideFindPanel();
            }
            else
            {
                GridView.ShowFindPanel();
            }
        }

        protected override int GetVisibleColumnsCount()
        {
            // Counts only the columns currently shown, not every column in the view.
            return GridView.VisibleColumns.Count;
        }

        protected override int GetWidth()
        {
            // Returns 0 when the grid control has not been created.
            return GridListEditor.Grid?.Width ?? 0;
        }

        protected override void SetWidth(int value)
        {
            GridListEditor.Grid.Width = value;
        }

        protected override int GetLeftCoord()
        {
            return GridView.LeftCoord;
        }

        protected override void SetLeftCoord(int value)
        {
            GridView.LeftCoord = value;
        }

        protected override IGridLikeColumnInfo GetFocusedColumn()
        {
            if (GridView.FocusedColumn != null)
            {
                // Matches the focused column to a cached column info by field name; a column
                // missing from the cache yields null.
                return Columns.FirstOrDefault(x => x.FieldName == GridView.FocusedColumn.FieldName);
            }

            return null;
        }

        protected override void SetFocusedColumn(IGridLikeColumnInfo column)
        {
            // A null column info clears the focus; otherwise the info's GridLikeColumn is cast to
            // GridColumn.
            GridView.FocusedColumn = (GridColumn) column?.GridLikeColumn;
            GridView.FocusedColumnChanged += GridView_FocusedColumnChanged;
        }

        private void GridView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
          
        }

        public override IGridLikeColumnInfo FindColumn(DXPopupMenu menu)
        {
            // Only column header menus map to a column; any other popup menu yields null.
            if (menu is GridViewColumnMenu columnMenu)
                return FindColumn(columnMenu.Column);
            return null;
        }

        public override void SwitchAutoFilterRowVisibility()
        {
            GridView.OptionsView.ShowAutoFilterRow = !GridView.OptionsView.ShowAutoFilterRow;
        }

        public override void ShowFilterEditor()
        {
            GridView.ShowFilterEditor(null);
        }

        protected override CustomizationFormBase GetCustomizationForm()
        {
            return GridView.CustomizationForm;
        }

        protected override void ShowCustomization()
        {
            GridView.ShowCustomization();
        }

        public override void BestFitColumns()
        {
            GridView.BestFitColumns();
        }

        public override void ClearSorting()
        {
            GridView.ClearSorting();
        }

        public override void ClearSelection()
        {
            GridView.ClearSelection();
        }

        public override void InvertSelection()
        {
            try
            {
                // The Begin and End pairs batch redraws and selection notifications into one
                // update, and the finally block keeps them balanced if a call throws.
                GridView.BeginUpdate();
                GridView.BeginSelection();
                // The selection is captured before SelectAll, and then those rows are unselected.
                // With rows 1 and 3 selected out of rows 0 to 4, the result is rows 0, 2 and 4.
                int[] selectedRows = GridView.GetSelectedRows();
                SelectAll();
                foreach (var handle in selectedRows)
                {
                    GridView.UnselectRow(handle);
                }
            }
            finally
            {
                GridView.EndSelection();
                GridView.EndUpdate();
            }
        }

        public override void Select(IEnumerable<object> objects)
        {
            // Any previous selection is dropped first; a null sequence therefore leaves nothing
            // selected.
            ClearSelection();
            if (objects != null)
            {
                try
                {
                    GridView.BeginUpdate();
                    GridView.BeginSelection();
                    foreach (var obj in objects)
                    {
                        // Each object is mapped to its row handle through the editor before it is
                        // selected.
                        var handle = GridListEditor.GetIndexByObject(obj);
                        GridView.SelectRow(handle);
                    }
                }
                finally
                {
                    GridView.EndSelection();
                    GridView.EndUpdate();
                }
            }
        }

        protected override void SelectAllInternal(bool useBeginUpdate)
        {
            // The unbatched path selects directly, without BeginUpdate or BeginSelection.
            if (!useBeginUpdate)
            {
                GridView.SelectAll();
                return;
            }

            try
            {
                GridView.BeginUpdate();
                GridView.BeginSelection();
                GridView.SelectAll();
            }
            finally
            {
                GridView.EndSelection();
                GridView.EndUpdate();
            }
        }

        public override void RemoveColumnsToTheRight(IGridLikeColumnInfo columnInfo)
        {
            // Hides every column after the given one in visible order and keeps the given column.
            // With visible columns A, B, C, D and column B, columns C and D are hidden. If the
            // given column is not visible, nothing changes.
            var startHiding = false;
            // Iterates over a copy because setting Visible to false changes VisibleColumns during
            // the loop.
            foreach (var c in GridView.VisibleColumns.ToArray())
            {
                if (startHiding)
                {
                    c.Visible = false;
                }

                if (columnInfo.GridLikeColumn == c)
                {
                    startHiding = true;
                }
            }
        }

        protected override void ReloadColumnsInternal(Dictionary<Component, IGridLikeColumnInfo> cachedByComponent,
            Dictionary<string, IGridLikeColumnInfo> cachedByPropertyName)
        {
            // Only XafGridColumnWrapper entries whose GridColumn has been created are cached.
            foreach (var gridColumn in GridListEditor.Columns.OfType<XafGridColumnWrapper>().Where(x => x.Column != null)
            )
            {
                // Columns already cached keep their existing info object, so per-column state such
                // as TooltipAlreadyAdjusted survives a reload.
                if (!cachedByComponent.ContainsKey(gridColumn.Column))
                {
                    var info = new GridViewColumnInfo(gridColumn);
                    cachedByComponent[gridColumn.Column] = info;
                    // A column without a property name can be found only by its component.
                    if (!string.IsNullOrWhiteSpace(gridColumn.PropertyName))
                    {
                        cachedByPropertyName[gridColumn.PropertyName] = info;
                    }

                    // Removing the handler before adding it keeps at most one Disposed
                    // subscription per column across reloads.
                    gridColumn.Column.Disposed -= Column_Disposed;
                    gridColumn.Column.Disposed += Column_Disposed;
                }
            }
        }

        private void Column_Disposed(object sender, EventArgs e)
        {
            // The column is handed to the base for cache removal, and then this handler detaches
            // itself.
            var column = (Component) sender;
            HandleColumDisposed(column);
            column.Disposed -= Column_Disposed;
        }

        public void UpdateFindFilterColumnsInServerDataAccessMode()
        {
            if (GridView != null)
            {
                var visibleColumns = new List<string>();
                // Outside server data access mode the list stays empty, so the find panel searches
                // all columns through "*".
                if (IsServerDataAccessMode())
                {
                    foreach (GridColumn column in GridView.VisibleColumns)
                    {
                        // Collects visible columns whose AllowSort is not explicitly True. With
                        // Name set to True and Notes left at Default, only Notes is collected.
                        if (column.OptionsColumn.AllowSort != DefaultBoolean.True)
                        {
                            visibleColumns.Add(column.FieldName);
                        }
                    }
                }

                if (visibleColumns.Count == 0)
                {
                    GridView.OptionsFind.FindFilterColumns = "*";
                }
                else
                {
                    // Produces a semicolon-separated list such as "Notes;Code".
                    GridView.OptionsFind.FindFilterColumns = String.Join(";", visibleColumns);
                }
            }
        }

        public void ShowColumnInPreview(IGridLikeColumnInfo columnInfo)
        {
            // The model column is found by matching its PropertyName to the column's FieldName;
            // the model is updated first, and then the view if it exists.
            var listModel = (IModelListViewPreviewColumn) ListView.Model;
            var model = ListView.Model.Columns.FirstOrDefault(x => x.PropertyName == columnInfo.FieldName);
            if (model != null)
            {
                listModel.PreviewColumnName = model;
                var gridView = GridView;
                if (gridView != null)
                {
                    gridView.PreviewFieldName = columnInfo.FieldName;
                    gridView.OptionsView.ShowPreview = true;
                    gridView.OptionsView.AutoCalcPreviewLineCount = true;
                }
            }
            else
            {
                // A column with no matching model column cannot be previewed, and the caption is
                // reported in the exception.
                throw new InvalidOperationException(String.Format(
                    "The column you have selected - {0}, represents the object, so it can not be set to preview.",
                    columnInfo.Caption));
            }
        }

        /// <summary>
        /// Clears the preview column in the model, then turns off the preview on the view if a view
        /// exists.
        /// </summary>
        public void HideColumnFromPreview()
        {
            ((IModelListViewPreviewColumn) ListView.Model).PreviewColumnName = null;
            var gridView = GridView;
            if (gridView != null)
            {
                gridView.OptionsView.ShowPreview = false;
                gridView.PreviewFieldName = null;
            }
        }

        public override bool HasDataSet()
        {
            // True only for an ElrivioGridView that currently has an active stored data set.
            return GridView is ElrivioGridView elrivioGridView && elrivioGridView.GetActiveStoredDataSet() != null;
        }

        public override void SetFilter(CriteriaOperator criteria)
        {
            // The editor keeps the normalized string while the view receives the criteria object
            // itself. A null criteria also resets the stored data set on an ElrivioGridView and
            // updates its active filter.
            GridListEditor.Filter = WinApplicationHelper.NormalizeFilterString(criteria?.ToString());
            GridView.ActiveFilterCriteria = criteria;

            if (criteria == null)
            {
                if (GridView is ElrivioGridView elrivioGridView)
                {
                    elrivioGridView.UpdateStoredDataSet(null, updateActiveFilter: true);
                }
            }
        }

        public override void SetFilter(string filter)
        {
            // The view receives the raw string and the editor the normalized one; an empty or
            // whitespace string counts as clearing and resets the stored data set.
            GridListEditor.Filter = WinApplicationHelper.NormalizeFilterString(filter);
            GridView.ActiveFilterString = filter;

            if (string.IsNullOrWhiteSpace(filter))
            {
                if (GridView is ElrivioGridView elrivioGridView)
                {
                    elrivioGridView.UpdateStoredDataSet(null, updateActiveFilter: true);
                }
            }
        }

        public override string GetFilter()
        {
            // Reads the filter back from the editor, not from the view, normalized in the same way
            // as when it was set.
            return WinApplicationHelper.NormalizeFilterString(GridListEditor.Filter);
        }


        public override bool IsGridListEditor(out IGridListWrapper wrapper)
        {
            // Identifies this wrapper as the grid-list kind and returns itself for the caller to
            // use.
            wrapper = this;
            return true;
        }

        /// <summary>
        /// Cell mode copies individual cells without the column headers; EnableCellCopyWithHeader
        /// copies them with the headers.
        /// </summary>
        public override void EnableCellCopy()
        {
            // Each copy-mode method does nothing until the view exists.
            if (GridView != null)
            {
                GridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
                GridView.OptionsClipboard.CopyColumnHeaders = DefaultBoolean.False;
            }
        }

        public override void DisableCellCopy()
        {
            if (GridView != null)
            {
                // Restores row selection and copies column headers along with the rows.
                GridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
                GridView.OptionsClipboard.CopyColumnHeaders = DefaultBoolean.True;
            }
        }

        public override void EnableCellCopyWithHeader()
        {
            if (GridView != null)
            {
                GridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
                GridView.OptionsClipboard.CopyColumnHeaders = DefaultBoolean.True;
            }
        }

        public override FontSizeChanger CreateFontSizeChanger(ElrivioSingleChoiceAction action)
        {
            return new GridFontSizeChanger(this, action);
        }
    }

    internal sealed class GridViewColumnInfo : BaseGridLikeColumnInfo, IGridLikeColumnInfo
    {
        /// <summary>
        /// The model column is resolved from the wrapper's GridColumnInfo on first access and then
        /// cached.
        /// </summary>
        private IModelColumn modelColumn;

        public GridColumn Column => XafGridColumnWrapper.Column;

        public bool TooltipAlreadyAdjusted { get; set; }

        public GridViewColumnInfo(XafGridColumnWrapper xafColumn)
        {
            // The wrapper is required, because nearly every member reads through it.
            ElrivioArgumentException.ThrowIfNull(xafColumn, nameof(xafColumn));
            XafGridColumnWrapper = xafColumn;
        }

        public XafGridColumnWrapper XafGridColumnWrapper { get; private set; }

        public override IModelColumn ModelColumn
        {
            get
            {
                if (modelColumn == null)
                {
                    // Resolved on the first call to the getter and reused afterwards.
                    modelColumn = XafGridColumnWrapper.GridColumnInfo.Model;
                }

                return modelColumn;
            }
        }

        ColumnWrapper IGridLikeColumnInfo.XafColumnWrapper
        {
            get { return XafGridColumnWrapper; }
        }

        Component IGridLikeColumnInfo.GridLikeColumn
        {
            get { return XafGridColumnWrapper.Column; }
        }

        public HeaderObjectImageOptions ImageOptions
        {
            get { return XafGridColumnWrapper.Column.ImageOptions; }
        }

        public string Caption
        {
            get
            {
                return XafGridColumnWrapper?.Caption;
            }

            set { ((ColumnWrapper) XafGridColumnWrapper).Caption = value; }
        }

        public override string ToString()
        {
            // ToString gives "Amount (Decimal)" when both the property name and the type are
            // known, and "Amount (unknown type)" when the type is null. Without a property name it
            // falls back to base.ToString.
            string propertyName = null;
            string type = "unknown type";
            if (XafGridColumnWrapper != null)
            {
                if (!string.IsNullOrWhiteSpace(XafGridColumnWrapper.PropertyName))
                {
                    propertyName = XafGridColumnWrapper.PropertyName;
                }

                if (ColumnDataType != null)
                {
                    type = ColumnDataType.Name;
                }
            }

            if (!string.IsNullOrWhiteSpace(propertyName))
            {
                return propertyName + " (" + type + ")";
            }

            return base.ToString();
        }

        public override string ToolTip
        {
            get { return ((ColumnWrapper) XafGridColumnWrapper)?.ToolTip; }
            set { ((ColumnWrapper) XafGridColumnWrapper).ToolTip = value; }
        }

        /// <summary>
        /// The type is taken from the member info of the column's GridColumnInfo; it is null when
        /// the wrapper is null.
        /// </summary>
        public Type ColumnDataType => XafGridColumnWrapper?.GridColumnInfo.MemberInfo.MemberType;

        public int VisibleIndex
        {
            get { return ((ColumnWrapper) XafGridColumnWrapper).VisibleIndex; }
            set { ((ColumnWrapper) XafGridColumnWrapper).VisibleIndex = value; }
        }

        public UnifiedFixedStyle FixedStyle
        {
            // Converts between the two enums by numeric value, going through the integer's string
            // form. A value of 1 becomes the member with value 1 in the target enum.
            get { return (UnifiedFixedStyle)Enum.Parse(typeof(UnifiedFixedStyle), ((int)Column.Fixed).ToString()); }
            set { Column.Fixed = (DevExpress.XtraGrid.Columns.FixedStyle)Enum.Parse(typeof(DevExpress.XtraGrid.Columns.FixedStyle), ((int)value).ToString()); }
        }

        /// <summary>
        /// Null when the column's editor is not a text editor.
        /// </summary>
        public RepositoryItemTextEdit ColumnEdit => Column.ColumnEdit as RepositoryItemTextEdit;

        public int Width
        {
            get { return ((ColumnWrapper) XafGridColumnWrapper).Width; }
            set { ((ColumnWrapper) XafGridColumnWrapper).Width = value; }
        }

        public bool Visible
        {
            get { return ((ColumnWrapper) XafGridColumnWrapper).Visible; }
            // The getter reads through the wrapper, but the setter writes directly to the
            // GridColumn.
            set { XafGridColumnWrapper.Column.Visible = value; }
        }

        /// <summary>
        /// The grid computes the best width, and the result is written back through the wrapper.
        /// </summary>
        public void BestFit()
        {
            ((ColumnWrapper) XafGridColumnWrapper).Width = XafGridColumnWrapper.Column.GetBestWidth();
        }

        public string DisplayFormatString
        {
            get { return Column.DisplayFormat.FormatString; }
            set { Column.DisplayFormat.FormatString = value; }
        }

        public string FieldName => Column.FieldName;

        public bool AllowFilter
        {
            get { return Column.OptionsFilter.AllowFilter; }
            set { Column.OptionsFilter.AllowFilter = value; }
        }

        public bool AllowAutoFilter
        {
            get { return Column.OptionsFilter.AllowAutoFilter; }
            set { Column.OptionsFilter.AllowAutoFilter = value; }
        }
    }
}
