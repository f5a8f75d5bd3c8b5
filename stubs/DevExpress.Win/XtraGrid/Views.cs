// Stands in for the grid, explorer and tile views of DevExpress.XtraGrid (GridView with its options, events, hit
// info, view info, handlers, painters, menus and localizer ids), written from this project's callers: plain objects
// holding what the callers set and raising the events they subscribe to; no drawing engine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridView : ColumnView
    {
        public GridView() { }
        public GridView(GridControl ownerGrid) { GridControl = ownerGrid; }
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsClipboard OptionsClipboard { get; } = new GridOptionsClipboard();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
        public GridOptionsHint OptionsHint { get; } = new GridOptionsHint();
        public GridOptionsImageLoad OptionsImageLoad { get; } = new GridOptionsImageLoad();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public string NewItemRowText { get; set; }
        public string PreviewFieldName { get; set; }
        public int PreviewLineCount { get; set; }
        /// <summary>
        /// Setting this here only stores the number. In DevExpress it scrolls the view and raises
        /// TopRowChanged.
        /// </summary>
        public int TopRowIndex { get; set; }
        /// <summary>Row and column header heights in pixels; -1 sizes them from the font.</summary>
        public int RowHeight { get; set; } = -1;
        public int ColumnPanelRowHeight { get; set; } = -1;
        public int LeftCoord { get; set; }
        /// <summary>
        /// Here the result holds only the point, with HitTest None, no column and an invalid row
        /// handle. DevExpress works out which element lies under the point.
        /// </summary>
        public new DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo CalcHitInfo(Point point) => new GridHitInfo { HitPoint = point };
        public virtual int GroupCount => Columns.Count(c => c.GroupIndex >= 0);
        public bool IsFindPanelVisible { get; private set; }
        public virtual bool Editable => OptionsBehavior.Editable;
        public virtual bool CanShowEditor => Editable;
        public DevExpress.XtraGrid.Views.Grid.Customization.CustomizationForm CustomizationForm { get; private set; }

        public bool IsFilterRow(int rowHandle) => rowHandle == GridControl.AutoFilterRowHandle;
        public bool IsNewItemRow(int rowHandle) => rowHandle == GridControl.NewItemRowHandle;
        public GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));
        public override object GetViewInfo() { if (fViewInfo == null) CreateViewInfo(); return fViewInfo; }
        /// <summary>The view's layout information; <see cref="CreateViewInfo"/> puts it here (a derived view its own).</summary>
        protected GridViewInfo fViewInfo;
        protected GridViewInfo ViewInfo => (GridViewInfo)GetViewInfo();
        protected virtual void CreateViewInfo() { fViewInfo = new GridViewInfo(this); }

        /// <summary>
        /// These three methods do nothing here. In DevExpress they size columns to their content
        /// and collapse or expand every group row.
        /// </summary>
        public void BestFitColumns() { }
        public void CollapseAllGroups() { }
        public void ExpandAllGroups() { }
        public void ShowFindPanel() => IsFindPanelVisible = true;
        public void HideFindPanel() => IsFindPanelVisible = false;

        /// <summary>
        /// The event fires here before CustomizationForm is assigned, so on the first call a
        /// handler reads null. In DevExpress the form already exists when the event fires, and this
        /// stub never shows the form.
        /// </summary>
        public void ShowCustomization()
        {
            ShowCustomizationForm?.Invoke(this, EventArgs.Empty);
            CustomizationForm = new DevExpress.XtraGrid.Views.Grid.Customization.CustomizationForm();
        }

        /// <summary>
        /// Empty here. DevExpress opens its filter editor dialog.
        /// </summary>
        public void ShowFilterEditor(GridColumn defaultColumn) { }
        /// <summary>
        /// Here the panel counts as shown only while a filter is set, for any mode other than
        /// Never. In DevExpress the ShowAlways mode shows it even with no filter.
        /// </summary>
        public virtual bool IsShowFilterPanel => OptionsView.ShowFilterPanelMode != DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never && ActiveFilterCriteria is object;
        /// <summary>
        /// Returns the visible index unchanged. DevExpress maps it to a row handle through sorting
        /// and grouping, where group rows have negative handles.
        /// </summary>
        public int GetVisibleRowHandle(int rowVisibleIndex) => rowVisibleIndex;
        public DevExpress.XtraEditors.BaseEdit ActiveEditor { get; protected set; }
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public string GetFocusedDisplayText() => FocusedColumn?.DisplayFormat.GetDisplayText(GetRowCellValue(FocusedRowHandle, FocusedColumn)) ?? "";
        protected object GetHintObjectInfo() => null;

        /// <summary>Copies the selected rows' visible cells to the clipboard as tab-separated text.</summary>
        public void CopyToClipboard()
        {
            var columns = VisibleColumns.ToList();
            var lines = GetSelectedRows().Select(r => string.Join("\t", columns.Select(c => c.DisplayFormat.GetDisplayText(GetRowCellValue(r, c)))));
            var text = string.Join(Environment.NewLine, lines);
            if (OptionsClipboard.CopyColumnHeaders == DefaultBoolean.True) text = string.Join("\t", columns.Select(c => c.GetCaption())) + Environment.NewLine + text;
            if (text.Length > 0) Clipboard.SetText(text);
        }
        public bool IsDataRow(int rowHandle) => rowHandle >= 0;
        public bool IsGroupRow(int rowHandle) => rowHandle < 0 && rowHandle != GridControl.InvalidRowHandle && !IsFilterRow(rowHandle) && !IsNewItemRow(rowHandle);
        public void RefreshRow(int rowHandle) => GridControl?.Invalidate();
        protected DevExpress.XtraGrid.Views.Base.DataControllerType requireDataControllerType;
        protected virtual ToolTipControlInfo GetToolTipObjectInfoCore(DevExpress.Utils.Drawing.GraphicsCache cache, Point p) => null;
        protected virtual DevExpress.XtraEditors.Filtering.FilterColumnCollection CreateFilterColumnCollection() => new DevExpress.XtraEditors.Filtering.FilterColumnCollection();
        protected virtual void OnColumnVisibleIndexChangedEx(GridColumn column) => ColumnPositionChanged?.Invoke(column, EventArgs.Empty);
        protected virtual void OnColumnDeleted(GridColumn column) { }
        protected virtual void UpdateEditorProperties(DevExpress.XtraEditors.BaseEdit editor) { }
        public event EventHandler StartGrouping;
        internal void RaiseStartGrouping() => StartGrouping?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// This stub raises only StartGrouping (through RaiseStartGrouping), ColumnPositionChanged
        /// (through OnColumnVisibleIndexChangedEx) and ShowCustomizationForm (through
        /// ShowCustomization). DevExpress raises the other events on user input and while drawing.
        /// </summary>
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event RowCellClickEventHandler RowCellClick;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
        public event EventHandler<CustomColumnDataEventArgs> CustomUnboundColumnData;
        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;
        public event CustomDrawEventHandler CustomDrawEmptyForeground;
        public event EventHandler ColumnPositionChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event EventHandler ShowCustomizationForm;
        public event EventHandler HideCustomizationForm;
        public event EventHandler EndSorting;
        public event EventHandler TopRowChanged;
        public event EventHandler<FilterPopupExcelEventArgs> ShowFilterPopupExcel;
        public event EventHandler<DevExpress.XtraGrid.Views.Grid.FilterPopupExcelDataEventArgs> FilterPopupExcelData;
        public event EventHandler<FilterPopupExcelCustomizeTemplateEventArgs> FilterPopupExcelCustomizeTemplate;
        public event EventHandler<FilterPopupExcelQueryFilterCriteriaEventArgs> FilterPopupExcelQueryFilterCriteria;
        public event EventHandler<FilterPopupExcelParseFilterCriteriaEventArgs> FilterPopupExcelParseFilterCriteria;
    }

    public class GridViewAppearances
    {
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
    }

    public class GridOptionsView
    {
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowPreview { get; set; }
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool AutoCalcPreviewLineCount { get; set; }
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode ShowFilterPanelMode { get; set; }
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool CopyToClipboardWithRowHeaders { get; set; }
        public EditorShowMode EditorShowMode { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class GridOptionsClipboard
    {
        public DefaultBoolean CopyColumnHeaders { get; set; }
    }

    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; } = true;
    }

    public class GridOptionsFind
    {
        public DefaultBoolean AllowFindInExpandedDetails { get; set; }
        public bool AllowFindPanel { get; set; } = true;
        public bool AllowMruItems { get; set; } = true;
        public bool AlwaysVisible { get; set; }
        public string FindFilterColumns { get; set; } = "*";
        public string FindNullPrompt { get; set; }
    }

    public class GridOptionsHint
    {
        public bool ShowColumnHeaderHints { get; set; } = true;
    }

    public class GridOptionsImageLoad
    {
        public bool AsyncLoad { get; set; }
        public bool CacheThumbnails { get; set; } = true;
        public bool LoadThumbnailImagesFromDataSource { get; set; } = true;
        public ImageContentAnimationType AnimationType { get; set; }
    }

    public class GridOptionsMenu
    {
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool EnableGroupRowMenu { get; set; }
        public DefaultBoolean ShowAddNewSummaryItem { get; set; }
        public bool ShowAutoFilterRowItem { get; set; } = true;
        public bool ShowConditionalFormattingItem { get; set; }
        public bool ShowDateTimeGroupIntervalItems { get; set; } = true;
        public bool ShowFooterItem { get; set; }
        public bool ShowGroupSortSummaryItems { get; set; } = true;
        public bool ShowGroupSummaryEditorItem { get; set; }
        public bool ShowSplitItem { get; set; } = true;
        public DefaultBoolean ShowSummaryItemMode { get; set; }
    }

    public class GridOptionsFilter
    {
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
        public DefaultBoolean ShowCustomFunctions { get; set; }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridMenuType menuType, GridViewMenu menu, GridHitInfo hitInfo) { MenuType = menuType; Menu = menu; HitInfo = hitInfo; }
        public GridMenuType MenuType { get; }
        public GridViewMenu Menu { get; set; }
        public GridHitInfo HitInfo { get; }
        public bool Allow { get; set; } = true;
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class RowCellClickEventArgs : EventArgs
    {
        public RowCellClickEventArgs(MouseButtons button, int rowHandle, GridColumn column, object cellValue) { Button = button; RowHandle = rowHandle; Column = column; CellValue = cellValue; }
        public MouseButtons Button { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public bool Handled { get; set; }
    }

    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem, object cellValue)
        {
            RowHandle = rowHandle; Column = column; RepositoryItem = repositoryItem; CellValue = cellValue;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
        public object CellValue { get; }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; set; }
        public DevExpress.XtraGrid.Views.Grid.Drawing.IndicatorObjectInfoArgs Info { get; } = new DevExpress.XtraGrid.Views.Grid.Drawing.IndicatorObjectInfoArgs();
        public bool Handled { get; set; }
    }

    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

    public class CustomDrawEventArgs : EventArgs
    {
        public DrawAppearance Appearance { get; } = new DrawAppearance();
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; set; }
        public Rectangle Bounds { get; set; }
        public bool Handled { get; set; }
        /// <summary>
        /// Draws nothing here. In DevExpress it paints the element the default way, so a handler
        /// can draw over it.
        /// </summary>
        public void DefaultDraw() { }
    }

    public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);

    public class DrawAppearance : AppearanceObject
    {
        public void DrawString(DevExpress.Utils.Drawing.GraphicsCache cache, string text, Rectangle bounds, Brush brush, StringFormat format) =>
            cache?.Graphics?.DrawString(text, Font, brush, bounds, format);
    }

    public class FilterPopupExcelEventArgs : EventArgs
    {
        public FilterPopupExcelEventArgs(GridColumn column) { Column = column; }
        public GridColumn Column { get; }
        public DevExpress.Utils.Filtering.Internal.CustomUIFilterType DefaultFilterType { get; set; }
        public bool ShowFiltersTab { get; set; } = true;
    }

    /// <summary>The values the Excel-style filter offers for a column; handlers may replace them.</summary>
    public class FilterPopupExcelDataEventArgs : EventArgs
    {
        readonly List<DevExpress.Utils.Filtering.Internal.ExcelFilterDataItem> items;
        public FilterPopupExcelDataEventArgs(GridColumn column, IEnumerable<DevExpress.Utils.Filtering.Internal.ExcelFilterDataItem> items) { Column = column; this.items = items.ToList(); }
        public GridColumn Column { get; }
        public IEnumerable<DevExpress.Utils.Filtering.Internal.ExcelFilterDataItem> DataItems => items;
        public object[] Values => items.Select(i => i.Value).ToArray();
        public void ClearData() => items.Clear();
        /// <summary>
        /// isChecked is ignored here. In DevExpress it sets whether the value starts out checked in
        /// the filter list.
        /// </summary>
        public void AddData(object value, string text, bool isChecked) => items.Add(new DevExpress.Utils.Filtering.Internal.ExcelFilterDataItem(value, text));
        public void ChangeText(object value, string text)
        {
            var index = items.FindIndex(i => Equals(i.Value, value));
            if (index >= 0) items[index] = new DevExpress.Utils.Filtering.Internal.ExcelFilterDataItem(value, text);
        }
    }

    public class FilterPopupExcelCustomizeTemplateEventArgs : EventArgs
    {
        public FilterPopupExcelCustomizeTemplateEventArgs(GridColumn column, Control template) { Column = column; Template = template; }
        public GridColumn Column { get; }
        public Control Template { get; }
    }

    public class FilterPopupExcelQueryFilterCriteriaEventArgs : EventArgs
    {
        public FilterPopupExcelQueryFilterCriteriaEventArgs(GridColumn column, string path, object value) { Column = column; Path = path; Value = value; }
        public GridColumn Column { get; }
        public string Path { get; }
        public object Value { get; }
        public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria { get; set; }
    }

    public class FilterPopupExcelParseFilterCriteriaEventArgs : EventArgs
    {
        public FilterPopupExcelParseFilterCriteriaEventArgs(GridColumn column, DevExpress.Data.Filtering.CriteriaOperator filterCriteria) { Column = column; FilterCriteria = filterCriteria; }
        public GridColumn Column { get; }
        public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria { get; }
        public object[] ParsedValues { get; private set; }
        public void SetValue(object value) => ParsedValues = new[] { value };
        public void SetValues(System.Collections.IEnumerable values) => ParsedValues = values.Cast<object>().ToArray();
    }

    public enum GridMenuType { User, Summary, Column, Group, Row }
    public enum DrawFocusRectStyle { None, RowFullFocus }
    public enum GridMultiSelectMode { RowSelect, CellSelect }
    public enum NewItemRowPosition { None }
}

