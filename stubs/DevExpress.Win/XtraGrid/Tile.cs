// Stands in for the tile and Kanban view of DevExpress.XtraGrid (DevExpress.XtraGrid.Views.Tile), written from this
// project's callers: the view keeps its tile template, table layout, Kanban groups and options over the grid's rows,
// and raises its item events; no drawing engine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.TableLayout;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Tile
{
    public class TileView : ColumnView
    {
        public TileView() { }
        public TileView(GridControl grid) { GridControl = grid; }

        public TileViewAppearances Appearance { get; } = new TileViewAppearances();
        public TileViewColumns ColumnSet { get; } = new TileViewColumns();
        public TileViewOptionsTiles OptionsTiles { get; } = new TileViewOptionsTiles();
        public TileViewOptionsKanban OptionsKanban { get; } = new TileViewOptionsKanban();
        public TileViewOptionsDragDrop OptionsDragDrop { get; } = new TileViewOptionsDragDrop();
        public TileViewOptionsBehavior OptionsBehavior { get; } = new TileViewOptionsBehavior();
        public TileViewOptionsSelection OptionsSelection { get; } = new TileViewOptionsSelection();
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public TileColumnCollection TileColumns { get; } = new TileColumnCollection();
        public TileRowCollection TileRows { get; } = new TileRowCollection();
        public List<TableSpan> TileSpans { get; } = new List<TableSpan>();
        public TileItemElementCollection TileTemplate { get; } = new TileItemElementCollection();

        /// <summary>The tile of a row: a new item with a copy of the template's elements.</summary>
        public virtual TileViewItem CreateItem() => new TileViewItem();

        public KanbanGroup GetKanbanGroupByValue(object value) => OptionsKanban.Groups.FirstOrDefault(g => Equals(g.GroupValue, value));
        public object GetKanbanGroupValue(KanbanGroup group) => group?.GroupValue;

        /// <summary>How many rows fall in a Kanban group, by the group column's value.</summary>
        public int GetChildRowCount(KanbanGroup group)
        {
            var column = ColumnSet.GroupColumn;
            if (group == null || column == null) return 0;
            return Enumerable.Range(0, RowCount).Count(i => Equals(GetRowCellValue(i, column), group.GroupValue));
        }

        /// <summary>
        /// Nothing in this stub raises these events. DevExpress raises ItemCustomize as it prepares
        /// each tile for display, and raises the others when a tile is double-clicked, dragged or
        /// dropped, or when a group's footer button is clicked.
        /// </summary>
        public event EventHandler<TileViewItemCustomizeEventArgs> ItemCustomize;
        public event EventHandler<TileViewItemClickEventArgs> ItemDoubleClick;
        public event EventHandler<ItemDragEventArgs> ItemDrag;
        public event EventHandler<BeforeItemDropEventArgs> BeforeItemDrop;
        public event EventHandler<GroupFooterButtonClickEventArgs> GroupFooterButtonClick;
    }

    public class TileViewAppearances
    {
        public AppearanceObject Group { get; } = new AppearanceObject();
        public AppearanceObject ItemNormal { get; } = new AppearanceObject();
    }

    public class TileViewColumns
    {
        public GridColumn GroupColumn { get; set; }
    }

    public class TileViewOptionsTiles
    {
        public Padding GroupTextPadding { get; set; }
        public HighlightFocusedTileStyle HighlightFocusedTileStyle { get; set; }
        public HorzAlignment HorizontalContentAlignment { get; set; }
        public VertAlignment VerticalContentAlignment { get; set; }
        public int IndentBetweenGroups { get; set; }
        public int IndentBetweenItems { get; set; }
        public Padding ItemPadding { get; set; }
        public Size ItemSize { get; set; }
        public TileViewLayoutMode LayoutMode { get; set; }
        public Padding Padding { get; set; }
        public bool StretchItems { get; set; }
    }

    public class TileViewOptionsKanban
    {
        public List<KanbanGroup> Groups { get; } = new List<KanbanGroup>();
        public DefaultBoolean ShowGroupBackground { get; set; }
        public DefaultBoolean FadeOutGroupContent { get; set; }
        public KanbanGroupFooterButton GroupFooterButton { get; } = new KanbanGroupFooterButton();
    }

    public class TileViewOptionsDragDrop
    {
        public bool AllowDrag { get; set; }
    }

    public class TileViewOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    public class TileViewOptionsBehavior
    {
        public bool AllowSmoothScrolling { get; set; }
    }

    public class TileColumnCollection : Collection<TableColumnDefinition>
    {
        /// <summary>
        /// Both methods are empty here. In DevExpress they bracket a batch of changes so that the
        /// tile layout is updated once, at EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class TileRowCollection : Collection<TableRowDefinition>
    {
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class KanbanGroup
    {
        public string Caption { get; set; }
        public object GroupValue { get; set; }
        public bool AllowItemDrag { get; set; } = true;
        public List<KanbanGroup> DropTargetGroups { get; } = new List<KanbanGroup>();
        public KanbanGroupFooterButton FooterButton { get; } = new KanbanGroupFooterButton();
    }

    public class KanbanGroupFooterButton
    {
        public DefaultBoolean Visible { get; set; }
        public string Text { get; set; }
    }

    public class TileViewItem
    {
        public TileViewItem() { Elements = CreateElementCollection(); }
        public TileItemElementCollection Elements { get; }
        public TileItemAppearances AppearanceItem { get; } = new TileItemAppearances();
        protected virtual TileItemElement CreateTileItemElement() => new TileViewItemElement();
        protected virtual TileItemElementCollection CreateElementCollection() => new TileItemElementCollection(this);
    }

    public class TileViewItemElement : TileItemElement
    {
        public TileViewColumn Column { get; set; }
    }

    public class TileViewColumn : GridColumn { }

    public class TileViewItemClickEventArgs : EventArgs
    {
        public TileViewItemClickEventArgs(TileViewItem item) { Item = item; }
        public TileViewItem Item { get; }
    }

    public class TileViewItemCustomizeEventArgs : EventArgs
    {
        public TileViewItemCustomizeEventArgs(int rowHandle, TileViewItem item) { RowHandle = rowHandle; Item = item; }
        public int RowHandle { get; }
        public TileViewItem Item { get; }
    }

    public class TileViewHitInfo
    {
        public bool InGroup { get; set; }
        public bool InItem { get; set; }
        public TileViewGroupInfo GroupInfo { get; set; }
    }

    public class TileViewGroupInfo
    {
        public KanbanGroup GroupCore { get; set; }
    }

    public class ItemDragEventArgs : EventArgs
    {
        public ItemDragEventArgs(int rowHandle, TileViewHitInfo hitInfo) { RowHandle = rowHandle; HitInfo = hitInfo; }
        public int RowHandle { get; }
        public TileViewHitInfo HitInfo { get; }
        public bool AllowDrop { get; set; } = true;
    }

    public class BeforeItemDropEventArgs : EventArgs
    {
        public BeforeItemDropEventArgs(int rowHandle, KanbanGroup kanbanGroup, KanbanGroup newKanbanGroup) { RowHandle = rowHandle; KanbanGroup = kanbanGroup; NewKanbanGroup = newKanbanGroup; }
        public int RowHandle { get; }
        public KanbanGroup KanbanGroup { get; }
        public KanbanGroup NewKanbanGroup { get; }
        public bool Handled { get; set; }
    }

    public class GroupFooterButtonClickEventArgs : EventArgs
    {
        public GroupFooterButtonClickEventArgs(KanbanGroup kanbanGroup) { KanbanGroup = kanbanGroup; }
        public KanbanGroup KanbanGroup { get; }
    }

    public enum HighlightFocusedTileStyle { Default, Overlay }
    public enum TileViewLayoutMode { Default, Table }
}
