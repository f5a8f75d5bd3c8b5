/*
 * Shows records as a Kanban board. A grid control hosts a tile view whose groups, tile layout,
 * bound columns, sort order and drop rules are all built from a Kanban data source in one Setup
 * call. The grid holds the object space, frame and type info. The view reads them to resolve the
 * grouping member, style each tile and fill drag and drop arguments. Setup must run before the
 * view shows data, because the view's handlers read KanbanDataSource and its TileDefinition.
 * Footer buttons, drag checks and drop handling are passed on to delegates held by group
 * definitions and the data source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.TableLayout;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Tile;
using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Events;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;
using Model = VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Kanban;

/// <summary>
/// Grid control whose main and only registered view is the XafKanbanView created in the
/// constructor; the view keeps a back reference to this control to reach the data source, frame and
/// type info.
/// </summary>
[ToolboxItem(true)]
public class XafKanbanGridControl : DevExpress.XtraGrid.GridControl
{
    public XafKanbanView KanbanView { get; }
    public IElrivioObjectSpace ObjectSpace { get; }
    public ITypeInfo TypeInfo { get; }
    public Frame Frame { get; }
    /// <summary>
    /// Set by Setup and null until then; the view's GroupedMemberInfo, TileDefinition and event
    /// handlers all dereference it.
    /// </summary>
    public VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.DataSource.IKanbanDataSource KanbanDataSource { get; set; }

    public XafKanbanGridControl(IElrivioObjectSpace objectSpace, Frame frame, ITypeInfo typeInfo)
    {
        ObjectSpace = objectSpace;
        Frame = frame;
        TypeInfo = typeInfo;

        // The view is created before the layout settings below because MainView and ViewCollection
        // both need it.
        KanbanView = new XafKanbanView(this);

        //
        //XafKanbanGridControl
        //
        this.Margin = new Padding(0);
        this.Padding = new Padding(0);
        this.Dock = DockStyle.Fill;
        this.Location = new System.Drawing.Point(0, 0);
        this.MainView = KanbanView;
        this.Name = nameof(XafKanbanGridControl);
        // Dock is Fill, so this size only matters until the control sits in a parent.
        this.Size = new System.Drawing.Size(945, 522);
        this.TabIndex = 0;
        this.ViewCollection.AddRange([KanbanView]);
    }

    /// <summary>
    /// Builds the whole board on the first call, while the control is not yet initialized; on later
    /// calls only the binding at the end runs. CreateKanbanDefinition must fill groups and the tile
    /// definition before anything reads them. Layout rows and columns are added before the template
    /// elements that refer to them by index. Sorting comes after the bound columns so that it can
    /// reuse them.
    /// </summary>
    public void Setup(VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.DataSource.IKanbanDataSource dataSource)
    {
        if (!IsInitialized)
        {
            // Must run first; every property read below comes from the definition it produces.
            dataSource.CreateKanbanDefinition();
            KanbanDataSource = dataSource;
            KanbanView.OptionsDragDrop.AllowDrag = dataSource.AllowDragAndDrop;
            KanbanView.OptionsKanban.ShowGroupBackground = dataSource.ShowGroupBackground;
            KanbanView.OptionsKanban.FadeOutGroupContent = dataSource.FadeOutGroupContent;
            KanbanView.ShowCardCount = dataSource.ShowCardCount;

            // A size is applied only when the tile grid has at least one column and one row;
            // otherwise the view keeps its default of 290 by 170.
            if (dataSource.TileDefinition.Columns.Length > 0 && dataSource.TileDefinition.Rows.Length > 0)
            {
                var defaultSize = new Size(dataSource.TileDefinition.Width, dataSource.TileDefinition.Height);
                KanbanView.OptionsTiles.ItemSize = ScaleDPI.ScaleSize(defaultSize);
            }

            KanbanView.OptionsKanban.GroupFooterButton.Visible = DevExpress.Utils.DefaultBoolean.True;

            // Grouping column for the board; a record lands in the KanbanGroup whose GroupValue
            // matches this field's value.
            var groupColumn = new TileViewColumn()
            {
                FieldName = dataSource.GroupFieldName,
                SortIndex = 0, //important. Make sure group always has sort index 0.
                SortMode = ColumnSortMode.Value,
                SortOrder = DevExpress.Data.ColumnSortOrder.None
            };
            KanbanView.Columns.Add(groupColumn);
            KanbanView.ColumnSet.GroupColumn = groupColumn;

            // Groups are added in OrderIndex order, so that order, not list order, sets their
            // position on the board.
            var groupDefinitons = dataSource.KanbanGroups.OrderBy(x => x.OrderIndex).ToArray();
            // Maps each definition to its created group so the drop-target loop below, which walks
            // the unsorted list, can find the matching view group.
            var groupMap = new Dictionary<VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition.KanbanGroupDefinition, KanbanGroup>();
            foreach (var groupDefinition in groupDefinitons)
            {
                var kanbanGroup = new XafKanbanGroup(groupDefinition);
                KanbanView.OptionsKanban.Groups.Add(kanbanGroup);
                groupMap[groupDefinition] = kanbanGroup;
            }



            KanbanView.GroupFooterButtonClick += KanbanView_GroupFooterButtonClick;

            // Lets every group accept drops from every other group but not from itself: with 3
            // groups each gets 2 targets, 6 links in all. A definition missing from groupMap fails
            // TryGetValue and is skipped.
            for (int i = 0; i < dataSource.KanbanGroups.Count; i++)
            {
                var current = dataSource.KanbanGroups[i];
                for (int j = 0; j < dataSource.KanbanGroups.Count; j++)
                {
                    var target = dataSource.KanbanGroups[j];
                    if (!ReferenceEquals(current, target) &&
                        groupMap.TryGetValue(current, out var c) &&
                        groupMap.TryGetValue(target, out var t))
                    {
                        c.DropTargetGroups.Add(t);
                    }
                }
            }

            // Copies cell spans from the definition so one tile element can cover several table
            // cells.
            foreach (var span in dataSource.TileDefinition.TileSpans)
            {
                TableSpan newSpan = new()
                {
                    ColumnIndex = span.ColumnIndex,
                    ColumnSpan = span.ColumnSpan,
                    RowIndex = span.RowIndex,
                    RowSpan = span.RowSpan,
                };
                KanbanView.TileSpans.Add(newSpan);
            }

            // BeginUpdate and EndUpdate batch the additions; each column gets a fixed pixel width
            // from its definition.
            KanbanView.TileColumns.BeginUpdate();
            foreach (var column in dataSource.TileDefinition.Columns)
            {
                var newColumn = new TableColumnDefinition();
                newColumn.Length.Value = column.Width;
                newColumn.Length.Type = TableDefinitionLengthType.Pixel;
                KanbanView.TileColumns.Add(newColumn);
            }
            KanbanView.TileColumns.EndUpdate();

            KanbanView.TileRows.BeginUpdate();
            foreach (var row in dataSource.TileDefinition.Rows)
            {
                // Row heights are fixed pixels, while AutoHeight and top and bottom padding come
                // from each row definition.
                var newRow = new TableRowDefinition { PaddingTop = row.PaddingTop, PaddingBottom = row.PaddingBottom, AutoHeight = row.AutoHeight };
                newRow.Length.Type = TableDefinitionLengthType.Pixel;
                newRow.Length.Value = row.Height;
                KanbanView.TileRows.Add(newRow);
            }
            KanbanView.TileRows.EndUpdate();

            // Walks every cell, row by row, where tileRow[i] is the element for column i. A cell
            // with a field name becomes a bound element and a cell with only static text becomes a
            // text element. A cell with neither adds nothing.
            foreach (var tileRow in dataSource.TileDefinition.Rows)
            {
                for (int i = 0; i < dataSource.TileDefinition.Columns.Length; i++)
                {
                    var tileElement = tileRow[i];

                    // A field-bound cell gets its own grid column named after the field plus
                    // "Column" so the element can show that field; FormatString, when given, sets
                    // its display format.
                    if (!string.IsNullOrWhiteSpace(tileElement.FieldName))
                    {
                        //bind column to tileview
                        var newColumn = new TileViewColumn()
                        {
                            Name = tileElement.FieldName + "Column",
                            FieldName = tileElement.FieldName,
                            MinWidth = 25,
                            Visible = true,
                            Width = 45,
                            VisibleIndex = 1
                        };
                        if (!string.IsNullOrWhiteSpace(tileElement.FormatString))
                        {
                            newColumn.DisplayFormat.FormatString = tileElement.FormatString;
                        }
                        KanbanView.Columns.Add(newColumn);

                        //add an item element to tileview
                        XafTileViewItemElement item = new(tileElement) { Column = newColumn };
                        // A Height or Width of -1 keeps the default size; any other value is
                        // scaled for screen DPI.
                        if (tileElement.Height != -1) item.Height = ScaleDPI.ScaleVertical(tileElement.Height);
                        if (tileElement.Width != -1) item.Width = ScaleDPI.ScaleHorizontal(tileElement.Width);
                        item.Text = tileElement.FieldName;
                        item.TextAlignment = ConvertFromDefinition(tileElement.TextAlignment);
                        item.TextVisible = tileElement.TextVisible;
                        item.ImageVisible = tileElement.ImageVisible;
                        item.AnimateTransition = tileElement.AnimateTransition;
                        item.MaxLineCount = tileElement.MaxLineCount;
                        item.ImageAlignment = ConvertFromDefinition(tileElement.ImageAlignment);
                        item.ImageBorder = TileItemElementImageBorderMode.Stretch;
                        // ColumnIndex and RowIndex place the element in the table layout built
                        // above, and spans copied earlier can widen it.
                        item.ColumnIndex = tileElement.Column.Index;
                        item.RowIndex = tileElement.Row.Index;
                        item.Appearance.Normal.Font = tileElement.Font;
                        item.Appearance.Normal.ForeColor = tileElement.ForeColor;
                        KanbanView.TileTemplate.Add(item);
                    }
                    else if (!string.IsNullOrWhiteSpace(tileElement.StaticText))
                    {
                        // A static-text cell gets the same styling as a bound one but no Column,
                        // so its Text is the fixed StaticText.
                        XafTileViewItemElement item = new(tileElement);
                        if (tileElement.Height != -1) item.Height = ScaleDPI.ScaleVertical(tileElement.Height);
                        if (tileElement.Width != -1) item.Width = ScaleDPI.ScaleHorizontal(tileElement.Width);
                        item.Text = tileElement.StaticText;
                        item.TextAlignment = ConvertFromDefinition(tileElement.TextAlignment);
                        item.TextVisible = tileElement.TextVisible;
                        item.ImageVisible = tileElement.ImageVisible;
                        item.AnimateTransition = tileElement.AnimateTransition;
                        item.MaxLineCount = tileElement.MaxLineCount;
                        item.ImageAlignment = ConvertFromDefinition(tileElement.ImageAlignment);
                        item.ImageBorder = TileItemElementImageBorderMode.Stretch;
                        item.ColumnIndex = tileElement.Column.Index;
                        item.RowIndex = tileElement.Row.Index;
                        item.Appearance.Normal.Font = tileElement.Font;
                        item.Appearance.Normal.ForeColor = tileElement.ForeColor;
                        KanbanView.TileTemplate.Add(item);
                    }
                }
            }

            // Applies sort fields in SortIndex order. A column already bound to that field is
            // looked up by field name and reused, and a missing one is created with the same
            // settings as a tile column.
            foreach (var kanbanSortProperty in dataSource.Sorting.OrderBy(x => x.SortIndex))
            {
                var newColumn = KanbanView.Columns[kanbanSortProperty.FieldName];
                if (newColumn is null)
                {
                    newColumn = new TileViewColumn()
                    {
                        Name = kanbanSortProperty.FieldName + "Column",
                        FieldName = kanbanSortProperty.FieldName,
                        MinWidth = 25,
                        Visible = true,
                        Width = 45,
                        VisibleIndex = 1
                    };
                    KanbanView.Columns.Add(newColumn);
                }
                newColumn.SortIndex = kanbanSortProperty.SortIndex;
                newColumn.SortMode = ColumnSortMode.Value;
                newColumn.SortOrder = kanbanSortProperty.SortOrer;
            }

            //fix wrongly aligned tiles when there is filtering after resetting itemsize
            if (dataSource.TileDefinition.Columns.Length > 0 && dataSource.TileDefinition.Rows.Length > 0)
            {
                KanbanView.OptionsTiles.ItemSize = ScaleDPI.ScaleSize(new Size(dataSource.TileDefinition.Width, dataSource.TileDefinition.Height));
            }
        }

        // Binding comes after columns, groups and template exist and runs on every call, so a
        // repeated call rebinds data without rebuilding the layout.
        DataSource = dataSource;
    }

    /// <summary>
    /// Runs the clicked group's footer action with the application and that group's definition;
    /// groups that are not XafKanbanGroup and definitions without an action do nothing.
    /// </summary>
    private void KanbanView_GroupFooterButtonClick(object sender, GroupFooterButtonClickEventArgs e)
    {
        if (e.KanbanGroup is XafKanbanGroup xafKanbanGroup)
        {
            xafKanbanGroup.Definition.FooterButton.Action?.Invoke(Frame.Application, xafKanbanGroup.Definition);
        }
    }

    /// <summary>
    /// Casts the definition's alignment straight to the DevExpress enum, so the two enums must
    /// share numeric values; a value with no matching TileItemContentAlignment throws
    /// NotSupportedException.
    /// </summary>
    private TileItemContentAlignment ConvertFromDefinition(KanbanContentAlignment definition)
    {
        if (!Enum.IsDefined(typeof(TileItemContentAlignment), (int)definition))
        {
            throw new NotSupportedException();
        }
        return (TileItemContentAlignment)definition;
    }
}

/// <summary>
/// View-side group that keeps its definition, which the footer click handler reads to find the
/// action to run.
/// </summary>
public class XafKanbanGroup : KanbanGroup
{
    public XafKanbanGroup(Model.KanbanGroupDefinition definition)
    {
        Definition = definition;
        Caption = definition.Caption;
        GroupValue = definition.GroupValue;
        AllowItemDrag = definition.AllowItemDrag;
        // The footer button is shown only when the definition has an action to run.
        FooterButton.Visible = definition.FooterButton.Action is not null ?
            DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        FooterButton.Text = definition.FooterButton.Text;
    }

    public VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition.KanbanGroupDefinition Definition { get; }
}

/// <summary>
/// Tile view in table layout that shows records as Kanban cards. It styles each tile per record,
/// adds card counts to group headers and sends drag and drop through the data source's callbacks.
/// </summary>
public class XafKanbanView : TileView
{
    /// <summary>
    /// Cache for GroupedMemberInfo; filled on first read and never reset.
    /// </summary>
    private IMemberInfo groupedMemberInfo;

    public XafKanbanGridControl KanbanGridControl { get; }

    public Model.TileDefinition TileDefinition => KanbanGridControl.KanbanDataSource.TileDefinition;
    public DevExpress.Utils.DefaultBoolean ShowCardCount { get; set; }
    /// <summary>
    /// Resolves the group field on the grid's type info once and caches it, so Setup must have set
    /// KanbanDataSource before the first read.
    /// </summary>
    public IMemberInfo GroupedMemberInfo
    {
        get
        {
            if (groupedMemberInfo is null)
            {
                groupedMemberInfo = KanbanGridControl.TypeInfo.FindMember(KanbanGridControl.KanbanDataSource.GroupFieldName);
            }
            return groupedMemberInfo;
        }
    }

    #region Initialize

    public XafKanbanView(XafKanbanGridControl gridControl) : base(gridControl)
    {
        KanbanGridControl = gridControl;

        //
        //XafKanbanView
        //
        this.Name = nameof(XafKanbanView);

        #region Appearence and Behaviour

        this.OptionsBehavior.AllowSmoothScrolling = true;

        //Appearence
        this.Appearance.Group.Font = new Font("Tahoma", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.Appearance.Group.ForeColor = Color.FromArgb(151, 151, 151);
        this.Appearance.Group.Options.UseFont = true;
        this.Appearance.Group.Options.UseForeColor = true;
        this.Appearance.ItemNormal.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.Appearance.ItemNormal.Options.UseFont = true;

        this.OptionsTiles.GroupTextPadding = new Padding(0, 12, 0, 12);
        this.OptionsTiles.HighlightFocusedTileStyle = DevExpress.XtraGrid.Views.Tile.HighlightFocusedTileStyle.Overlay;
        this.OptionsTiles.HorizontalContentAlignment = DevExpress.Utils.HorzAlignment.Center;
        this.OptionsTiles.IndentBetweenGroups = 15;
        this.OptionsTiles.IndentBetweenItems = 5;
        this.OptionsTiles.ItemPadding = new Padding(10);
        // Default tile size; Setup replaces it when the tile definition has columns and rows.
        this.OptionsTiles.ItemSize = new Size(290, 170);
        this.OptionsTiles.LayoutMode = TileViewLayoutMode.Table;
        this.OptionsTiles.Padding = new Padding(0, 5, 5, 0);
        this.OptionsTiles.VerticalContentAlignment = DevExpress.Utils.VertAlignment.Top;
        this.OptionsTiles.StretchItems = true;

        #endregion

        this.ItemCustomize += KabanView_ItemCustomize;
        this.CustomColumnDisplayText += KabanView_CustomColumnDisplayText;

        // Multi-select and dragging start enabled; Setup later sets AllowDrag from the data
        // source, while the drag handlers attached here stay subscribed.
        OptionsSelection.MultiSelect = true;
        OptionsDragDrop.AllowDrag = true;

        if (OptionsDragDrop.AllowDrag)
        {
            this.BeforeItemDrop += KabanView_BeforeItemDrop;
            this.ItemDrag += KabanView_ItemDrag;
        }
    }

    /// <summary>
    /// Decides whether the dragged card may drop at the current hit point. A drop already refused
    /// stays refused, and a hit outside any group or item is refused. A target group with a null
    /// group value is also refused. Otherwise the drop is allowed unless CustomizeItemDragAction
    /// clears AllowDrop in its arguments.
    /// </summary>
    private void KabanView_ItemDrag(object sender, DevExpress.XtraGrid.Views.Tile.ItemDragEventArgs e)
    {

        if (!e.AllowDrop)
        {
            return;
        }
        else if (e.HitInfo.InGroup || e.HitInfo.InItem)
        {
            object draggedObject = this.GetRow(e.RowHandle);
            // The source value is read from the record through the grouping member, and is null
            // when no row is found for the handle.
            object sourceGroupValue = draggedObject != null ? GroupedMemberInfo.GetValue(draggedObject) : null;
            object targetGroupValue = GetKanbanGroupValue(e.HitInfo.GroupInfo.GroupCore);
            if (targetGroupValue is null)
            {
                e.AllowDrop = false;
                return;
            }

            KanbanDragArgs eArgs = new()
            {
                AllowDrop = true
            };
            if (KanbanGridControl.KanbanDataSource.CustomizeItemDragAction != null)
            {
                eArgs.Frame = KanbanGridControl.Frame;
                eArgs.DraggedObject = draggedObject;
                eArgs.SourceGroupValue = sourceGroupValue;
                eArgs.TargetGroupValue = targetGroupValue;
                KanbanGridControl.KanbanDataSource.CustomizeItemDragAction(eArgs);
            }
            e.AllowDrop = eArgs.AllowDrop;

        }
        else
        {
            e.AllowDrop = false;
        }
    }

    /// <summary>
    /// When CustomizeBeforeItemDropAction is set, it receives the record, both group values, the
    /// frame and the application. The event is then marked handled, so the view skips its own drop
    /// processing and the callback owns any change to the record's group. Without the callback the
    /// view's default drop runs.
    /// </summary>
    private void KabanView_BeforeItemDrop(object sender, BeforeItemDropEventArgs e)
    {
        if (KanbanGridControl.KanbanDataSource.CustomizeBeforeItemDropAction != null)
        {
            var eArgs = new KanbanBeforeDropArgs()
            {
                DraggedObject = GetRow(e.RowHandle),
                Frame = KanbanGridControl.Frame,
                SourceGroupValue = e.KanbanGroup.GroupValue,
                TargetGroupValue = e.NewKanbanGroup.GroupValue,
                Application = KanbanGridControl.Frame.Application,
            };
            KanbanGridControl.KanbanDataSource.CustomizeBeforeItemDropAction(eArgs);
            e.Handled = true;
            RefreshData(); //觸發customizeItem事件更改tile顏色
        }
    }

    /// <summary>
    /// Enum cell values are shown through XpoCache translations instead of raw names. Unless
    /// ShowCardCount is False, group header text gets markup appended that puts the record count
    /// under the caption; a group with 3 records gets "3 " plus the 2–4 text.
    /// </summary>
    private void KabanView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        if (!e.IsForGroupRow && e.Value is Enum)
        {
            e.DisplayText = XpoCache.FindTranslation(e.Value.GetType(), e.Value.ToString());
        }
        if (ShowCardCount != DevExpress.Utils.DefaultBoolean.False)
        {
            if (e.IsForGroupRow)
            {
                var kanbanGroup = GetKanbanGroupByValue(e.Value);
                int recordsCount = GetChildRowCount(kanbanGroup);
                e.DisplayText = $"{e.DisplayText}<br><size=-7><r> <br><size=+3><r>" + GetRecordCountInString(recordsCount);
            }
        }
    }

    /// <summary>
    /// Picks the wording by count: 1 returns the one-record text alone, and 2 to 4 return the count
    /// plus the 2–4 text, as in "3 " plus that text. Every other count, including 0, returns the
    /// count plus the five-and-more text, as in "7 " plus that text.
    /// </summary>
    private string GetRecordCountInString(int count)
    {
        if (count == 1)
        {
            return LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_OneRecord;
        }
        else if (count is >= 2 and <= 4)
        {
            string forTwoToFourRecords =
                LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_2_4_Records;
            return $"{count} {forTwoToFourRecords}";
        }
        else
        {
            string fiveAndMoreRecords =
                LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_5AndMoreRecords;
            return $"{count} {fiveAndMoreRecords}";
        }
    }

    /// <summary>
    /// Styles one tile for its record. The background comes from BackGroundColorFieldName unless
    /// that value is Color.Empty. Color members paint their element and hide its text, and enum
    /// members with ShowImagesForEnums show the value's image on the left. DynamicForeColor sets
    /// the text color when it returns a non-empty color. A null value in
    /// ConditionalValueVisibilityFieldName hides both text and image.
    /// </summary>
    private void KabanView_ItemCustomize(object sender, TileViewItemCustomizeEventArgs e)
    {
        if (TileDefinition != null)
        {
            var recordObject = GetRow(e.RowHandle);
            if (recordObject is null) return;
            var typeInfo = KanbanGridControl.TypeInfo;
            if (!string.IsNullOrWhiteSpace(TileDefinition.BackGroundColorFieldName))
            {
                var bgColor = (Color)typeInfo.FindMember(TileDefinition.BackGroundColorFieldName).GetValue(recordObject);
                if (bgColor != Color.Empty)
                {
                    e.Item.AppearanceItem.Normal.BackColor = bgColor;
                }
            }
            // Each template element added in Setup is an XafTileViewItemElement, which carries the
            // definition read here.
            foreach (XafTileViewItemElement element in e.Item.Elements)
            {
                var tileElement = element.Definition;
                var memberInfo = typeInfo.FindMember(tileElement.FieldName);
                if (memberInfo is not null)
                {
                    if (memberInfo.MemberType == typeof(Color))
                    {
                        var colorValue = (Color)memberInfo.GetValue(recordObject);
                        element.Appearance.Normal.BackColor = colorValue;
                        element.TextVisible = false;
                    }
                    else if (tileElement.ShowImagesForEnums && memberInfo.MemberType.IsEnum)
                    {
                        var enumValue = (Enum)memberInfo.GetValue(recordObject);
                        var imageName = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetEnumValueImageName(enumValue);
                        var imageInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo(imageName);

                        element.ImageOptions.AssignImage(imageInfo, 14);
                        element.ImageToTextAlignment = TileControlImageToTextAlignment.Left;
                        element.ImageAlignment = TileItemContentAlignment.MiddleLeft;
                    }
                }

                if (tileElement.DynamicForeColor is not null)
                {
                    var color = tileElement.DynamicForeColor(recordObject);
                    if (color != Color.Empty)
                    {
                        element.Appearance.Normal.ForeColor = color;
                    }
                }
                if (tileElement.TextVisible || tileElement.ImageVisible)
                {
                    // Checked only when the element would show text or an image; the hide affects
                    // just this record's tile.
                    if (!string.IsNullOrWhiteSpace(tileElement.ConditionalValueVisibilityFieldName))
                    {
                        var memberInfoForVis = KanbanGridControl.TypeInfo.FindMember(tileElement.ConditionalValueVisibilityFieldName);
                        if (memberInfoForVis is not null)
                        {
                            var memberValue = memberInfoForVis.GetValue(recordObject);
                            if (memberValue is null)
                            {
                                element.TextVisible = false;
                                element.ImageVisible = false;
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Tiles are created as XafTileViewItem instead of the base item type.
    /// </summary>
    public override TileViewItem CreateItem()
    {
        return new XafTileViewItem();
    }

    /// <summary>
    /// Detaches the four handlers the constructor attached, before base disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            ItemCustomize -= KabanView_ItemCustomize;
            CustomColumnDisplayText -= KabanView_CustomColumnDisplayText;
            BeforeItemDrop -= KabanView_BeforeItemDrop;
            ItemDrag -= KabanView_ItemDrag;
        }

        base.Dispose(disposing);
    }
}