namespace DevExpress.XtraGrid.Views.Grid.Customization
{
    public class CustomizationForm : DevExpress.XtraEditors.Customization.CustomizationFormBase
    {
        public CustomCustomizationListBox ActiveListBox { get; } = new CustomCustomizationListBox();
    }

    public class CustomCustomizationListBox : ListBox
    {
        public DevExpress.XtraGrid.Views.Base.ColumnView View { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridViewInfo
    {
        public GridViewInfo(DevExpress.XtraGrid.Views.Grid.GridView view) { View = view; }
        public DevExpress.XtraGrid.Views.Grid.GridView View { get; }
        /// <summary>
        /// A fixed 20 here. DevExpress derives the value from the font and skin.
        /// </summary>
        public virtual int MinRowHeight => 20;
        public DevExpress.XtraGrid.Drawing.GridFilterPanelInfoArgs FilterPanel { get; } = new DevExpress.XtraGrid.Drawing.GridFilterPanelInfoArgs();
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        protected virtual void UpdateFilterPanelInfo() { }
        /// <summary>
        /// Always returns a new object with empty Bounds here. DevExpress returns null for a row
        /// that is not on screen.
        /// </summary>
        public GridRowInfo GetGridRowInfo(int rowHandle) => new GridRowInfo { RowHandle = rowHandle };
        public GridCellInfo GetGridCellInfo(GridHitInfo hitInfo) => new GridCellInfo { Column = hitInfo?.Column, RowHandle = hitInfo?.RowHandle ?? GridControl.InvalidRowHandle };
    }

    public class GridHitInfo
    {
        public Point HitPoint { get; set; }
        public GridHitTest HitTest { get; set; }
        public GridColumn Column { get; set; }
        public int RowHandle { get; set; } = GridControl.InvalidRowHandle;
        public bool InRow => RowHandle != GridControl.InvalidRowHandle;
        public bool InRowCell => InRow && Column != null;
        public bool InDataRow => RowHandle >= 0;
        public bool IsInEdit { get; set; }
    }

    public class GridCellInfo
    {
        public GridColumn Column { get; set; }
        public int RowHandle { get; set; }
        public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo { get; set; }
    }

    public class GridRowInfo
    {
        public int RowHandle { get; set; }
        public Rectangle Bounds { get; set; }
    }

    public enum GridHitTest { None, RowCell, FilterPanelCloseButton }
}

namespace DevExpress.XtraGrid.Views.Grid.Drawing
{
    public class GridElementsPainter
    {
        public GridElementsPainter(BaseView view) { View = view; }
        public BaseView View { get; }
    }

