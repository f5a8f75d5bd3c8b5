// Stands in for DevExpress.XtraGrid and its views (GridControl showing a list through a GridView, columns, the view
// events and option enums), written from this project's callers. The grid is a plain WinForms control holding its
// data source and views; a view reads its rows from the grid's data source (a list), those its active filter lets
// through; no drawing engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int AutoFilterRowHandle = -2147483646;
        public const int NewItemRowHandle = -2147483647;
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();

        object dataSource;
        BaseView mainView;

        public GridControl()
        {
            ViewCollection = new ViewRepositoryCollection();
            // the rows of the main view as a plain list: a row per object, a column per visible grid column
            rows = new System.Windows.Forms.ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            rows.SelectedIndexChanged += (sender, e) => { if (mainView is ColumnView view && rows.SelectedIndices.Count > 0) view.FocusedRowHandle = rows.SelectedIndices[0]; };
            rows.DoubleClick += (sender, e) => mainView?.RaiseDoubleClick();
            Controls.Add(rows);
        }

        readonly System.Windows.Forms.ListView rows;

        /// <summary>Lists the main view's rows again with the display texts of its visible columns.</summary>
        internal void ShowRows()
        {
            if (!(mainView is ColumnView view)) return;
            var columns = view.VisibleColumns.ToList();
            rows.BeginUpdate();
            rows.Items.Clear();
            rows.Columns.Clear();
            foreach (var column in columns) rows.Columns.Add(column.GetCaption(), column.Width > 0 ? column.Width : 120);
            for (int i = 0; i < view.RowCount; i++)
            {
                var cells = columns.Select(c => c.DisplayFormat.GetDisplayText(view.GetRowCellValue(i, c)) ?? "").ToArray();
                rows.Items.Add(new ListViewItem(cells.Length > 0 ? cells : new[] { "" }) { Selected = i == view.FocusedRowHandle });
            }
            rows.EndUpdate();
        }

        public object DataSource
        {
            get => dataSource;
            set
            {
                // the rows follow the changes a binding list tells (objects added, removed, the list reloaded)
                if (dataSource is System.ComponentModel.IBindingList old) old.ListChanged -= OnListChanged;
                dataSource = value;
                if (value is System.ComponentModel.IBindingList list) list.ListChanged += OnListChanged;
                DataSourceChanged?.Invoke(this, EventArgs.Empty); (mainView as ColumnView)?.RefreshData();
            }
        }

        void OnListChanged(object sender, System.ComponentModel.ListChangedEventArgs e) => (mainView as ColumnView)?.RefreshData();

        public BaseView MainView
        {
            get => mainView;
            set { mainView = value; if (value != null) { value.GridControl = this; if (!ViewCollection.Contains(value)) ViewCollection.Add(value); } }
        }

        public BaseView DefaultView => MainView;
        public BaseView FocusedView => MainView;
        public ViewRepositoryCollection ViewCollection { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ToolTipController ToolTipController { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        /// <summary>
        /// This flag is only stored; unlike DevExpress, no embedded navigator is ever shown, and
        /// the navigator's buttons only keep their settings.
        /// </summary>
        public bool UseEmbeddedNavigator { get; set; }
        public bool IsInitialized => IsHandleCreated;
        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();

        public void RefreshDataSource() => (mainView as ColumnView)?.RefreshData();
        public void ExportToText(Stream stream) => Export(stream, "\t", false);
        public void ExportToHtml(Stream stream) => Export(stream, null, true);
        /// <summary>
        /// Unlike DevExpress, this writes the same tab-separated text as ExportToText rather than a
        /// PDF document.
        /// </summary>
        public void ExportToPdf(Stream stream) => Export(stream, "\t", false);

        /// <summary>Writes the visible columns of the main view's rows as text (tab separated) or as an HTML table.</summary>
        void Export(Stream stream, string separator, bool html)
        {
            var view = mainView as ColumnView;
            if (view == null) return;
            var columns = view.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var writer = new StreamWriter(stream);
            if (html) writer.Write("<table><tr>" + string.Concat(columns.Select(c => "<th>" + System.Net.WebUtility.HtmlEncode(c.GetCaption()) + "</th>")) + "</tr>");
            else writer.WriteLine(string.Join(separator, columns.Select(c => c.GetCaption())));
            for (int i = 0; i < view.RowCount; i++)
            {
                var cells = columns.Select(c => c.DisplayFormat.GetDisplayText(view.GetRowCellValue(i, c)));
                if (html) writer.Write("<tr>" + string.Concat(cells.Select(t => "<td>" + System.Net.WebUtility.HtmlEncode(t) + "</td>")) + "</tr>");
                else writer.WriteLine(string.Join(separator, cells));
            }
            if (html) writer.Write("</table>");
            writer.Flush();
        }

        public void BeginInit() { }
        public void EndInit() { }
        protected virtual void RegisterAvailableViewsCore(DevExpress.XtraGrid.Registrator.InfoCollection collection) { }

        public event EventHandler DataSourceChanged;
        /// <summary>
        /// The stub never raises this event; only the list's selection change and double click
        /// reach the view.
        /// </summary>
        public event KeyEventHandler ProcessGridKey;
    }

    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
        /// <summary>Creates a repository item of a registered editor kind and adds it.</summary>
        public RepositoryItem Add(string editorName)
        {
            var info = DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors.Contains(editorName)
                ? DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors[editorName] : null;
            if (info == null) return null;
            var item = (RepositoryItem)Activator.CreateInstance(info.PropertiesType);
            Add(item);
            return item;
        }
    }

    public class ControlNavigator
    {
        public Padding Margin { get; set; }
        public NavigatorButtons Buttons { get; } = new NavigatorButtons();
    }

    public class NavigatorButtons
    {
        public NavigatorButton Append { get; } = new NavigatorButton();
        public NavigatorButton CancelEdit { get; } = new NavigatorButton();
        public NavigatorButton Edit { get; } = new NavigatorButton();
        public NavigatorButton EndEdit { get; } = new NavigatorButton();
        public NavigatorButton Remove { get; } = new NavigatorButton();
    }

    public class NavigatorButton
    {
        public bool Visible { get; set; } = true;
    }

    public enum ColumnFilterMode { Value, DisplayText }
    public enum ColumnSortMode { Default, Value }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; }
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public ViewPrintOptionsBase OptionsPrint { get; } = new ViewPrintOptionsBase();
        public virtual object GetViewInfo() => null;
        /// <summary>
        /// The stub always returns null here; the DevExpress views return layout and hit-test
        /// objects, so code that inspects these results gets nothing to work with.
        /// </summary>
        public virtual object CalcHitInfo(Point point) => null;
        public void BeginInit() { }
        public void EndInit() { }
        public virtual void BeginUpdate() { }
        public virtual void EndUpdate() { }

        private BaseGridController dataController;
        /// <summary>The controller of the view's data, made once by CreateDataController.</summary>
        public BaseGridController DataController => dataController ??= CreateDataController();
        protected virtual BaseGridController CreateDataController() => new BaseGridController();

        /// <summary>
        /// Of these view events, the stub raises only DoubleClick, through the grid's list; the key
        /// and mouse events, which DevExpress raises, are never raised here.
        /// </summary>
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseWheel;
        public event EventHandler DoubleClick;
        internal void RaiseDoubleClick() => DoubleClick?.Invoke(this, EventArgs.Empty);
    }

    public class ViewPrintOptionsBase
    {
        public bool ShowPrintExportProgress { get; set; }
    }

    /// <summary>A view over the grid's data source: rows are the list items, a row handle is the item index.</summary>
    public class ColumnView : BaseView
    {
        readonly List<int> selectedRows = new List<int>();
        int focusedRowHandle = GridControl.InvalidRowHandle;

        public ColumnView() { Columns = new GridColumnCollection(this); }
        public GridColumnCollection Columns { get; }
        public GridColumnReadOnlyCollection VisibleColumns => new GridColumnReadOnlyCollection(Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex));
        /// <summary>
        /// The sort settings only build this list; the stub never reorders the rows by them.
        /// </summary>
        public GridColumnReadOnlyCollection SortedColumns => new GridColumnReadOnlyCollection(Columns.Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex));
        public string ActiveFilterString { get => ActiveFilterCriteria?.ToString() ?? ""; set => ActiveFilterCriteria = CriteriaOperator.Parse(value); }

        CriteriaOperator activeFilterCriteria;

        /// <summary>The filter of the rows; SubstituteFilter handlers may put another in its place as it is set.</summary>
        public CriteriaOperator ActiveFilterCriteria
        {
            get => activeFilterCriteria;
            set
            {
                var args = new DevExpress.Data.SubstituteFilterEventArgs(value);
                SubstituteFilter?.Invoke(this, args);
                activeFilterCriteria = args.Filter;
                OnActiveFilterCriteriaChanged();
                OnActiveFilterChanged(this, EventArgs.Empty);
                RefreshData();
            }
        }

        protected virtual void OnActiveFilterChanged(object sender, EventArgs e) { }
        protected virtual void OnActiveFilterCriteriaChanged() { }
        protected virtual void OnActiveFilterEnabledChanged() { }

        public event EventHandler<DevExpress.Data.SubstituteFilterEventArgs> SubstituteFilter;

        public event DevExpress.Data.SelectionChangedEventHandler SelectionChanged;

        /// <summary>The columns the find panel searches: the visible ones that allow it.</summary>
        protected virtual List<DevExpress.Data.IDataColumnInfo> GetFindToColumnsCollection() =>
            VisibleColumns.Where(IsAllowFindColumn).Select(CreateIDataColumnInfoForFilter).ToList();

        protected virtual bool IsAllowFindColumn(GridColumn column) => column != null && !string.IsNullOrEmpty(column.FieldName);

        protected DevExpress.Data.IDataColumnInfo CreateIDataColumnInfoForFilter(GridColumn column) => new FindColumnInfo(column);

        sealed class FindColumnInfo : DevExpress.Data.IDataColumnInfo
        {
            readonly GridColumn column;
            public FindColumnInfo(GridColumn column) { this.column = column; }
            public string FieldName => column.FieldName;
            public string Caption => column.Caption;
            public Type FieldType => column.ColumnType;
        }
        bool activeFilterEnabled = true;
        public bool ActiveFilterEnabled { get => activeFilterEnabled; set { if (activeFilterEnabled == value) return; activeFilterEnabled = value; OnActiveFilterEnabledChanged(); RefreshData(); } }
        public GridColumn FocusedColumn { get; set; }

        IList DataRows => GridControl?.DataSource as IList ?? (GridControl?.DataSource as IListSource)?.GetList();
        IList filteredRows;
        /// <summary>The data source's objects that the active filter lets through (all of them while it is off).</summary>
        IList Rows => ReferenceEquals(activeFilterCriteria, null) || !activeFilterEnabled || DataRows == null ? DataRows
            : filteredRows ??= DataRows.Cast<object>().Where(new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator(new DevExpress.Data.Filtering.Helpers.EvaluatorContextDescriptorDefault(typeof(object)), activeFilterCriteria).Fit).ToList();
        /// <summary>
        /// Rows are only filtered in this stub; unlike the DevExpress views, they are never sorted
        /// or grouped by the columns' SortOrder or GroupIndex, so a row handle is always an index
        /// into the data source or into its filtered list.
        /// </summary>
        public int RowCount => Rows?.Count ?? 0;

        public int FocusedRowHandle
        {
            get => focusedRowHandle;
            set
            {
                if (focusedRowHandle == value) return;
                var previous = focusedRowHandle;
                focusedRowHandle = value;
                // the row the user moves to is the one selected row
                selectedRows.Clear();
                if (value >= 0) selectedRows.Add(value);
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, value));
                FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(value, GetRow(value)));
            }
        }

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount ? Rows[rowHandle] : null;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public int GetRowHandle(int dataSourceIndex) => dataSourceIndex < 0 || Rows == DataRows ? dataSourceIndex : Rows.IndexOf(DataRows[dataSourceIndex]);
        public GridState State { get; internal set; }
        public object GetRowCellValue(int rowHandle, GridColumn column) => column?.GetValue(GetRow(rowHandle));
        public object GetRowCellValue(int rowHandle, string fieldName) => GetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName) ?? new GridColumn { FieldName = fieldName });
        public int[] GetSelectedRows() => selectedRows.ToArray();
        public void SelectRow(int rowHandle) { if (!selectedRows.Contains(rowHandle)) { selectedRows.Add(rowHandle); OnSelectionChanged(); } }
        public void UnselectRow(int rowHandle) { if (selectedRows.Remove(rowHandle)) OnSelectionChanged(); }
        public void ClearSelection() { selectedRows.Clear(); OnSelectionChanged(); }
        public virtual void SelectAll() { selectedRows.Clear(); selectedRows.AddRange(Enumerable.Range(0, RowCount)); OnSelectionChanged(); }
        /// <summary>
        /// These have empty bodies in the stub, so every SelectRow, UnselectRow or ClearSelection
        /// raises SelectionChanged at once rather than once per batch as in DevExpress.
        /// </summary>
        public void BeginSelection() { }
        public void EndSelection() { }
        public void ClearSorting() { foreach (var c in Columns) c.SortOrder = ColumnSortOrder.None; }
        public void RefreshData() { filteredRows = null; if (FocusedRowHandle >= RowCount) FocusedRowHandle = RowCount - 1; GridControl?.ShowRows(); }
        /// <summary>
        /// This does nothing in the stub; the DevExpress view filters its rows by the find text.
        /// </summary>
        public virtual void ApplyFindFilter(string text) { }
        public virtual object GetGroupRowValue(int rowHandle, GridColumn column) => GetRowCellValue(rowHandle, column);
        void OnSelectionChanged() => SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs());

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event EventHandler<FocusedRowObjectChangedEventArgs> FocusedRowObjectChanged;
        /// <summary>
        /// The stub never raises this event, so ShowRows and Export use each column's DisplayFormat
        /// text without letting a handler change it.
        /// </summary>
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        /// <summary>
        /// The stub never raises ValidateRow or ShowingEditor, because its list has no cell
        /// editors.
        /// </summary>
        public event EventHandler<ValidateRowEventArgs> ValidateRow;
        public event CancelEventHandler ShowingEditor;
        public event DevExpress.XtraEditors.FilterControlEventHandler FilterEditorCreated;
        protected virtual void OnFilterEditorCreated(DevExpress.XtraEditors.FilterControlEventArgs e) => FilterEditorCreated?.Invoke(this, e);
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public GridColumn FocusedColumn { get; set; }
    }

    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public object Value { get; set; }
        public string DisplayText { get; set; }
        public bool IsForGroupRow { get; set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public object Row { get; set; }
        public object Value { get; set; }
    }

    public class ValidateRowEventArgs : EventArgs
    {
        public object Row { get; set; }
        public int RowHandle { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public enum ShowFilterPanelMode { Default, Never }
    public enum GridState { Normal, Customization }
    public enum DataControllerType { Regular, Server }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : Component
    {
        bool visible;
        public ColumnView View { get; internal set; }
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get => visible; set { visible = value; if (value && VisibleIndex < 0) VisibleIndex = View?.Columns.Count(c => c.Visible && c != this) ?? 0; if (!value) VisibleIndex = -1; } }
        /// <summary>
        /// In this stub, setting VisibleIndex alone does not show or hide the column, unlike
        /// DevExpress; only the Visible setter does.
        /// </summary>
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        int groupIndex = -1;
        /// <summary>The column's place among the grouping columns (-1: not grouped); a change tells the view that grouping starts.</summary>
        public int GroupIndex { get => groupIndex; set { if (groupIndex == value) return; groupIndex = value; (View as DevExpress.XtraGrid.Views.Grid.GridView)?.RaiseStartGrouping(); } }
        public int SortIndex { get; set; } = -1;
        public ColumnSortOrder SortOrder { get; set; }
        public ColumnSortMode SortMode { get; set; }
        public ColumnFilterMode FilterMode { get; set; }
        public FixedStyle Fixed { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public DevExpress.Utils.Drawing.HeaderObjectImageOptions ImageOptions { get; } = new DevExpress.Utils.Drawing.HeaderObjectImageOptions();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
        public Type UnboundDataType { get; set; }
        public string UnboundExpression { get; set; }
        /// <summary>
        /// Unlike DevExpress, a bound column here always reports object, because its type is not
        /// taken from the data field; UnboundExpression is stored but never evaluated, so an
        /// unbound column's value comes from GetValue like any other.
        /// </summary>
        public Type ColumnType => UnboundDataType ?? typeof(object);
        public string GetCaption() => string.IsNullOrEmpty(Caption) ? FieldName : Caption;
        public RepositoryItem RealColumnEdit => ColumnEdit ?? new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        /// <summary>
        /// This measures only the caption, plus 20 pixels and at least MinWidth, while DevExpress
        /// also takes the cell contents into account.
        /// </summary>
        public int GetBestWidth() => Math.Max(MinWidth, TextRenderer.MeasureText(GetCaption() ?? "", Control.DefaultFont).Width + 20);

        /// <summary>The value of the column's field (a property path) in a row object.</summary>
        internal object GetValue(object row)
        {
            object value = row;
            foreach (var part in (FieldName ?? "").Split('.'))
            {
                if (value == null || part.Length == 0) return value;
                value = TypeDescriptor.GetProperties(value)[part]?.GetValue(value);
            }
            return value;
        }
    }

    public class OptionsColumn
    {
        public DefaultBoolean AllowGroup { get; set; }
        public DefaultBoolean AllowSort { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowAutoFilter { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public AutoFilterCondition AutoFilterCondition { get; set; }
        public DefaultBoolean ImmediateUpdatePopupDateFilterOnCheck { get; set; }
        public DefaultBoolean ImmediateUpdatePopupExcelFilter { get; set; }
    }

    /// <summary>A list of a view's columns taken at one moment (its visible or sorted columns); the view's own
    /// <see cref="GridColumnCollection"/> is one too.</summary>
    public class GridColumnReadOnlyCollection : Collection<GridColumn>
    {
        public GridColumnReadOnlyCollection() { }
        /// <summary>
        /// Unlike its DevExpress namesake, this collection can still be changed after it is built.
        /// </summary>
        public GridColumnReadOnlyCollection(IEnumerable<GridColumn> columns) : base(columns.ToList()) { }
    }

    public class GridColumnCollection : GridColumnReadOnlyCollection
    {
        readonly ColumnView view;
        public GridColumnCollection(ColumnView view) { this.view = view; }
        protected override void InsertItem(int index, GridColumn item) { item.View = view; base.InsertItem(index, item); }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName, Name = "col" + fieldName }; Add(c); return c; }
        public GridColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public GridColumn ColumnByName(string name) => this.FirstOrDefault(c => c.Name == name);
    }

    public class GridColumnSummaryItem
    {
        public string FieldName { get; set; }
        public IFormatProvider Format { get; set; }
        public SummaryItemType SummaryType { get; set; }
    }

    /// <summary>A column's summaries; adding or removing one raises CollectionChanged with that item.</summary>
    public class GridColumnSummaryItemCollection : Collection<GridColumnSummaryItem>
    {
        public event CollectionChangeEventHandler CollectionChanged;
        protected override void InsertItem(int index, GridColumnSummaryItem item) { base.InsertItem(index, item); OnChanged(CollectionChangeAction.Add, item); }
        protected override void SetItem(int index, GridColumnSummaryItem item) { var old = this[index]; base.SetItem(index, item); OnChanged(CollectionChangeAction.Remove, old); OnChanged(CollectionChangeAction.Add, item); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); OnChanged(CollectionChangeAction.Remove, old); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(CollectionChangeAction.Refresh, null); }
        void OnChanged(CollectionChangeAction action, GridColumnSummaryItem item) => CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(action, item));
    }

    public enum FixedStyle { None, Left, Right }
    public enum AutoFilterCondition { Default, Contains }
}