    public class GridSkinElementsPainter : GridElementsPainter
    {
        public GridSkinElementsPainter(BaseView view) : base(view) { }
        protected virtual DevExpress.Utils.Drawing.ObjectPainter CreateFilterPanelPainter() => new DevExpress.XtraGrid.Drawing.SkinGridFilterPanelPainter(View);
    }

    public class IndicatorObjectInfoArgs : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public int ImageIndex { get; set; } = -1;
        public object ImageCollection { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.Handler
{
    public class GridHandler : DevExpress.XtraGrid.Views.Base.Handler.BaseViewHandler
    {
        public GridHandler(DevExpress.XtraGrid.Views.Grid.GridView view) : base(view) { }
        public new DevExpress.XtraGrid.Views.Grid.GridView View => (DevExpress.XtraGrid.Views.Grid.GridView)base.View;
    }
}

namespace DevExpress.XtraGrid.Views.Base.Handler
{
    public class BaseViewHandler
    {
        public BaseViewHandler(BaseView view) { View = view; }
        public BaseView View { get; }
        protected virtual bool OnMouseDown(MouseEventArgs ev) => false;
        protected virtual bool OnMouseMove(MouseEventArgs ev) => false;
        protected virtual bool OnMouseUp(MouseEventArgs ev) => false;
        protected virtual void OnMouseLeave(EventArgs e) { }
    }
}

namespace DevExpress.XtraGrid.Registrator
{
    public class ViewPaintStyle { }

    public class GridSkinPaintStyle : ViewPaintStyle
    {
        public virtual DevExpress.XtraGrid.Views.Grid.Drawing.GridElementsPainter CreateElementsPainter(BaseView view) => new DevExpress.XtraGrid.Views.Grid.Drawing.GridSkinElementsPainter(view);
    }

    public class ViewPaintStyleCollection : Collection<ViewPaintStyle> { }

    public class BaseInfoRegistrator
    {
        public virtual string ViewName => "BaseView";
        public ViewPaintStyleCollection PaintStyles { get; } = new ViewPaintStyleCollection();
        public virtual ViewPaintStyle PaintStyleByLookAndFeel(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel, string name) => PaintStyles.FirstOrDefault();
        public virtual BaseView CreateView(GridControl grid) => new DevExpress.XtraGrid.Views.Grid.GridView();
        public virtual DevExpress.XtraGrid.Views.Base.Handler.BaseViewHandler CreateHandler(BaseView view) => new DevExpress.XtraGrid.Views.Base.Handler.BaseViewHandler(view);
    }

    public class GridInfoRegistrator : BaseInfoRegistrator
    {
        public override string ViewName => "GridView";
    }

    public class InfoCollection : Collection<BaseInfoRegistrator> { }
}

namespace DevExpress.XtraGrid.Menu
{
    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(DevExpress.XtraGrid.Views.Grid.GridView view) { View = view; }
        public DevExpress.XtraGrid.Views.Grid.GridView View { get; }

        /// <summary>The item whose Tag is the given localizer id, searched through submenus.</summary>
        public DXMenuItem Find(object tag) => Find(Items, tag);

        static DXMenuItem Find(DXMenuItemCollection items, object tag)
        {
            foreach (var item in items)
            {
                if (Equals(item.Tag, tag)) return item;
                if (item is DXSubMenuItem sub && Find(sub.Items, tag) is DXMenuItem found) return found;
            }
            return null;
        }
    }

    public class GridViewColumnMenu : GridViewMenu
    {
        public GridViewColumnMenu(DevExpress.XtraGrid.Views.Grid.GridView view) : base(view) { }
        public GridColumn Column { get; set; }
    }

    public class GridViewGroupPanelMenu : GridViewMenu
    {
        public GridViewGroupPanelMenu(DevExpress.XtraGrid.Views.Grid.GridView view) : base(view) { }
    }
}

namespace DevExpress.XtraGrid.Localization
{
    public enum GridStringId
    {
        CustomizationFormColumns, MenuColumnAutoFilterRowHide, MenuColumnAutoFilterRowShow, MenuColumnBestFit, MenuColumnBestFitAllColumns,
        MenuColumnClearSorting, MenuColumnColumnCustomization, MenuColumnEditGroupSummary, MenuColumnFilterEditor, MenuColumnGroup,
        MenuColumnGroupBox, MenuColumnRemoveColumn, MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnUnGroup,
        MenuGroupPanelClearGrouping, MenuGroupPanelFullCollapse, MenuGroupPanelFullExpand, MenuGroupPanelHide, MenuGroupPanelShow,
        PopupBandAdding, PopupBandRemoving
    }
}

namespace DevExpress.XtraGrid.Drawing
{
    public class GridFilterPanelInfoArgs : DevExpress.XtraEditors.Drawing.FilterPanelInfoArgsBase
    {
        public Rectangle ActiveButtonBounds { get; set; }
        public bool ShowCloseButton { get; set; }
    }

    public class SkinGridFilterPanelPainter : DevExpress.Utils.Drawing.ObjectPainter
    {
        public SkinGridFilterPanelPainter(object provider) { Provider = provider; }
        public object Provider { get; }
        protected virtual Rectangle CalcVisualBounds(DevExpress.XtraEditors.Drawing.FilterPanelInfoArgsBase e, Rectangle client) => client;
    }
}

namespace DevExpress.XtraGrid.Views.WinExplorer
{
    public class WinExplorerView : ColumnView
    {
        public WinExplorerView() { }
        public WinExplorerView(GridControl ownerGrid) { GridControl = ownerGrid; }
        public WinExplorerViewColumns ColumnSet { get; } = new WinExplorerViewColumns();
        public WinExplorerViewOptionsView OptionsView { get; } = new WinExplorerViewOptionsView();
        public WinExplorerViewOptionsBehavior OptionsBehavior { get; } = new WinExplorerViewOptionsBehavior();
        public WinExplorerViewOptionsSelection OptionsSelection { get; } = new WinExplorerViewOptionsSelection();
        public DevExpress.XtraGrid.Views.Grid.GridOptionsImageLoad OptionsImageLoad { get; } = new DevExpress.XtraGrid.Views.Grid.GridOptionsImageLoad();
        public WinExplorerViewOptionsViewStyles OptionsViewStyles { get; } = new WinExplorerViewOptionsViewStyles();
        public object SmallImages { get; set; }
        public object MediumImages { get; set; }
        public object LargeImages { get; set; }
        public object ExtraLargeImages { get; set; }
        /// <summary>
        /// Always returns an empty hit info here, so InItem is false. DevExpress finds the item
        /// under the point.
        /// </summary>
        public new DevExpress.XtraGrid.Views.WinExplorer.ViewInfo.WinExplorerViewHitInfo CalcHitInfo(Point point) => new DevExpress.XtraGrid.Views.WinExplorer.ViewInfo.WinExplorerViewHitInfo();
        /// <summary>
        /// Does nothing here. DevExpress expands every group of the view.
        /// </summary>
        public void ExpandAllGroups() { }
        protected virtual DevExpress.XtraGrid.Views.Base.Handler.BaseViewHandler CreateHandler() => new DevExpress.XtraGrid.Views.WinExplorer.Handler.WinExplorerViewHandler(this);

        /// <summary>
        /// Nothing in this stub raises these events. DevExpress raises them on a double-click, when
        /// a thumbnail is needed and before a context menu opens.
        /// </summary>
        public event WinExplorerViewItemDoubleClickEventHandler ItemDoubleClick;
        public event EventHandler<ThumbnailImageEventArgs> GetThumbnailImage;
        public event DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler PopupMenuShowing;
    }

    public class WinExplorerViewColumns
    {
        public GridColumn TextColumn { get; set; }
        public GridColumn GroupColumn { get; set; }
        public GridColumn SmallImageIndexColumn { get; set; }
        public GridColumn MediumImageIndexColumn { get; set; }
        public GridColumn LargeImageIndexColumn { get; set; }
        public GridColumn ExtraLargeImageIndexColumn { get; set; }
        public GridColumn LargeImageColumn { get; set; }
    }

    public class WinExplorerViewOptionsView
    {
        public WinExplorerViewStyle Style { get; set; }
    }

    public class WinExplorerViewOptionsBehavior
    {
        public bool ReadOnly { get; set; }
        public bool Editable { get; set; } = true;
    }

    public class WinExplorerViewOptionsSelection
    {
        public bool AllowMarqueeSelection { get; set; }
        public bool MultiSelect { get; set; }
        public IconItemSelectionMode ItemSelectionMode { get; set; }
    }

    public class WinExplorerViewOptionsViewStyles
    {
        public WinExplorerViewStyleOptions Small { get; } = new WinExplorerViewStyleOptions();
        public WinExplorerViewStyleOptions Medium { get; } = new WinExplorerViewStyleOptions();
        public WinExplorerViewStyleOptions Large { get; } = new WinExplorerViewStyleOptions();
        public WinExplorerViewStyleOptions ExtraLarge { get; } = new WinExplorerViewStyleOptions();
    }

    public class WinExplorerViewStyleOptions
    {
        public Size ImageSize { get; set; }
    }

    public class WinExplorerViewItemDoubleClickEventArgs : EventArgs
    {
        public WinExplorerViewItemDoubleClickEventArgs(DevExpress.XtraGrid.Views.WinExplorer.ViewInfo.WinExplorerItemViewInfo itemInfo) { ItemInfo = itemInfo; }
        public DevExpress.XtraGrid.Views.WinExplorer.ViewInfo.WinExplorerItemViewInfo ItemInfo { get; }
    }

    public delegate void WinExplorerViewItemDoubleClickEventHandler(object sender, WinExplorerViewItemDoubleClickEventArgs e);

    public enum WinExplorerViewStyle { Default, ExtraLarge, Large, Medium, Small, Tiles }
    public enum IconItemSelectionMode { Default, Click, MouseDownFocusedMouseUpSelected }
}

namespace DevExpress.XtraGrid.Views.WinExplorer.Handler
{
    public class WinExplorerViewHandler : DevExpress.XtraGrid.Views.Base.Handler.BaseViewHandler
    {
        public WinExplorerViewHandler(BaseView view) : base(view) { }
        protected WinExplorerView WinExplorerView => (WinExplorerView)View;
    }
}

namespace DevExpress.XtraGrid.Views.WinExplorer.ViewInfo
{
    public class WinExplorerViewHitInfo
    {
        public WinExplorerViewHitTest HitTest { get; set; }
        public WinExplorerItemViewInfo ItemInfo { get; set; }
        public bool InItem => ItemInfo != null;
    }

    public class WinExplorerItemViewInfo
    {
        public WinExplorerItemViewInfo(DevExpress.XtraGrid.Views.Grid.ViewInfo.GridRowInfo row, string text) { Row = row; Text = text; }
        public DevExpress.XtraGrid.Views.Grid.ViewInfo.GridRowInfo Row { get; }
        public string Text { get; }
    }

    public enum WinExplorerViewHitTest { None }
}
