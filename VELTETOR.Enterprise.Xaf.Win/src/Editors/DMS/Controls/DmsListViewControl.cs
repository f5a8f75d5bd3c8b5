/*
 * Shows a list of document records in one DevExpress grid control that switches between a column
 * grid and a thumbnail explorer view. A toolbar offers view switching, sorting, grouping, a column
 * chooser, a data source picker, a master-detail toggle and a filter row that can be hidden.
 * Filter, tag and data source choices become criteria written under fixed keys of the list
 * editor's collection source. Sort, grouping and column visibility are applied to two parallel
 * column sets, one per view. Property names must be set before the first FindOrCreateGridView or
 * FindOrCreateWinExplorerView call, which builds both sets and both views from them in one pass,
 * and InitGridControl must precede ChangeViewType, which reads Grid. InitXafActionsFromFrame then
 * turns frame actions into context menu entries and, in nested views, toolbar buttons, while files
 * dropped from disk or Outlook are saved as new documents through a nested object space.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls {

    /// <summary>
    /// A few members carry the state shared across this class. ViewType names the view that is
    /// Grid's MainView. GroupProperty and SortOrder hold the last grouping and sort direction.
    /// dropDownButton1.Tag holds the current sort key menu item, which every ApplySorting call
    /// casts and reads. Grid, GridView and WinExplorerView start null: InitGridControl sets Grid,
    /// and the first FindOrCreate call creates both views together.
    /// </summary>
    public class DmsListViewControl : DevExpress.XtraEditors.XtraUserControl {

        /// <summary>
        /// Raised with the clicked row only when that row is an ElrivioBaseObject. Double clicks on
        /// group rows, headers or empty space raise nothing, and no hit test is done while no
        /// handler is attached.
        /// </summary>
        public event EventHandler<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsRowDoubleClickArgs> DmsDoubleClick;

        /// <summary>
        /// In this class it is raised by the explorer view's SelectionChanged and after every view
        /// switch, because the selection then comes from the other view.
        /// </summary>
        public event EventHandler DmsSelectionChanged;

        /// <summary>
        /// Raised when the explorer view's focused row or focused row object changes, and after
        /// every view switch.
        /// </summary>
        public event EventHandler DmsFocusedObjectChanged;

        /// <summary>
        /// The INDEX_ constants are VisibleIndex slots. Menu_ItemClick2 uses them when the column
        /// chooser shows a column again, and InitColumns uses some of them for the first layout.
        /// The Name column sits at 10, so the annotation slot of 15 puts that column right after
        /// Name when it is turned back on, ahead of the document type at 20.
        /// </summary>
        private const int INDEX_ANNOTATION_IDENTIFIER = 15;

        private const int INDEX_DOCUMENT_TYPE = 20;

        private const int INDEX_FILE_TYPE = 30;

        private const int INDEX_FILE_EXTENSION = 40;

        private const int INDEX_FILE_SIZE = 50;

        private const int INDEX_DATE = 60;

        private const int INDEX_ORIGIN = 80;

        /// <summary>
        /// Id and Guid use high slots, so when shown they appear after every lower-numbered column.
        /// </summary>
        private const int INDEX_ID = 900;

        private const int INDEX_GUID = 910;

        private const int INDEX_TAGS = 910;

        /// <summary>
        /// Created on the first InitColumns pass that finds data sources and then kept, so the
        /// Origin entry is added to the group combo once even though both column sets are built.
        /// </summary>
        private DmsComboBoxItem<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty>? _groupComboBoxItemOrigin;

        private System.ComponentModel.IContainer? components;

        /// <summary>
        /// The image name currently on ButtonView. ChangeViewTypeButton sets it to the icon of the
        /// view that a click switches to.
        /// </summary>
        private string _imageName_ButtonView = "DMS_GridView";

        /// <summary>
        /// Set after the first InitColumns pass for document links, so the second pass, which
        /// builds the other column set, adds no second copy of the dynamic group entries.
        /// </summary>
        private bool _dynamicGroupingLoaded;

        private DevExpress.XtraEditors.SearchControl searchControl1;

        /// <summary>
        /// Null until InitXafActionsFromFrame runs. DoMasterDetailButtonClick uses it to rebuild
        /// the frame's view after the mode changes.
        /// </summary>
        private DevExpress.ExpressApp.Frame? _frame;

        private DevExpress.XtraLayout.LayoutControlGroup Root;

        /// <summary>
        /// Public so the host can reach the layout. InitGridControl adds the grid to it, and
        /// AddXafActionsForGroup inserts action buttons into its LayoutGroupView.
        /// </summary>
        public DevExpress.XtraLayout.LayoutControl LayoutControl;

        public DevExpress.XtraEditors.SimpleButton ButtonView;

        private DevExpress.XtraEditors.ImageComboBoxEdit FileTypeComboBoxEdit;

        private DevExpress.XtraEditors.SearchLookUpEdit DocumentTypeLookupEdit;

        private DevExpress.XtraGrid.Views.Grid.GridView searchLookUpEdit1View;

        private DevExpress.XtraEditors.ComboBoxEdit GroupComboBoxEdit;

        private DevExpress.XtraEditors.DropDownButton dropDownButton1;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;

        private DevExpress.XtraLayout.LayoutControlGroup LayoutGroupFilter;

        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;

        private DevExpress.XtraLayout.LayoutControlGroup LayoutGroupView;

        /// <summary>
        /// Holds the grid's place in the designer layout. InitGridControl hides it once the real
        /// grid item is added.
        /// </summary>
        public DevExpress.XtraLayout.EmptySpaceItem EmptySpaceItemPlaceHolder;

        private DevExpress.XtraLayout.SimpleSeparator SimpleSplitterFilterGroup;

        private DevExpress.XtraEditors.CheckButton FilterCheckBoxButton;

        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;

        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;

        private DevExpress.XtraEditors.DropDownButton ColumnsDropDownButton;

        private DevExpress.XtraLayout.LayoutControlItem LayoutControlItemColumnsChooser;

        /// <summary>
        /// Maps a Guid to the text shown for it in the origin column and in the dynamic grouping
        /// columns. This class only adds entries and never removes them, so each Guid is resolved
        /// once and keeps its first text for the control's lifetime. The capacity of 100 is only a
        /// starting size.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<System.Guid, string> _customDisplayTextCacheOrigin = new System.Collections.Generic.Dictionary<System.Guid, string>(100);

        /// <summary>
        /// Entries for the row and thumbnail context menus. InitXafActionsFromFrame fills it, and
        /// InitPopupMenuItems turns it into fresh menu items each time a menu opens. The capacity
        /// of 20 is only a starting size.
        /// </summary>
        private readonly System.Collections.Generic.List<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem> _popupMenuItems = new System.Collections.Generic.List<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem>(20);

        /// <summary>
        /// The layout control's tooltip controller, set by the parameterless constructor. It
        /// supplies action tooltips for buttons placed in the layout.
        /// </summary>
        private DevExpress.Utils.ToolTipController? ToolTipController { get; set; }

        private VELTETOR.Enterprise.Xaf.Win.Editors.TokenEditor.ElrivioTokenEdit TagLookupEdit;

        private DevExpress.XtraEditors.DropDownButton DataSourceButton;

        private DevExpress.XtraLayout.LayoutControlItem LayoutControlItemDataSource;

        private DevExpress.XtraEditors.SimpleButton MasterDetailButton;

        private DevExpress.XtraLayout.LayoutControlItem MasterDetailLayoutItem;

        /// <summary>
        /// Null until the first FindOrCreateGridView or FindOrCreateWinExplorerView call, which
        /// creates both views together.
        /// </summary>
        public VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGridView? GridView { get; private set; }

        public VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsWinExplorerView? WinExplorerView { get; private set; }

        /// <summary>
        /// Set by InitGridControl. ChangeViewType and the thumbnail code use it with the
        /// null-forgiving operator, so it must be set before either runs.
        /// </summary>
        public DevExpress.XtraGrid.GridControl? Grid { get; private set; }

        /// <summary>
        /// Only ChangeViewType changes it, and it does so together with Grid.MainView. The view
        /// button, navigator visibility, column chooser visibility and the selection getters all
        /// read it.
        /// </summary>
        public DmsViewType ViewType { get; private set; }

        /// <summary>
        /// Null when only the parameterless constructor is used. Filter criteria, data source
        /// criteria, drag and drop, the document type list and the master-detail toggle all go
        /// through it.
        /// </summary>
        public VELTETOR.Enterprise.Xaf.Code.DMS.IDmsListEditor? ListEditor { get; private set; }

        /// <summary>
        /// The property names are the field names behind columns, search and criteria. InitColumns
        /// reads them once per column set, so a change after the views are built does not reach the
        /// columns. ApplyFilter and the search filter read the current values on every call.
        /// </summary>
        public string? NamePropertyName { get; set; }

        public string? OriginalNamePropertyName { get; set; }

        public string? IdPropertyName { get; set; }

        public string? GuidPropertyName { get; set; }

        /// <summary>
        /// When blank, no annotation column is created, the Annotation sort entry is hidden and
        /// annotation is not searched.
        /// </summary>
        public string? AnnotationPropertyName { get; set; }

        public string? SizePropertyName { get; set; }

        public string? TagPropertyName { get; set; }

        /// <summary>
        /// Each date name is optional. A blank name means that date column is not created, and
        /// sorting by Date then touches only the other one.
        /// </summary>
        public string? DateInsertPropertyName { get; set; }

        public string? DateCreatedPropertyName { get; set; }

        public string? DocumentTypePropertyName { get; set; }

        public string? FileTypePropertyName { get; set; }

        public string? FileExtensionTypePropertyName { get; set; }

        /// <summary>
        /// There are two separate sets because a GridColumn instance can belong to only one view.
        /// Sort and grouping changes are written to both, so a view switch keeps them.
        /// </summary>
        public DmsColumns GridViewColumns { get; } = new DmsColumns();

        public DmsColumns ExplorerViewColumns { get; } = new DmsColumns();

        /// <summary>
        /// The grouping last applied by ApplyGroupingCore. DataSourceMenuItemClick checks it to
        /// decide whether groups need expanding again.
        /// </summary>
        private VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty GroupProperty { get; set; }

        /// <summary>
        /// Flags of the grid columns that are currently visible. UpdateVisibleColumns rebuilds it,
        /// and the column chooser takes its first check marks from it.
        /// </summary>
        private VisibleDmsColumn VisibleColumns { get; set; }

        /// <summary>
        /// The current sort direction. InitSortComboBox starts it at Ascending, and each click on
        /// the sort button flips it through ChangeSortOrder.
        /// </summary>
        private DevExpress.Data.ColumnSortOrder SortOrder { get; set; }

        /// <summary>
        /// Set by SetSingleSelection. InitGridView and InitExplorerView read it, so views created
        /// later still get single selection.
        /// </summary>
        private bool IsSingleSelection { get; set; }

        private readonly object _lock = new object();

        /// <summary>
        /// Builds the toolbar and filter editors that need no list editor. Everything that depends
        /// on the object space, the data sources or the model is done by the constructor that takes
        /// IDmsListEditor.
        /// </summary>
        public DmsListViewControl() {
            // The layout must be built before any control below is configured. ViewType defaults
            // to Grid, so the view button starts showing the thumbnail icon.
            this.InitializeComponent();
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonView.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            // MouseClick, not Click, drives the view switch, and the popup menu entry calls
            // ChangeViewType directly.
            this.ButtonView.MouseClick += this.ButtonViewMouseClick;
            this.UpdateButtonOptions(this.ButtonView);
            this.ChangeViewTypeButton();
            // One SVG image collection supplies the file type editor's small images. Each enum
            // value's image is added under the value's name.
            var images = new DevExpress.Utils.SvgImageCollection();
            this.FileTypeComboBoxEdit.Properties.SmallImages = images;
            foreach (var item in Enum.GetValues<VELTETOR.Enterprise.BusinessModelling.FileType>()) {
                var image = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo($"Enum_FileType_{item}").CreateSvgImage();
                images.Add(item.ToString(), image);
                // The image index is the position just added to the collection, so items and
                // images stay aligned in enum order.
                var imageComboBoxItem = new DevExpress.XtraEditors.Controls.ImageComboBoxItem(VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(item), item, images.Count - 1);
                this.FileTypeComboBoxEdit.Properties.Items.Add(imageComboBoxItem);
            }
            // Translated prompts replace the English design-time prompts set in
            // InitializeComponent.
            this.FileTypeComboBoxEdit.Properties.NullValuePrompt = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.FileType));
            this.FileTypeComboBoxEdit.SelectedValueChanged += FileTypeComboBoxEditSelectedValueChanged;
            // With text editing off, a file type can only be picked from the list, and the clear
            // button is the way back to no file type filter.
            this.FileTypeComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.AddClearButton(FileTypeComboBoxEdit);
            this.DocumentTypeLookupEdit.Properties.NullValuePrompt = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.DocumentType));
            // The document type list is loaded on first popup rather than here, because this
            // constructor runs before ListEditor is assigned and the query needs its object space.
            this.DocumentTypeLookupEdit.QueryPopUp += this.DocumentTypeLookupEditQueryPopUp;
            this.DocumentTypeLookupEdit.EditValueChanged += this.DocumentTypeLookupEditEditValueChanged;
            this.AddClearButton(DocumentTypeLookupEdit);
            this.TagLookupEdit.Properties.NullText = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.TagCollection));
            this.TagLookupEdit.EditValueChanged += this.TagLookupEditEditValueChanged;
            this.TagLookupEdit.Properties.EditMode = DevExpress.XtraEditors.TokenEditMode.Manual;
            // InitSortComboBox sets dropDownButton1.Tag to the Name key. Every ApplySorting
            // overload later casts and reads that Tag, so it must run before any sorting.
            this.InitSortComboBox();
            this.searchControl1.QueryIsSearchColumn += this.SearchControl1QueryIsSearchColumn;
            this.GroupComboBoxEdit.Properties.NullValuePrompt = " " + VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.GroupBy;
            // The group combo can only be picked from its list. An empty value means no grouping,
            // which ApplyGroupingCore treats as None.
            this.GroupComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.GroupComboBoxEdit.Properties.ContextImageOptions.AssignImage("Action_ShowGroupByBox", 16);
            this.FilterCheckBoxButton.ImageOptions.AssignImage("Action_Filter", 16);
            // Checked is set before CheckedChanged is subscribed, and the value does not change,
            // so no event fires here. The explicit UpdateFilterGroup call below hides the filter
            // row to match.
            this.FilterCheckBoxButton.Checked = false;
            this.FilterCheckBoxButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.FilterCheckBoxButton.CheckedChanged += this.FilterCheckBoxButtonCheckedChanged;
            this.UpdateButtonOptions(this.FilterCheckBoxButton);
            this.UpdateFilterButtonTooltip();
            this.ColumnsDropDownButton.ImageOptions.AssignImage("Menu_ColumnChooser", 16);
            this.ColumnsDropDownButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.ColumnsDropDownButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
            string tooltipTitle = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Columns;
            this.ColumnsDropDownButton.Text = tooltipTitle;
            this.ColumnsDropDownButton.SuperTip = this.CreateTooltip(this.ColumnsDropDownButton.ImageOptions.SvgImage, tooltipTitle);
            this.UpdateButtonOptions(this.ColumnsDropDownButton);
            this.UpdateFilterGroup();
            // The layout control's tooltip controller is reused, or created if it has none, so
            // action buttons in the layout get tooltips through GetActiveObjectInfo.
            this.ToolTipController = this.LayoutControl.ToolTipController ??= new DevExpress.Utils.ToolTipController();
            this.ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
            this.ToolTipController.ShowBeak = true;
            this.ToolTipController.Rounded = true;
            this.ToolTipController.CloseOnClick = DevExpress.Utils.DefaultBoolean.True;
            this.ToolTipController.AllowHtmlText = true;
            // Delays are in milliseconds: a tooltip appears after 200 ms, reappears after 100 ms
            // when moving between items, and stays up for up to 20 seconds.
            this.ToolTipController.InitialDelay = 200;
            this.ToolTipController.ReshowDelay = 100;
            this.ToolTipController.AutoPopDelay = 20000;
            this.ToolTipController.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
            this.ToolTipController.RoundRadius = 0;
            // Activating the controller makes the GetActiveObjectInfo handler run while the mouse
            // is over the layout.
            this.ToolTipController.Active = true;
            string DataSourceText = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.DataSources;
            this.DataSourceButton.SuperTip = this.CreateTooltip(this.DataSourceButton.ImageOptions.SvgImage, DataSourceText);
        }

        /// <summary>
        /// Runs the parameterless constructor first, so every editor already exists when the
        /// list-editor-specific setup below starts.
        /// </summary>
        public DmsListViewControl(VELTETOR.Enterprise.Xaf.Code.DMS.IDmsListEditor listEditor) : this() {
            this.ListEditor = listEditor;
            // The tags offered in the tag filter come from the tag cache of the list editor's
            // session.
            var cache = VELTETOR.Enterprise.BusinessModelling.Tags.TagCache.GetCache(listEditor.CollectionSource.ObjectSpace.ToElrivioObjectSpace().ElrivioSession);
            var elrivioTypeInfo = VELTETOR.Enterprise.Xpo.XpoCache.FindTypeInfo<VELTETOR.Enterprise.BusinessModelling.Document>();
            // Tags are looked up by the document type's tag group, trimmed and lower-cased. When
            // no type info exists, the empty group name is used.
            string tagGroup = elrivioTypeInfo is not null ? VELTETOR.Utils.StringUtils.TrimToEmptyString(VELTETOR.Enterprise.BusinessModelling.Tags.TagService.Behaviour.GetTagGroup(elrivioTypeInfo)).ToLowerInvariant() : string.Empty;
            foreach (var tag in cache.GetTags(tagGroup)) {
                // Each token uses the tag as both its description and its value. The edit value
                // ApplyFilter reads is therefore the selected tag texts, comma separated.
                var token = new DevExpress.XtraEditors.TokenEditToken(tag, tag);
                this.TagLookupEdit.Properties.Tokens.Add(token);
            }
            // Annotation is named in the search prompt only for link objects, because
            // SearchControl1QueryIsSearchColumn searches the annotation field only when
            // AnnotationPropertyName is set.
            if (listEditor.ObjectTypeInfo?.Implements<VELTETOR.Enterprise.BusinessModelling.IDocumentLink>() == true) {
                this.searchControl1.Properties.NullValuePrompt = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.Name)) + ", " + VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.OriginalName)) + ", " + VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.DocumentLink), nameof(VELTETOR.Enterprise.BusinessModelling.DocumentLink.Annotation));
            }
            else {
                this.searchControl1.Properties.NullValuePrompt = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.Name)) + ", " + VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.OriginalName));
            }
            // DataSource selection
            this.DataSourceButton.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
            this.DataSourceButton.ImageOptions.AssignSmallImage("Enum_StoredViewType_DataSet");
            // The data source picker appears only when there are at least two sources, since one
            // source leaves nothing to choose.
            if (listEditor.DmsDataSources == null || listEditor.DmsDataSources.Count < 2) {
                this.LayoutControlItemDataSource.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }
            else {
                this.LayoutControlItemDataSource.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                // The popup holds three command items (All, Direct only, Related only) followed by
                // one check item per data source.
                var dropDownPopup = new DevExpress.Utils.Menu.DXPopupMenu();
                var mnAll = new DevExpress.Utils.Menu.DXMenuItem(VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.All) {
                    Tag = "All"
                };
                // These stay null unless a source is primary. The Direct only and Related only
                // commands are added only when both exist.
                DevExpress.Utils.Menu.DXMenuItem mnSources = null, mnRelated = null;
                var items = new List<DevExpress.Utils.Menu.DXMenuCheckItem>(listEditor.DmsDataSources.Count);
                foreach (var item in listEditor.DmsDataSources) {
                    string captionItem = item.GetCaption();
                    // "DirectOnly" and "RelatedOnly" are created only if a primary source exists.
                    // The primary source's entry is relabelled Direct.
                    if (item.IsPrimary) {
                        mnSources = new DevExpress.Utils.Menu.DXMenuItem(VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.DirectOnly) {
                            Tag = "DirectOnly"
                        };
                        mnRelated = new DevExpress.Utils.Menu.DXMenuItem(VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.RelatedOnly) {
                            Tag = "RelatedOnly"
                        };
                        captionItem = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Direct;
                    }
                    // The source object becomes the item's Tag. UpdateDataSourceCriteria,
                    // UpdateDataSourceText and the Direct and Related handlers all identify
                    // sources through it.
                    items.Add(new DevExpress.Utils.Menu.DXMenuCheckItem(captionItem) { Tag = item });
                }
                dropDownPopup.Items.Add(mnAll);
                if (mnSources != null && mnRelated != null) {
                    dropDownPopup.Items.Add(mnSources);
                    dropDownPopup.Items.Add(mnRelated);
                }
                var beginGroup = true;
                // Sources are sorted by caption. Only the first gets a group separator, which
                // divides them from the All/Direct/Related commands. All sources start checked,
                // which matches the All caption set below.
                foreach (var item in items.OrderBy(x => x.Caption)) {
                    item.BeginGroup = beginGroup;
                    item.Checked = true;
                    dropDownPopup.Items.Add(item);
                    beginGroup = false;
                }
                // One handler serves both the command items and the source check items.
                dropDownPopup.ItemClick += this.DataSourceMenuItemClick;
                // The caption starts as All, which matches every source starting checked. No
                // criteria is written yet, so the list starts with whatever criteria the
                // collection source already has.
                this.DataSourceButton.Text = mnAll.Caption;
                this.DataSourceButton.DropDownControl = dropDownPopup;
            }

            listEditor.CollectionSource.ObjectSpace.Reloaded += ObjectSpace_Reloaded;
            listEditor.CollectionSource.CollectionReloaded += this.CollectionSource_CollectionReloaded;

            this.MasterDetailButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.MasterDetailButton.MouseClick += this.MasterDetailButtonMouseClick;
            // The caption and icon reflect the model's master-detail mode when the control is
            // created.
            this.UpdateMasterDetailButtonFromModel();
            this.UpdateButtonOptions(this.MasterDetailButton);
        }

        private void MasterDetailButtonMouseClick(object? sender, MouseEventArgs e) {
            this.DoMasterDetailButtonClick();
        }

        private void DoMasterDetailButtonClick() {
            // The master-detail mode is toggled, saved to the model, and then the frame view is
            // recreated so the new layout takes effect. Before InitXafActionsFromFrame sets
            // _frame, nothing is recreated.
            this.ListEditor!.Model.MasterDetailMode = this.ListEditor.Model.MasterDetailMode == DevExpress.ExpressApp.MasterDetailMode.ListViewAndDetailView ? DevExpress.ExpressApp.MasterDetailMode.ListViewOnly : DevExpress.ExpressApp.MasterDetailMode.ListViewAndDetailView;
            this.ListEditor.SaveModel();
            this._frame?.RecreateFrameView();
        }

        /// <summary>
        /// The button names what a click will do. It reads Hide details while the list and detail
        /// view are both shown, and Show details otherwise, with a matching icon and tooltip.
        /// </summary>
        private void UpdateMasterDetailButtonFromModel() {
            string caption;
            if (this.ListEditor!.Model.MasterDetailMode == DevExpress.ExpressApp.MasterDetailMode.ListViewAndDetailView) {
                caption = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.HideDetails;
                this.MasterDetailButton.ImageOptions.AssignSmallImage("DMS_HideMasterDetail");
            }
            else {
                caption = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.ShowDetails;
                this.MasterDetailButton.ImageOptions.AssignSmallImage("DMS_ShowMasterDetail");
            }
            this.MasterDetailButton.Text = caption;
            this.MasterDetailButton.SuperTip = this.CreateTooltip(this.MasterDetailButton.ImageOptions.SvgImage, caption);
        }

        private void CollectionSource_CollectionReloaded(object? sender, EventArgs e) {
        }

        /// <summary>
        /// A reload rebuilds the rows, so groups are expanded again.
        /// </summary>
        private void ObjectSpace_Reloaded(object? sender, EventArgs e) {
            this.WinExplorerView?.ExpandAllGroups();
            this.GridView?.ExpandAllGroups();
        }

        private void DataSourceMenuItemClick(object? sender, DevExpress.Utils.Menu.DXMenuItemEventArgs e) {
            if (e.Item is not null) {
                // The sender is the DXPopupMenu itself. The helpers cast it to DXSubMenuItem, its
                // base type, to enumerate its items.
                var popupMenu = sender as DevExpress.Utils.Menu.DXPopupMenu;
                // The three command items carry string tags. Any other tag is a DmsDataSource
                // check item, which toggles itself, so the text and criteria are still recomputed
                // below.
                if (e.Item.Tag is "All") {
                    this.HandleDataSourceAllClick(popupMenu);
                }
                else if (e.Item.Tag is "DirectOnly") {
                    this.HandleDataSourceDirectClick(popupMenu);
                }
                else if (e.Item.Tag is "RelatedOnly") {
                    this.HandleDataSourceRelativeClick(popupMenu);
                }
                this.UpdateDataSourceText(popupMenu);
                this.UpdateDataSourceCriteria(popupMenu);
                // Changing the criteria reloads rows and collapses groups, so groups are expanded
                // again whenever grouping is active.
                if (this.GroupProperty != VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.None) {
                    this.GridView?.ExpandAllGroups();
                    this.WinExplorerView?.ExpandAllGroups();
                }
            }
        }

        /// <summary>
        /// Only DXMenuCheckItem entries are source items. The All, Direct only and Related only
        /// commands are plain DXMenuItem, so OfType skips them, and check items whose Tag is not a
        /// DmsDataSource are ignored.
        /// </summary>
        private void UpdateDataSourceCriteria(DevExpress.Utils.Menu.DXPopupMenu? popupMenu) {
            var dmsDataSources = new List<VELTETOR.Enterprise.BusinessModelling.DMS.DmsDataSource>();
            foreach (var menu in ((DevExpress.Utils.Menu.DXSubMenuItem)popupMenu!).Items.OfType<DevExpress.Utils.Menu.DXMenuCheckItem>()) {
                if (menu.Checked) {
                    var dataSource = menu.Tag as VELTETOR.Enterprise.BusinessModelling.DMS.DmsDataSource;
                    if (dataSource != null) {
                        dmsDataSources.Add(dataSource);
                    }
                }
            }
            var criteriaCollection = new List<DevExpress.Data.Filtering.CriteriaOperator>(dmsDataSources.Count);
            // When no source is checked, the criteria is the constant "False", so the list is
            // empty rather than unfiltered.
            if (dmsDataSources.Count == 0) {
                criteriaCollection.Add(DevExpress.Data.Filtering.CriteriaOperator.Parse("False"));
            }
            else if (this.ListEditor?.CollectionSource is DevExpress.ExpressApp.PropertyCollectionSource propertyCollectionSource && propertyCollectionSource.FindMasterObject(null) is VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject masterObject) {
                foreach (var dmsDataSource in dmsDataSources) {
                    var criteria = propertyCollectionSource.ObjectSpace.ParseCriteria(VELTETOR.Enterprise.BusinessModelling.Attributes.XPServerCollectionSourceCriteriaAttribute.ComposeCriteria(dmsDataSource.Path, masterObject));
                    criteriaCollection.Add(criteria);
                }
            }
            else {
                criteriaCollection.Add(DevExpress.Data.Filtering.CriteriaOperator.Parse("False"));
            }
            // All entries go under the single "DmsDataSource" criteria key, so each new selection
            // replaces the previous one. The checked sources are OR-ed: with sources A and B
            // checked, a row shows if it matches A's path or B's path.
            this.ListEditor!.CollectionSource.Criteria["DmsDataSource"] = DevExpress.Data.Filtering.CriteriaOperator.Or(criteriaCollection);
        }

        /// <summary>
        /// Direct only checks the primary source's item and unchecks every other source. With
        /// sources P (primary), A and B, only P stays checked.
        /// </summary>
        private void HandleDataSourceDirectClick(DevExpress.Utils.Menu.DXPopupMenu? popupMenu) {
            foreach (var item in ((DevExpress.Utils.Menu.DXSubMenuItem)popupMenu!).Items.OfType<DevExpress.Utils.Menu.DXMenuCheckItem>()) {
                var dataSource = item.Tag as VELTETOR.Enterprise.BusinessModelling.DMS.DmsDataSource;
                item.Checked = dataSource != null && dataSource.IsPrimary;
            }
        }

        /// <summary>
        /// Related only is the reverse of Direct only. With P, A and B, A and B end up checked and
        /// P unchecked.
        /// </summary>
        private void HandleDataSourceRelativeClick(DevExpress.Utils.Menu.DXPopupMenu? popupMenu) {
            foreach (var item in ((DevExpress.Utils.Menu.DXSubMenuItem)popupMenu!).Items.OfType<DevExpress.Utils.Menu.DXMenuCheckItem>()) {
                var dataSource = item.Tag as VELTETOR.Enterprise.BusinessModelling.DMS.DmsDataSource;
                item.Checked = dataSource != null && !dataSource.IsPrimary;
            }
        }

        /// <summary>
        /// All checks every source item, which UpdateDataSourceText turns back into the All
        /// caption.
        /// </summary>
        private void HandleDataSourceAllClick(DevExpress.Utils.Menu.DXPopupMenu? popupMenu) {
            foreach (var item in ((DevExpress.Utils.Menu.DXSubMenuItem)popupMenu!).Items.OfType<DevExpress.Utils.Menu.DXMenuCheckItem>()) {
                item.Checked = true;
            }
        }

        /// <summary>
        /// Picks the caption from the check marks. With P (primary), A and B: all three checked is
        /// 3 of 3, so All; only P is 1 with P checked, so Direct; A and B are 2 of 3 with P present
        /// and unchecked, so Related; P and A give Custom. Nothing checked also gives Custom,
        /// because 0 is neither 3 nor 2.
        /// </summary>
        private void UpdateDataSourceText(DevExpress.Utils.Menu.DXPopupMenu? popupMenu) {
            var is_direct_included = false;
            var is_direct_checked = false;
            var checked_items_count = 0;
            var direct_checked_items_count = 0;
            foreach (var menu in ((DevExpress.Utils.Menu.DXSubMenuItem)popupMenu!).Items.OfType<DevExpress.Utils.Menu.DXMenuCheckItem>()) {
                var dataSource = menu.Tag as VELTETOR.Enterprise.BusinessModelling.DMS.DmsDataSource;
                if (dataSource != null) {
                    direct_checked_items_count++;
                    if (dataSource.IsPrimary) {
                        is_direct_checked = menu.Checked;
                        is_direct_included = true;
                    }
                    if (menu.Checked) {
                        checked_items_count++;
                    }
                }
            }
            // Every non-null Tag here is a DmsDataSource, so direct_checked_items_count counts all
            // sources, not just checked ones. If all of them are checked, the button reads All.
            if (checked_items_count == direct_checked_items_count) {
                this.DataSourceButton.Text = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.All;
            }
            else if (checked_items_count == 1 && is_direct_checked) {
                this.DataSourceButton.Text = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Direct;
            }
            else if (!is_direct_checked && is_direct_included && checked_items_count == direct_checked_items_count - 1) {
                this.DataSourceButton.Text = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Related;
            }
            else {
                this.DataSourceButton.Text = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Custom;
            }
        }

        /// <summary>
        /// Tooltips for toolbar buttons created from actions come from the action manager, keyed by
        /// action Id. Other layout items keep their own SuperTip.
        /// </summary>
        private void ToolTipController_GetActiveObjectInfo(object? sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e) {
            // Only hovering over the layout control itself is handled. The control of the hit item
            // must carry an ActionBase in its Tag, which AddXafActionsForGroup puts on action
            // buttons. When the action manager returns no tooltip, no tooltip info is supplied
            // here.
            var selectedControl = e.SelectedControl as DevExpress.XtraLayout.LayoutControl;
            if (selectedControl != null) {
                var hitInfo = selectedControl.CalcHitInfo(e.ControlMousePosition);
                DevExpress.ExpressApp.Actions.ActionBase? action = null;
                if (hitInfo.Item is DevExpress.XtraLayout.LayoutControlItem item) {
                    if (item.Control?.Tag is DevExpress.ExpressApp.Actions.ActionBase actionTmp) {
                        action = actionTmp;
                    }
                }
                if (action != null) {
                    var text = VELTETOR.Enterprise.Xaf.Win.Actions.WinActionManager.GetActionManagerInstance().EvaluateToolTip(action);
                    if (text != null) {
                        // The action Id is the identity object, so moving from one action button
                        // to another counts as a new object and shows that action's tooltip.
                        var objInfo = new DevExpress.Utils.ToolTipControlInfo(action.Id, action.Id);
                        objInfo.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
                        objInfo.SuperTip = text;
                        e.Info = objInfo;
                    }
                }
            }
        }

        private void FilterCheckBoxButtonCheckedChanged(object? sender, EventArgs e) {
            this.UpdateFilterGroup();
            this.UpdateFilterButtonTooltip();
        }

        /// <summary>
        /// Used by the popup menu entry. Flipping Checked raises CheckedChanged, so the filter row
        /// and tooltip update through the same path as a direct click.
        /// </summary>
        private void DoExecuteFilterCheckBoxButton() {
            this.FilterCheckBoxButton.Checked = !this.FilterCheckBoxButton.Checked;
        }

        private void UpdateFilterGroup() {
            this.LayoutGroupFilter.Visibility = this.FilterCheckBoxButton.Checked ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }

        /// <summary>
        /// The buttons passed here do not take focus, so clicking one leaves focus with the grid or
        /// editor that had it.
        /// </summary>
        private void UpdateButtonOptions(DevExpress.XtraEditors.SimpleButton button) {
            button.AllowFocus = false;

        }

        /// <summary>
        /// The column chooser only changes grid view columns, so its button is hidden while
        /// thumbnails are shown. ChangeViewType reaches this method through ApplyGrouping.
        /// </summary>
        private void UpdateShowSourceButtonState() {
            this.LayoutControlItemColumnsChooser.Visibility = this.ViewType == DmsViewType.Thumbnails ? DevExpress.XtraLayout.Utils.LayoutVisibility.Never : DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
        }

        /// <summary>
        /// Only the name, original name and, when set, annotation fields take part in search.
        /// </summary>
        private void SearchControl1QueryIsSearchColumn(object? sender, DevExpress.XtraEditors.QueryIsSearchColumnEventArgs args) {
            args.IsSearchColumn = args.FieldName == NamePropertyName
                                  || args.FieldName == OriginalNamePropertyName
                                  || (!string.IsNullOrWhiteSpace(AnnotationPropertyName) && args.FieldName == AnnotationPropertyName);
        }

        private void DocumentTypeLookupEditEditValueChanged(object? sender, EventArgs e) {
            this.ApplyFilter();
        }

        private void TagLookupEditEditValueChanged(object? sender, EventArgs e) {
            this.ApplyFilter();
        }

        private void TagLookupEdit_SelectedItemsChanged(object? sender, System.ComponentModel.ListChangedEventArgs e) {
            this.ApplyFilter();
        }

        /// <summary>
        /// Document types are queried on the first popup only. A non-null DataSource means they
        /// have already been loaded.
        /// </summary>
        private void DocumentTypeLookupEditQueryPopUp(object? sender, System.ComponentModel.CancelEventArgs e) {
            var searchLookUpEdit = (DevExpress.XtraEditors.SearchLookUpEdit)sender!;
            if (searchLookUpEdit.Properties.DataSource == null) {
                // Each document type is reduced to its Guid and Name. ApplyFilter matches on the
                // Guid of the selected LookupDocumentType.
                var list = this.ListEditor!.CollectionSource.ObjectSpace.ToElrivioObjectSpace().Query<VELTETOR.Enterprise.BusinessModelling.DocumentType>().Select(x => new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.LookupDocumentType {
                    Guid = x.Guid,
                    Name = x.Name,
                }).ToList();
                searchLookUpEdit.Properties.DataSource = list;
                var view = DocumentTypeLookupEdit.Properties.PopupView as DevExpress.XtraGrid.Views.Grid.GridView;
                // The popup shows the name alone, so column headers are hidden.
                view!.OptionsView.ShowColumnHeaders = false;
            }
        }

        /// <summary>
        /// The clicked item becomes the current key in dropDownButton1.Tag, and its caption becomes
        /// the button text. The direction in SortOrder is kept. Both column sets are sorted, so a
        /// view switch keeps the order.
        /// </summary>
        private void Menu_ItemClick(object? sender, DevExpress.Utils.Menu.DXMenuItemEventArgs e) {
            this.ApplySorting(this.GridViewColumns, e.Item!, this.SortOrder);
            this.ApplySorting(this.ExplorerViewColumns, e.Item!, this.SortOrder);
            // ApplySorting() and ChangeSortOrder read the key from this Tag later.
            this.dropDownButton1.Tag = e.Item;
            this.dropDownButton1.Text = e.Item!.Caption;
            this.UpdateSortButtonTooltip();
        }

        /// <summary>
        /// Reapplies the current key and direction to both sets. It writes NameColumn and
        /// SizeColumn without null checks, so the column sets must be built first.
        /// </summary>
        public void ApplySorting() {
            this.ApplySorting(this.GridViewColumns, (DevExpress.Utils.Menu.DXMenuItem)this.dropDownButton1.Tag!, this.SortOrder);
            this.ApplySorting(this.ExplorerViewColumns, (DevExpress.Utils.Menu.DXMenuItem)this.dropDownButton1.Tag!, this.SortOrder);
        }

        /// <summary>
        /// Exactly one sort key gets SortIndex 0 and every other known column gets -1. This clears
        /// any earlier sort before the new one is applied. The "Date" key sorts both date columns
        /// that exist.
        /// </summary>
        private void ApplySorting(DmsColumns columns, DevExpress.Utils.Menu.DXMenuItem menuItem, DevExpress.Data.ColumnSortOrder sortOrder) {
            var tag = (string)menuItem.Tag!;
            int index_SortName = -1, index_SortSize = -1, index_SortDate = -1, index_SortCreated = -1, index_SortAnnotation = -1;
            // Example: key Size with Descending gives the Size column Descending order and
            // SortIndex 0, while Name, both date columns and Annotation get SortIndex -1.
            if (tag == "Name") {
                index_SortName = 0;
                columns.NameColumn.SortOrder = sortOrder;
            }
            else if (tag == "Size") {
                index_SortSize = 0;
                columns.SizeColumn.SortOrder = sortOrder;
            }
            else if (tag == "Date") {
                index_SortDate = 0;
                index_SortCreated = 0;
                if (columns.DateInsertColumn != null) {
                    columns.DateInsertColumn.SortOrder = sortOrder;
                }
                if (columns.DateCreatedColumn != null) {
                    columns.DateCreatedColumn.SortOrder = sortOrder;
                }
            }
            else if (tag == "Annotation") {
                index_SortAnnotation = 0;
                // The Annotation key is only reachable when AnnotationPropertyName is set, because
                // Menu_BeforePopup1 hides that item otherwise. That is also the only case in which
                // the column exists.
                columns.AnnotationColumn!.SortOrder = sortOrder;
            }
            if (columns.DateInsertColumn != null) {
                columns.DateInsertColumn!.SortIndex = index_SortCreated;
            }
            if (columns.DateCreatedColumn != null) {
                columns.DateCreatedColumn!.SortIndex = index_SortDate;
            }
            if (columns.AnnotationColumn != null) {
                columns.AnnotationColumn!.SortIndex = index_SortAnnotation;
            }

            columns.NameColumn.SortIndex = index_SortName;
            columns.SizeColumn.SortIndex = index_SortSize;
        }

        /// <summary>
        /// The sort order is applied to both column sets so that switching views keeps the same
        /// order. The explorer view needs an explicit RefreshData for the new sort to show.
        /// </summary>
        private void ChangeSortOrder(DevExpress.Data.ColumnSortOrder sortOrder) {
            this.ApplySorting(this.GridViewColumns, (DevExpress.Utils.Menu.DXMenuItem)this.dropDownButton1.Tag!, sortOrder);
            this.ApplySorting(this.ExplorerViewColumns, (DevExpress.Utils.Menu.DXMenuItem)this.dropDownButton1.Tag!, sortOrder);
            if (this.WinExplorerView != null) {
                this.WinExplorerView!.RefreshData();
            }
            // The icon shows the direction now in effect.
            var imageName = sortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? "Menu_SortAscending" : "Menu_SortDescending";
            this.dropDownButton1.ImageOptions.AssignSmallImage(imageName);
            this.SortOrder = sortOrder;
        }

        /// <summary>
        /// Builds the sort key menu and the fixed group entries. Sort keys are string Tags that
        /// ApplySorting compares. The group combo gets DocumentType and FileType here, and
        /// InitColumns adds the Dynamic and Origin entries later.
        /// </summary>
        private void InitSortComboBox() {
            string annotationText = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.DocumentLink), nameof(VELTETOR.Enterprise.BusinessModelling.DocumentLink.Annotation));
            var popupMenu = new DevExpress.Utils.Menu.DXPopupMenu();
            popupMenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Name) { Tag = "Name" });
            // The Annotation entry is always added. Menu_BeforePopup1 hides it when there is no
            // annotation property.
            popupMenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(annotationText) { Tag = "Annotation" });
            popupMenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Date) { Tag = "Date" });
            popupMenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Size) { Tag = "Size" });
            popupMenu.ItemClick += this.Menu_ItemClick;
            popupMenu.BeforePopup += this.Menu_BeforePopup1;
            // The initial Tag is a standalone item that is not in the popup. ApplySorting reads
            // only its string Tag, so "Name" works as the default key.
            this.dropDownButton1.Tag = new DevExpress.Utils.Menu.DXMenuItem(VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Name) { Tag = "Name" };
            this.dropDownButton1.Text = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Name;
            this.dropDownButton1.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.SplitButton;
            // The button serves two roles: its drop-down menu picks the key, and
            // DropDownButton1MouseClick reverses the direction.
            this.dropDownButton1.MouseClick += this.DropDownButton1MouseClick;
            this.dropDownButton1.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.RightCenter;
            this.dropDownButton1.ImageOptions.ImageToTextIndent = 10;
            this.dropDownButton1.AllowFocus = false;
            // Ascending is the starting direction, matching the icon assigned below.
            this.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            this.dropDownButton1.DropDownControl = popupMenu;
            this.dropDownButton1.ImageOptions.AssignImage("Menu_SortAscending", 16);
            var item = new DmsComboBoxItem<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty>(VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.DocumentType, VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.DocumentType)));
            this.GroupComboBoxEdit.Properties.Items.Add(item);
            item = new DmsComboBoxItem<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty>(VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.FileType, VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.FileType)));
            this.GroupComboBoxEdit.Properties.Items.Add(item);
            // Picking a group entry regroups both views at once through ApplyGrouping.
            this.GroupComboBoxEdit.SelectedValueChanged += this.GroupComboBoxEditSelectedValueChanged;
            string groupingText = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Grouping;
            this.GroupComboBoxEdit.SuperTip = this.CreateTooltip(this.GroupComboBoxEdit.Properties.ContextImageOptions.SvgImage, groupingText);
            this.AddClearButton(GroupComboBoxEdit);
            this.UpdateSortButtonTooltip();
        }

        /// <summary>
        /// The caption and tooltip name the view a click switches to: Show thumbnails in grid mode,
        /// Show list in thumbnail mode.
        /// </summary>
        private void UpdateButtonViewTooltip() {
            string tooltipTitle = this.ViewType == DmsViewType.Grid ? VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.ShowThumbnails : VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.ShowList;
            this.ButtonView.Text = tooltipTitle;
            this.ButtonView.SuperTip = this.CreateTooltip(this.ButtonView.ImageOptions.SvgImage, tooltipTitle);
        }

        /// <summary>
        /// The caption names what a click does next: Hide filter panel while the filter row is
        /// shown, Show filter panel otherwise.
        /// </summary>
        private void UpdateFilterButtonTooltip() {
            string tooltipTitle = this.FilterCheckBoxButton.Checked ? VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.HideFilterPanel : VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.ShowFilterPanel;
            this.FilterCheckBoxButton.Text = tooltipTitle;
            this.FilterCheckBoxButton.SuperTip = this.CreateTooltip(this.FilterCheckBoxButton.ImageOptions.SvgImage, tooltipTitle);
        }

        private void UpdateSortButtonTooltip() {
            string sortingText = VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource.Sorting;
            this.dropDownButton1.SuperTip = this.CreateTooltip(this.dropDownButton1.ImageOptions.SvgImage, sortingText);
        }

        /// <summary>
        /// The popup is built before the property names are assigned, so the Annotation item is
        /// hidden lazily each time the menu opens.
        /// </summary>
        private void Menu_BeforePopup1(object? sender, EventArgs e) {
            var popupMenu = sender as DevExpress.Utils.Menu.DXPopupMenu;
            if (string.IsNullOrWhiteSpace(this.AnnotationPropertyName)) {
                var item = popupMenu!.Items.FirstOrDefault(x => x.Tag as string is string tag && tag == "Annotation");
                if (item is not null) {
                    item.Visible = false;
                }
            }
        }

        /// <summary>
        /// The clear button is inserted at index 0, which moves the combo button to index 1. That
        /// is why ActionButtonIndex is set to 1 and why ComboBoxEdit_EditValueChanged toggles
        /// Buttons[0].
        /// </summary>
        private void AddClearButton(DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit) {
            var clearButton = new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete);
            clearButton.Tag = "CLEAR";
            clearButton.Visible = comboBoxEdit.EditValue is not null;
            comboBoxEdit.Properties.Buttons.Insert(0, clearButton);
            comboBoxEdit.Properties.ActionButtonIndex = 1;
            comboBoxEdit.EditValueChanged += this.ComboBoxEdit_EditValueChanged;
            comboBoxEdit.ButtonClick += this.ComboBoxEdit_ButtonClick;
        }

        /// <summary>
        /// Same steps as the ComboBoxEdit overload. The shared handlers cast the sender to
        /// ButtonEdit, which is a base of both editor types.
        /// </summary>
        private void AddClearButton(DevExpress.XtraEditors.SearchLookUpEdit comboBoxEdit) {
            var clearButton = new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete);
            clearButton.Tag = "CLEAR";
            clearButton.Visible = comboBoxEdit.EditValue is not null;
            comboBoxEdit.Properties.Buttons.Insert(0, clearButton);
            comboBoxEdit.Properties.ActionButtonIndex = 1;
            comboBoxEdit.EditValueChanged += this.ComboBoxEdit_EditValueChanged;
            comboBoxEdit.ButtonClick += this.ComboBoxEdit_ButtonClick;
        }

        /// <summary>
        /// Only the button tagged CLEAR is handled, so the combo arrow keeps its normal behaviour.
        /// Setting EditValue to null raises EditValueChanged, which hides the clear button again
        /// and, for the document type editor, also reapplies the filter.
        /// </summary>
        private void ComboBoxEdit_ButtonClick(object? sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
            var tag = e.Button?.Tag as string;
            if (tag == "CLEAR") {
                (sender as DevExpress.XtraEditors.ButtonEdit)!.EditValue = null;
            }
        }

        private void ComboBoxEdit_EditValueChanged(object? sender, EventArgs e) {
            var edit = (sender as DevExpress.XtraEditors.ButtonEdit)!;
            // Buttons[0] is the clear button added by AddClearButton. It is shown only while a
            // value is selected.
            edit.Properties.Buttons[0].Visible = edit.EditValue is not null;
        }

        private void GroupComboBoxEditSelectedValueChanged(object? sender, EventArgs e) {
            this.ApplyGrouping();
        }

        /// <summary>
        /// Grid columns are grouped first, then explorer columns. Only the explorer pass sets the
        /// explorer's group column.
        /// </summary>
        private void ApplyGrouping() {
            this.ApplyGroupingCore(this.GridViewColumns, false);
            this.ApplyGroupingCore(this.ExplorerViewColumns, true);
        }

        /// <summary>
        /// Nothing is grouped until InitColumns has run for this set. Exactly one grouping column
        /// gets GroupIndex 0 and all others get -1, so a previous grouping is replaced, not
        /// stacked.
        /// </summary>
        private void ApplyGroupingCore(DmsColumns columns, bool isExplorerView) {
            if (!columns.IsInitialized) {
                return;
            }
            // No selection means None, which clears every GroupIndex below.
            var prop = this.GroupComboBoxEdit.SelectedItem == null ? VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.None : ((DmsComboBoxItem<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty>)this.GroupComboBoxEdit.SelectedItem).Value;
            DevExpress.XtraGrid.Columns.GridColumn? groupingColumn = null;
            int index_TypeGroup = -1, index_FileTypeGroup = -1, index_CategoryGroup = -1, index_GroupingColumn = -1;
            switch (prop) {
            case VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.DocumentType:
                index_TypeGroup = 0;
                groupingColumn = columns.DocumentTypeColumn;
                break;
            case VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.FileType:
                index_FileTypeGroup = 0;
                groupingColumn = columns.FileTypeColumn;
                break;
            case VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.Origin:
                index_CategoryGroup = 0;
                groupingColumn = columns.OriginObjectIdColumn;
                break;
            case VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.Dynamic:
                index_GroupingColumn = 0;
                // Dynamic items carry their own unbound column, matched by field name. The grid
                // and explorer sets each hold their own column instance with the same field name.
                groupingColumn = columns.UnboundGroupingColumns.FirstOrDefault(x => x.FieldName == ((DmsComboBoxItem<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty>)this.GroupComboBoxEdit.SelectedItem!).Column!.FieldName);
                break;
            case VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.None:
                break;
            default:
                // Any other DmsGroupProperty value throws before any GroupIndex is changed.
                throw VELTETOR.ElrivioNotSupportedException.Create(prop);
            }
            // Example: with unbound columns Unbound_A and Unbound_B and the dynamic entry for B
            // chosen, B gets GroupIndex 0 and A gets -1. For any non-dynamic choice
            // index_GroupingColumn stays -1, so every unbound column ends at -1.
            foreach (var gridColumn in columns.UnboundGroupingColumns) {
                if (groupingColumn?.FieldName == gridColumn.FieldName) {
                    gridColumn.GroupIndex = index_GroupingColumn;
                }
                else {
                    gridColumn.GroupIndex = -1;
                }
            }
            if (columns.OriginObjectIdColumn != null) {
                columns.OriginObjectIdColumn.GroupIndex = index_CategoryGroup;
            }
            // These two columns exist in every built set, so they are written without a null
            // check. The origin column exists only when there are data sources.
            columns.DocumentTypeColumn!.GroupIndex = index_TypeGroup;
            columns.FileTypeColumn!.GroupIndex = index_FileTypeGroup;
            // The explorer view groups through ColumnSet.GroupColumn, not through GroupIndex
            // alone. A null groupingColumn removes the grouping.
            if (this.WinExplorerView != null && isExplorerView) {
                this.WinExplorerView!.ColumnSet!.GroupColumn = groupingColumn;
                this.WinExplorerView!.ExpandAllGroups();
            }
            // The grid view groups by GroupIndex alone, so it only needs its groups expanded.
            if (!isExplorerView) {
                this.GridView?.ExpandAllGroups();
            }
            this.GroupProperty = prop;
            this.UpdateShowSourceButtonState();
        }

        /// <summary>
        /// Each click on the sort button reverses the current direction and re-sorts both column
        /// sets.
        /// </summary>
        private void DropDownButton1MouseClick(object? sender, MouseEventArgs e) {
            var sortOrder = this.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? DevExpress.Data.ColumnSortOrder.Descending : DevExpress.Data.ColumnSortOrder.Ascending;
            this.ChangeSortOrder(sortOrder);
        }

        private void FileTypeComboBoxEditSelectedValueChanged(object? sender, EventArgs e) {
            this.ApplyFilter();
        }

        /// <summary>
        /// The three filters are written inside one Begin/EndUpdateCriteria block so the collection
        /// reloads once, not three times. A null criteria clears that key.
        /// </summary>
        private void ApplyFilter() {
            // Each criteria stays null while its editor has no value, and a null value clears that
            // key below.
            DevExpress.Data.Filtering.CriteriaOperator? fileTypeCriteria = null, documentTypeCriteria = null, tagsCriteria = null;
            var fileTypeEditValue = this.FileTypeComboBoxEdit.EditValue;
            if (fileTypeEditValue is VELTETOR.Enterprise.BusinessModelling.FileType fileType) {
                // Equality between the file type property and the chosen enum value.
                fileTypeCriteria = new DevExpress.Data.Filtering.BinaryOperator(this.FileTypePropertyName, fileType);
            }
            var documentTypeEditValue = this.DocumentTypeLookupEdit.EditValue as VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.LookupDocumentType;
            if (documentTypeEditValue != null) {
                // Matches on the related type's Guid. With a DocumentTypePropertyName of
                // DocumentType, the path is DocumentType.Guid.
                documentTypeCriteria = new DevExpress.Data.Filtering.BinaryOperator(this.DocumentTypePropertyName + "." + nameof(VELTETOR.Enterprise.BusinessModelling.DocumentType.Guid), documentTypeEditValue.Guid);
            }
            var tagEditValue = this.TagLookupEdit.EditValue as string;
            if (tagEditValue != null) {
                // The token editor separates values with commas, while TagCollection is built from
                // a '|' separated string. Each tag becomes its own HasTag term, and the terms are
                // OR-ed, so a row with any selected tag matches.
                var tagCollection = new VELTETOR.Enterprise.BusinessModelling.Tags.TagCollection(tagEditValue.Replace(',', '|'), null);
                var tagFilters = new List<DevExpress.Data.Filtering.CriteriaOperator>();
                foreach (var tag in tagCollection.Items) {
                    // Example: an edit value of red,blue becomes red|blue, and with a
                    // TagPropertyName of Tags the filter is HasTag([Tags], red) Or HasTag([Tags],
                    // blue).
                    tagFilters.Add(DevExpress.Data.Filtering.CriteriaOperator.Parse($"HasTag([{this.TagPropertyName}], ?)", tag));
                }
                tagsCriteria = DevExpress.Data.Filtering.CriteriaOperator.Or(tagFilters);
            }
            // Without a list editor the criteria are computed but nothing is applied.
            if (this.ListEditor?.CollectionSource != null) {
                this.ListEditor.CollectionSource.BeginUpdateCriteria();
                try {
                    this.ListEditor.CollectionSource.Criteria["FileType"] = fileTypeCriteria;
                    this.ListEditor.CollectionSource.Criteria["DocumentType"] = documentTypeCriteria;
                    this.ListEditor.CollectionSource.Criteria["Tags"] = tagsCriteria;
                }
                finally {
                    this.ListEditor.CollectionSource.EndUpdateCriteria();
                }
                // Grouping is reapplied after the criteria change so that groups are expanded
                // again.
                this.ApplyGrouping();
            }
        }

        /// <summary>
        /// The other view type is created on demand. The search text is reapplied because the find
        /// filter belongs to the view that was just replaced. Listeners are then notified because
        /// the focused row and selection now come from a different view.
        /// </summary>
        public void ChangeViewType() {
            if (this.ViewType == DmsViewType.Grid) {
                // On the first switch the explorer view is created, together with the grid view,
                // if it does not exist yet.
                this.Grid!.MainView = this.FindOrCreateWinExplorerView(this.Grid);
                this.ViewType = DmsViewType.Thumbnails;
            }
            else {
                this.Grid!.MainView = this.FindOrCreateGridView(this.Grid);
                this.ViewType = DmsViewType.Grid;
            }
            this.ChangeViewTypeButton();
            var text = this.searchControl1.Text;
            if (!string.IsNullOrEmpty(text)) {
                if (this.Grid.MainView is DevExpress.XtraGrid.Views.Grid.GridView gridView) {
                    gridView.ApplyFindFilter(text);
                }
                else if (this.Grid.MainView is DevExpress.XtraGrid.Views.WinExplorer.WinExplorerView explorerView) {
                    explorerView.ApplyFindFilter(text);
                }
            }
            this.ApplyGrouping();
            this.DmsFocusedObjectChanged?.Invoke(this, EventArgs.Empty);
            this.DmsSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ButtonViewMouseClick(object? sender, MouseEventArgs e) {
            this.ChangeViewType();
        }

        /// <summary>
        /// The button shows the view it switches to, so grid mode shows the thumbnail icon.
        /// </summary>
        private void ChangeViewTypeButton() {
            if (this.ViewType == DmsViewType.Grid) {
                this._imageName_ButtonView = "DMS_ThumbnailView";
            }
            else {
                this._imageName_ButtonView = "DMS_GridView";
            }
            this.ButtonView.ImageOptions.AssignImage(this._imageName_ButtonView, 16);
            this.UpdateEmbeddedNavigator();
            this.UpdateButtonViewTooltip();
        }

        /// <summary>
        /// The embedded navigator is shown only in grid mode, and it does nothing before
        /// InitGridControl sets Grid.
        /// </summary>
        private void UpdateEmbeddedNavigator() {
            if (this.Grid is not null) {
                this.Grid!.UseEmbeddedNavigator = this.ViewType == DmsViewType.Grid;
            }
        }

        /// <summary>
        /// The grid item replaces the placeholder, so the placeholder is hidden. The location and
        /// size match the placeholder's design-time bounds. Editing buttons are hidden because both
        /// views are read-only.
        /// </summary>
        public void InitGridControl(DevExpress.XtraGrid.GridControl gridControl) {
            this.Grid = gridControl;
            // Append, edit and remove buttons are hidden, so the navigator only moves between
            // rows.
            this.Grid.EmbeddedNavigator.Buttons.Append.Visible = false;
            this.Grid.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            this.Grid.EmbeddedNavigator.Buttons.Edit.Visible = false;
            this.Grid.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            this.Grid.EmbeddedNavigator.Buttons.Remove.Visible = false;
            this.EmptySpaceItemPlaceHolder.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            this.LayoutControl.Controls.Add(gridControl);
            // The grid gets a new item in the layout root. Its text is hidden and its padding and
            // spacing are zero, so it fills the place of the hidden placeholder.
            var gridItem = (DevExpress.XtraLayout.LayoutControlItem)LayoutControl.Root.Items.AddItem();
            gridItem.Control = gridControl;
            gridItem.Location = new System.Drawing.Point(0, 47);
            gridItem.Name = "GridLayoutControlItem";
            gridItem.Size = new System.Drawing.Size(851, 466);
            gridItem.TextVisible = false;
            gridItem.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            gridItem.Spacing = new DevExpress.XtraLayout.Utils.Padding(0);
            // The search control targets the grid control. SearchControl1QueryIsSearchColumn
            // limits which fields it searches.
            this.searchControl1.Client = gridControl;
            this.UpdateEmbeddedNavigator();
            // Dropping is turned on here, and GridControl_DragEnter decides for each drag whether
            // a copy is allowed.
            gridControl.AllowDrop = true;
            gridControl.DragEnter += this.GridControl_DragEnter;
            gridControl.DragDrop += this.GridControl_DragDrop;
        }

        /// <summary>
        /// The master object is taken from the nested object space so that new documents link to
        /// that copy. The nested space commits into the parent space, and the parent then commits
        /// to storage and refreshes the list.
        /// </summary>
        private void GridControl_DragDrop(object? sender, DragEventArgs e) {
            // Files from disk: the paths go to CreateDocuments. This branch has no catch, so an
            // error propagates after the finally block hides the wait form.
            if (e.Data!.GetDataPresent(DataFormats.FileDrop)) {
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0) {
                    try {
                        this.ListEditor!.Application.ShowWaitForm();
                        // The nested object space is committed and then disposed at the end of the
                        // using block, before the parent commits.
                        using (var nestedOs = ListEditor!.CollectionSource.ObjectSpace.ToElrivioObjectSpace().CreateNestedObjectSpace()) {
                            VELTETOR.Enterprise.BusinessModelling.IDocumentsSupported? masterObject = null;
                            if (ListEditor!.CollectionSource is DevExpress.ExpressApp.PropertyCollectionSource propertyCollectionSource) {
                                masterObject = nestedOs.GetObject(propertyCollectionSource.MasterObject) as VELTETOR.Enterprise.BusinessModelling.IDocumentsSupported;
                            }
                            // masterObject stays null outside a property collection source or when
                            // the master does not implement IDocumentsSupported. The array then
                            // holds that single null.
                            VELTETOR.Enterprise.Xaf.Win.Code.DMS.DmsXafHelperWin.CreateDocuments(files, this.ListEditor!.Application, nestedOs, [masterObject]);
                            nestedOs.CommitChanges();
                        }
                        // The parent commit stores the new documents, and Refresh then reloads the
                        // list so they appear.
                        ListEditor!.CollectionSource.ObjectSpace.CommitChanges();
                        ListEditor!.CollectionSource.ObjectSpace.Refresh();
                    }
                    finally {
                        this.ListEditor!.Application.HideWaitForm();
                    }
                }
            }
            else if (e.Data.GetDataPresent("FileGroupDescriptor") && e.Data.GetDataPresent("FileContents")) {
                System.Collections.Generic.List<VELTETOR.Enterprise.Xaf.Win.BusinessObjects.Outlook.OutlookFileInMemory>? files = null;
                try {
                    var outlookData = new VELTETOR.Enterprise.Xaf.Win.BusinessObjects.Outlook.OutlookDataObject(e.Data);
                    // GetData returns in-memory files whose streams the finally block below
                    // disposes, whether document creation succeeds or not.
                    files = outlookData.GetData();
                    this.ListEditor!.Application.ShowWaitForm();
                    using (var nestedOs = ListEditor!.CollectionSource.ObjectSpace.ToElrivioObjectSpace().CreateNestedObjectSpace()) {
                        VELTETOR.Enterprise.BusinessModelling.IDocumentsSupported? masterObject = null;
                        if (ListEditor!.CollectionSource is DevExpress.ExpressApp.PropertyCollectionSource propertyCollectionSource) {
                            masterObject = nestedOs.GetObject(propertyCollectionSource.MasterObject) as VELTETOR.Enterprise.BusinessModelling.IDocumentsSupported;
                        }
                        VELTETOR.Enterprise.Xaf.Win.Code.DMS.DmsXafHelperWin.CreateDocuments(files, this.ListEditor!.Application, nestedOs, [masterObject]);
                        nestedOs.CommitChanges();
                    }
                    ListEditor!.CollectionSource.ObjectSpace.CommitChanges();
                    ListEditor!.CollectionSource.ObjectSpace.Refresh();
                }
                catch (Exception ex) {
                    // Failures in this branch are logged under the DMS section and reported with
                    // an alert rather than thrown.
                    VELTETOR.Utils.ElrivioLoggerExtension.LogError(VELTETOR.Utils.Logging.ElrivioLogger.Get<DmsListViewControl>(), VELTETOR.Enterprise.Logging.ElrivioLogSections.DMS, ex);
                    this.ListEditor!.Application.ShowAlertError("Failed to complete drag and drop from Outlook due to an unexpected error.", "", true, null);
                }
                finally {
                    // files is null when reading the Outlook data throws, and then there is
                    // nothing to dispose.
                    if (files?.Count > 0) {
                        foreach (var item in files) {
                            item.Stream.Dispose();
                        }
                    }
                    this.ListEditor!.Application.HideWaitForm();
                }
            }
        }

        private void GridControl_DragEnter(object? sender, DragEventArgs e) {
            var effect = DragDropEffects.None;
            // Dropping is refused while the object space has unsaved changes, because the drop
            // handler commits that object space.
            if (this.ListEditor != null && this.ListEditor.CollectionSource != null && this.ListEditor.CollectionSource.ObjectSpace != null && this.ListEditor.CollectionSource.ObjectSpace.IsModified == false) {
                if (e.Data!.GetDataPresent(DataFormats.FileDrop)) {
                    var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                    if (files != null && files.Length > 0) {
                        // A file drop is accepted only when it has at most 1000 paths and at least
                        // one of them exists. Setting i to Length ends the loop at the first
                        // existing file.
                        if (files != null && files.Length < 1001) {
                            // Example: with three paths where only the second exists, the effect
                            // becomes Copy on the second check and the loop ends. A list of 1001
                            // paths is refused without checking any of them.
                            for (int i = 0; i < files.Length; i++) {
                                if (System.IO.File.Exists(files[i])) {
                                    effect = DragDropEffects.Copy;
                                    i = files.Length;
                                }
                            }
                        }
                    }
                }
                else if (e.Data.GetDataPresent("FileGroupDescriptor") && e.Data.GetDataPresent("FileContents")) {
                    effect = DragDropEffects.Copy;
                }
            }
            e.Effect = effect;
        }

        /// <summary>
        /// Returns the cached explorer view, or on the first call builds both column sets and both
        /// views.
        /// </summary>
        public VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsWinExplorerView FindOrCreateWinExplorerView(DevExpress.XtraGrid.GridControl gridControl) {
            if (this.WinExplorerView != null) {
                return this.WinExplorerView!;
            }
            this.InitViews(gridControl);
            return this.WinExplorerView!;
        }

        /// <summary>
        /// Both column sets and both views are built together on first use, so each Find-or-Create
        /// call returns an existing view after the first.
        /// </summary>
        private void InitViews(DevExpress.XtraGrid.GridControl gridControl) {
            this.InitColumns(true);
            this.InitColumns(false);
            this.InitGridView(gridControl);
            this.InitExplorerView(gridControl);
        }

        private void InitExplorerView(DevExpress.XtraGrid.GridControl gridControl) {
            if (this.WinExplorerView != null) {
                return;
            }
            // The view is created with this control and the grid control, which DmsWinExplorerView
            // receives in its constructor.
            var explorerView = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsWinExplorerView(this, gridControl);
            explorerView.OptionsBehavior.ReadOnly = true;
            explorerView.OptionsBehavior.Editable = false;
            explorerView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            explorerView.OptionsView.Style = DevExpress.XtraGrid.Views.WinExplorer.WinExplorerViewStyle.Large;
            // Thumbnails load asynchronously, so ExplorerViewGetThumbnailImage may run off the UI
            // thread, which is why GetThumbnailCore marshals its row lookup.
            explorerView.OptionsImageLoad.AsyncLoad = true;
            explorerView.OptionsImageLoad.CacheThumbnails = true;
            explorerView.GetThumbnailImage += this.ExplorerViewGetThumbnailImage;
            explorerView.SelectionChanged += this.ExplorerViewSelectionChanged;
            explorerView.FocusedRowChanged += this.ExplorerViewFocusedRowChanged;
            explorerView.FocusedRowObjectChanged += this.ExplorerView_FocusedRowObjectChanged;

            // Single selection applies here only if SetSingleSelection ran before this view was
            // created. Later calls update the view directly.
            explorerView.OptionsSelection.MultiSelect = !this.IsSingleSelection;
            explorerView.OptionsSelection.ItemSelectionMode = DevExpress.XtraGrid.Views.WinExplorer.IconItemSelectionMode.Click;
            // The thumbnail column exists only in the explorer set and supplies the large image
            // through ColumnSet below.
            explorerView.Columns.Add(this.ExplorerViewColumns.ThumbnailColumn!);
            explorerView.Columns.Add(this.ExplorerViewColumns.NameColumn);
            explorerView.Columns.Add(this.ExplorerViewColumns.OriginalNameColumn);
            explorerView.Columns.Add(this.ExplorerViewColumns.DocumentTypeColumn);
            explorerView.Columns.Add(this.ExplorerViewColumns.FileTypeColumn);
            explorerView.Columns.Add(this.ExplorerViewColumns.FileExtensionColumn!);
            explorerView.Columns.Add(this.ExplorerViewColumns.SizeColumn);
            if (this.ExplorerViewColumns.AnnotationColumn != null) {
                explorerView.Columns.Add(this.ExplorerViewColumns.AnnotationColumn);
            }
            if (this.ExplorerViewColumns.DateInsertColumn != null) {
                explorerView.Columns.Add(this.ExplorerViewColumns.DateInsertColumn);
            }
            if (this.ExplorerViewColumns.DateCreatedColumn != null) {
                explorerView.Columns.Add(this.ExplorerViewColumns.DateCreatedColumn);
            }
            if (this.ExplorerViewColumns.OriginObjectIdColumn != null) {
                explorerView.Columns.Add(this.ExplorerViewColumns.OriginObjectIdColumn);
            }
            if (this.ExplorerViewColumns.IdColumn != null) {
                explorerView.Columns.Add(this.ExplorerViewColumns.IdColumn);
            }
            if (this.ExplorerViewColumns.GuidColumn != null) {
                explorerView.Columns.Add(this.ExplorerViewColumns.GuidColumn);
            }
            if (this.ExplorerViewColumns.UnboundGroupingColumns.Count > 0) {
                foreach (var item in this.ExplorerViewColumns.UnboundGroupingColumns) {
                    explorerView.Columns.Add(item);
                }
            }
            explorerView.Columns.Add(this.ExplorerViewColumns.TagColumn);
            // Items show the Name column as their caption and the thumbnail column as their large
            // image.
            explorerView.ColumnSet!.TextColumn = this.ExplorerViewColumns.NameColumn;
            explorerView.ColumnSet!.LargeImageColumn = this.ExplorerViewColumns.ThumbnailColumn;
            explorerView.ItemDoubleClick += this.ExplorerViewItemDoubleClick;
            explorerView.PopupMenuShowing += this.ExplorerViewPopupMenuShowing;
            // Registering the view in ViewCollection lets ChangeViewType assign it as MainView.
            gridControl.ViewCollection.Add(explorerView);
            this.WinExplorerView = explorerView;
        }

        private void ExplorerViewPopupMenuShowing(object? sender, VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.WinExplorerPopupMenuArgs e) {
            this.InitPopupMenuItems(e.PopupMenu);
        }

        public VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGridView FindOrCreateGridView(DevExpress.XtraGrid.GridControl gridControl) {
            if (this.GridView != null) {
                return this.GridView!;
            }
            this.InitViews(gridControl);
            return this.GridView!;
        }

        /// <summary>
        /// The grid view is read-only and locked down: header sorting, grouping, filtering, column
        /// moving and the find panel are off, and most column menu items are hidden, so sorting,
        /// grouping, filtering and search all go through the toolbar.
        /// </summary>
        private void InitGridView(DevExpress.XtraGrid.GridControl gridControl) {
            if (this.GridView != null) {
                return;
            }
            this.GridView = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGridView(this, gridControl);
            this.GridView.OptionsView.ShowGroupPanel = false;
            this.GridView.OptionsView.ShowIndicator = false;
            this.GridView.OptionsDetail.EnableMasterViewMode = false;
            this.GridView.OptionsBehavior.ReadOnly = true;
            this.GridView.OptionsBehavior.Editable = false;
            this.GridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.GridView.OptionsCustomization.AllowSort = false;
            this.GridView.OptionsCustomization.AllowGroup = false;
            this.GridView.OptionsCustomization.AllowFilter = false;
            this.GridView.OptionsMenu.ShowAutoFilterRowItem = false;
            this.GridView.OptionsMenu.ShowSummaryItemMode = DevExpress.Utils.DefaultBoolean.False;
            this.GridView.OptionsMenu.ShowSplitItem = false;
            this.GridView.OptionsMenu.ShowConditionalFormattingItem = false;
            this.GridView.OptionsMenu.ShowAddNewSummaryItem = DevExpress.Utils.DefaultBoolean.False;
            this.GridView.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            this.GridView.OptionsMenu.ShowFooterItem = false;
            this.GridView.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.GridView.OptionsMenu.ShowGroupSummaryEditorItem = false;
            this.GridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.GridView.OptionsMenu.EnableGroupRowMenu = false;
            this.GridView.OptionsFind.AllowFindPanel = false;
            this.GridView.OptionsFind.AllowMruItems = false;
            this.GridView.OptionsFind.AllowFindInExpandedDetails = DevExpress.Utils.DefaultBoolean.False;
            this.GridView.OptionsCustomization.AllowGroup = false;
            this.GridView.OptionsCustomization.AllowColumnMoving = false;
            this.GridView.OptionsImageLoad.AsyncLoad = true;
            // Single selection applies here only if SetSingleSelection ran before this view was
            // created.
            this.GridView.OptionsSelection.MultiSelect = !this.IsSingleSelection;
            this.GridView.Columns.Add(this.GridViewColumns.NameColumn);
            this.GridView.Columns.Add(this.GridViewColumns.OriginalNameColumn);
            this.GridView.Columns.Add(this.GridViewColumns.DocumentTypeColumn);
            this.GridView.Columns.Add(this.GridViewColumns.FileTypeColumn);
            this.GridView.Columns.Add(this.GridViewColumns.FileExtensionColumn);
            this.GridView.Columns.Add(this.GridViewColumns.SizeColumn);
            if (this.GridViewColumns.UnboundGroupingColumns.Count > 0) {
                foreach (var item in this.GridViewColumns.UnboundGroupingColumns) {
                    this.GridView.Columns.Add(item);
                }
            }
            if (this.GridViewColumns.DateInsertColumn != null) {
                this.GridView.Columns.Add(this.GridViewColumns.DateInsertColumn);
            }
            if (this.GridViewColumns.DateCreatedColumn != null) {
                this.GridView.Columns.Add(this.GridViewColumns.DateCreatedColumn);
            }
            if (this.GridViewColumns.AnnotationColumn != null) {
                this.GridView.Columns.Add(this.GridViewColumns.AnnotationColumn);
            }
            if (this.GridViewColumns.OriginObjectIdColumn != null) {
                this.GridView.Columns.Add(this.GridViewColumns.OriginObjectIdColumn);
            }
            if (this.GridViewColumns.IdColumn != null) {
                this.GridView.Columns.Add(this.GridViewColumns.IdColumn);
            }
            if (this.GridViewColumns.GuidColumn != null) {
                this.GridView.Columns.Add(this.GridViewColumns.GuidColumn);
            }
            this.GridView.Columns.Add(this.GridViewColumns.TagColumn);
            // Double clicks are caught on the grid control, which receives them for either view.
            // GridMouseDoubleClick acts only in grid mode, while the explorer view reports through
            // ItemDoubleClick.
            gridControl.MouseDoubleClick += this.GridMouseDoubleClick;
            this.GridView.PopupMenuShowing += this.GridViewPopupMenuShowing;
            gridControl.ViewCollection.Add(this.GridView);
        }

        private void ExplorerView_FocusedRowObjectChanged(object? sender, DevExpress.XtraGrid.Views.Base.FocusedRowObjectChangedEventArgs e) {
            this.TriggerFocusedRowChanged();
        }

        /// <summary>
        /// Both explorer focus events route to the same DmsFocusedObjectChanged notification.
        /// </summary>
        private void ExplorerViewFocusedRowChanged(object? sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) {
            this.TriggerFocusedRowChanged();
        }

        private void TriggerFocusedRowChanged() {
            this.DmsFocusedObjectChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The view's SelectionChangedEventArgs is passed on as the event arguments.
        /// </summary>
        private void ExplorerViewSelectionChanged(object? sender, DevExpress.Data.SelectionChangedEventArgs e) {
            this.DmsSelectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Returns null in grid mode, where selection is read elsewhere.
        /// </summary>
        public System.Collections.IList? GetWinExplorerViewSelectedObjects() {
            if (this.ViewType == DmsViewType.Thumbnails) {
                var selectedRows = new List<VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject>();
                // Rows whose object is not an ElrivioBaseObject, such as group rows, are skipped,
                // so only data objects are returned.
                foreach (int handle in this.WinExplorerView!.GetSelectedRows()) {
                    if (this.WinExplorerView!.GetRow(handle) is VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject row) {
                        selectedRows.Add(row);
                    }
                }
                return selectedRows;
            }
            return null;
        }

        /// <summary>
        /// Picks the view by ViewType. The result is null until the views have been created.
        /// </summary>
        internal DevExpress.XtraGrid.Views.Base.ColumnView? GetActiveView() {
            if (this.ViewType == DmsViewType.Grid) {
                return this.GridView!;
            }
            else {
                return this.WinExplorerView!;
            }
        }

        /// <summary>
        /// Only data rows, with handle 0 or above, whose object is an ElrivioBaseObject are
        /// reported.
        /// </summary>
        private void ExplorerViewItemDoubleClick(object? sender, DevExpress.XtraGrid.Views.WinExplorer.WinExplorerViewItemDoubleClickEventArgs e) {
            if (this.DmsDoubleClick != null) {
                if (e.ItemInfo.Row != null && e.ItemInfo.Row.RowHandle >= 0) {
                    if (sender is VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsWinExplorerView view) {
                        if (view.GetRow(e.ItemInfo.Row.RowHandle) is VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject sourceRow) {
                            this.DmsDoubleClick.Invoke(this, new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsRowDoubleClickArgs(sourceRow));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thumbnails may load asynchronously, so the row lookup is marshalled to the UI thread
        /// through Grid.Invoke. The grid view gets a file-type icon sized square to the desired
        /// width. The explorer view gets the document's stored thumbnail, rendered as SVG or
        /// decoded as a bitmap.
        /// </summary>
        private System.Drawing.Image? GetThumbnailCore(object? sender, DevExpress.Utils.ThumbnailImageEventArgs e, bool isExplorerView) {
            try {
                if (sender is DevExpress.XtraGrid.Views.Base.ColumnView view) {
                    VELTETOR.Enterprise.BusinessModelling.IDocumentProvider? row = null;
                    // Invoke blocks the calling thread until the UI thread has read the row, so
                    // row is set before the check below.
                    this.Grid!.Invoke(() => {
                                          var rowHandle = view.GetRowHandle(e.DataSourceIndex);
                                          row = view.GetRow(rowHandle) as VELTETOR.Enterprise.BusinessModelling.IDocumentProvider;
                                      });
                    if (row?.ProvidedDocument is not null) {
                        if (!isExplorerView) {
                            // The grid path uses the icon for the file extension and file type,
                            // not the stored thumbnail.
                            var imageName = VELTETOR.Enterprise.BusinessModelling.DMS.FileTypeHelper.GetDefaultImageName(row.ProvidedDocument.FileExtension, row.ProvidedDocument.FileType);
                            var imageInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo(imageName);
                            // A missing image gives an empty stream rather than a null argument.
                            using (var stream = new System.IO.MemoryStream(imageInfo.ImageBytes ?? Array.Empty<byte>())) {
                                var svgBitmap = new DevExpress.Utils.Svg.SvgBitmap(DevExpress.Utils.Svg.SvgImage.FromStream(stream));
                                var width = e.DesiredThumbnailSize.Width;
                                // The icon is rendered square at the desired width. A desired size
                                // of 96 by 64 gives a 96 by 96 image.
                                return svgBitmap.Render(new System.Drawing.Size(width, width), this.GetSvgPalleteProvider(), DevExpress.Utils.DefaultBoolean.Default, DevExpress.Utils.DefaultBoolean.Default);
                            }
                        }
                        // The stored thumbnail holds either SVG or bitmap bytes, and isSvg says
                        // which decoder to use.
                        var thumbnail = row.ProvidedDocument.LoadDetailViewThumbnail(out bool isSvg);
                        if (isSvg) {
                            using (var stream = new System.IO.MemoryStream(thumbnail)) {
                                return new DevExpress.Utils.Svg.SvgBitmap(DevExpress.Utils.Svg.SvgImage.FromStream(stream)).Render(e.DesiredThumbnailSize, this.GetSvgPalleteProvider(), DevExpress.Utils.DefaultBoolean.Default, DevExpress.Utils.DefaultBoolean.Default);
                            }
                        }
                        using (var stream = new System.IO.MemoryStream(thumbnail)) {
                            using (var image = System.Drawing.Image.FromStream(stream)) {
                                // Image.FromStream needs its stream kept open for the image's
                                // lifetime. Copying into a new Bitmap lets both the stream and the
                                // decoded image be disposed.
                                return new System.Drawing.Bitmap(image);
                            }
                        }
                    }
                }
            }
            catch {
            }
            // Any failure, a missing row, or a missing document falls through to the generic
            // Unknown file-type icon. That icon is null if the image is not found.
            return GetCommonImageThumbnail(e.DesiredThumbnailSize, this.GetSvgPalleteProvider());
        }

        private void ExplorerViewGetThumbnailImage(object? sender, DevExpress.Utils.ThumbnailImageEventArgs e) {
            // Thumbnail requests are serialized by _lock.
            lock (this._lock) {
                e.ThumbnailImage = this.GetThumbnailCore(sender, e, true);
            }
        }

        /// <summary>
        /// Rendered SVGs are coloured with the palette named DefaultSkinPalette from the grid's
        /// current skin.
        /// </summary>
        private DevExpress.Utils.Svg.SvgPalette GetSvgPalleteProvider() {
            return DevExpress.Skins.CommonSkins.GetSkin(this.Grid!.LookAndFeel).SvgPalettes["DefaultSkinPalette"];
        }

        /// <summary>
        /// Renders the icon for an unknown file type at the requested size, or returns null when
        /// that image is not registered.
        /// </summary>
        private static System.Drawing.Image? GetCommonImageThumbnail(System.Drawing.Size size, DevExpress.Utils.Design.ISvgPaletteProvider provider) {
            var imageName = VELTETOR.Enterprise.BusinessModelling.DMS.FileTypeHelper.GetDefaultImageName(null, VELTETOR.Enterprise.BusinessModelling.FileType.Unknown);
            var imageInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo(imageName);
            if (!imageInfo.IsEmpty) {
                return new DevExpress.Utils.Svg.SvgBitmap(imageInfo.CreateSvgImage()).Render(size, provider, DevExpress.Utils.DefaultBoolean.Default, DevExpress.Utils.DefaultBoolean.Default);
            }
            return null;
        }

        /// <summary>
        /// Column objects are built once per set. The grid and explorer each get their own
        /// instances, because a GridColumn can belong to only one view. Optional columns exist only
        /// when their property name is set.
        /// </summary>
        private void InitColumns(bool isExplorerView) {
            var columns = isExplorerView ? this.ExplorerViewColumns : this.GridViewColumns;
            if (!columns.IsInitialized) {
                if (isExplorerView) {
                    columns.ThumbnailColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                    columns.ThumbnailColumn.FieldName = "Thumbnail";
                    columns.ThumbnailColumn.UnboundDataType = typeof(System.Drawing.Image);
                    columns.ThumbnailColumn.VisibleIndex = 0;
                    columns.ThumbnailColumn.MaxWidth = 28;
                    columns.ThumbnailColumn.Caption = " ";
                }
                columns.NameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                columns.NameColumn.FieldName = this.NamePropertyName;
                columns.NameColumn.VisibleIndex = 10;
                columns.NameColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.Name));
                columns.NameColumn.MinWidth = 180;
                columns.OriginalNameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                columns.OriginalNameColumn.FieldName = this.OriginalNamePropertyName;
                // OriginalName and Annotation are visible in the explorer view but hidden by
                // default in the grid, where they can be turned on through the column chooser.
                columns.OriginalNameColumn.VisibleIndex = isExplorerView ? 100 : -1;
                columns.OriginalNameColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.OriginalName));
                columns.OriginalNameColumn.MinWidth = 180;
                if (!string.IsNullOrWhiteSpace(this.AnnotationPropertyName)) {
                    columns.AnnotationColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                    columns.AnnotationColumn.FieldName = this.AnnotationPropertyName;
                    columns.AnnotationColumn.VisibleIndex = isExplorerView ? 100 : -1;
                    columns.AnnotationColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.DocumentLink), nameof(VELTETOR.Enterprise.BusinessModelling.DocumentLink.Annotation));
                    columns.AnnotationColumn.MinWidth = 150;
                }
                columns.DocumentTypeColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                // The document type column shows the related type's Name through a property path,
                // for example DocumentType.Name.
                columns.DocumentTypeColumn.FieldName = this.DocumentTypePropertyName + "." + nameof(VELTETOR.Enterprise.BusinessModelling.DocumentType.Name);
                columns.DocumentTypeColumn.VisibleIndex = INDEX_DOCUMENT_TYPE;
                columns.DocumentTypeColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.DocumentType));
                columns.FileTypeColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                columns.FileTypeColumn.FieldName = this.FileTypePropertyName;
                columns.FileTypeColumn.VisibleIndex = INDEX_FILE_TYPE;
                columns.FileTypeColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.FileType));
                // Each column set gets its own image collection and repository item, so the two
                // views share no column editor.
                var imageCollection = new DevExpress.Utils.SvgImageCollection();
                var repositories = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
                columns.FileTypeColumn.ColumnEdit = repositories;
                repositories.SmallImages = imageCollection;
                foreach (var item in Enum.GetValues<VELTETOR.Enterprise.BusinessModelling.FileType>()) {
                    var image = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo($"Enum_FileType_{item}").CreateSvgImage();
                    imageCollection.Add(item.ToString(), image);
                    var text = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation<VELTETOR.Enterprise.BusinessModelling.FileType>(item);
                    repositories.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(text, item, imageCollection.Count - 1));
                }
                columns.FileExtensionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                columns.FileExtensionColumn.FieldName = this.FileExtensionTypePropertyName;
                columns.FileExtensionColumn.VisibleIndex = INDEX_FILE_EXTENSION;
                columns.FileExtensionColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.FileExtension));
                columns.FileExtensionColumn.MinWidth = 40;
                columns.FileExtensionColumn.MaxWidth = 110;
                columns.SizeColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                columns.SizeColumn.FieldName = this.SizePropertyName;
                columns.SizeColumn.VisibleIndex = INDEX_FILE_SIZE;
                columns.SizeColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.Size));
                columns.SizeColumn.MinWidth = 50;
                columns.SizeColumn.MaxWidth = 110;
                var repositoryItemSpinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
                columns.SizeColumn.ColumnEdit = repositoryItemSpinEdit;
                repositoryItemSpinEdit.CustomDisplayText += this.SizeEditRepositoryItemCustomDisplayText;
                if (!string.IsNullOrWhiteSpace(this.DateInsertPropertyName)) {
                    columns.DateInsertColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                    columns.DateInsertColumn.FieldName = this.DateInsertPropertyName;
                    columns.DateInsertColumn.VisibleIndex = INDEX_DATE;
                    columns.DateInsertColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.DateInsert));
                    // "G" is the general date and long time pattern of the current culture.
                    columns.DateInsertColumn.DisplayFormat.FormatString = "G";
                    columns.DateInsertColumn.MinWidth = 90;
                    columns.DateInsertColumn.MaxWidth = 130;
                }
                if (!string.IsNullOrWhiteSpace(this.DateCreatedPropertyName)) {
                    columns.DateCreatedColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                    columns.DateCreatedColumn.FieldName = this.DateCreatedPropertyName;
                    columns.DateCreatedColumn.VisibleIndex = INDEX_DATE;
                    columns.DateCreatedColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.DateCreated));
                    columns.DateCreatedColumn.DisplayFormat.FormatString = "G";
                    columns.DateCreatedColumn.MinWidth = 90;
                    columns.DateCreatedColumn.MaxWidth = 130;
                }
                // Grouping by source and the origin column exist only when the listed objects are
                // document links.
                if (this.ListEditor?.CollectionSource?.ObjectTypeInfo?.Implements<VELTETOR.Enterprise.BusinessModelling.IDocumentLink>() == true) {
                    if (this.ListEditor.DmsGrouping is not null) {
                        // One hidden unbound Guid column is created per source type, fed by the
                        // first configured path of that type. An empty path yields "NULL", so rows
                        // in that group get no value.
                        foreach (var group in this.ListEditor.DmsGrouping.GroupBy(x => x.SourceType)) {
                            var sourceType = group.Key;
                            var originColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                            // Example: a source type named Project gives the field
                            // Unbound_Project, captioned with that type's translation.
                            originColumn.FieldName = $"Unbound_{group.Key.Name}";
                            originColumn.VisibleIndex = -1;
                            originColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(group.Key);
                            originColumn.UnboundDataType = typeof(Guid);
                            var item = group.FirstOrDefault();
                            var propertyPathToId = string.IsNullOrWhiteSpace(item?.Path) ? "NULL" : item.Path;
                            // The expression's result is typed as a Guid. The display text handler
                            // below acts only on Guid values and leaves any other value as it is.
                            originColumn.UnboundExpression = propertyPathToId;
                            columns.UnboundGroupingColumns.Add(originColumn);
                            var repository = new DevExpress.ExpressApp.Win.Editors.RepositoryItemStringEdit();
                            originColumn.ColumnEdit = repository;
                            repository.CustomDisplayText += (object? sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e) => {
                                if (e.Value is Guid guid) {
                                    // Display text for a grouping Guid is resolved once per Guid
                                    // from in-memory objects, then cached. This cache is shared
                                    // with the origin column. If no object is found or its text is
                                    // blank, the Guid itself is shown.
                                    if (!this._customDisplayTextCacheOrigin.TryGetValue(guid, out string? cachedDisplayKey)) {
                                        DevExpress.Data.Filtering.CriteriaOperator criteria = new DevExpress.Data.Filtering.BinaryOperator(nameof(VELTETOR.Enterprise.BusinessModelling.IGuidIdentifiedObject.Guid), guid);
                                        cachedDisplayKey = this.ListEditor!.CollectionSource.ObjectSpace.ToElrivioObjectSpace().FindObjectInMemory(sourceType, criteria, false)?.ToString();
                                        if (string.IsNullOrWhiteSpace(cachedDisplayKey)) {
                                            cachedDisplayKey = guid.ToString();
                                        }
                                        this._customDisplayTextCacheOrigin[guid] = cachedDisplayKey;
                                    }
                                    e.DisplayText = cachedDisplayKey;
                                }
                            };
                            // Group combo items are added only during the first InitColumns pass.
                            // The second column set must not add duplicates, and the flag is set
                            // after the loop.
                            if (!this._dynamicGroupingLoaded) {
                                // A dynamic entry keeps its column, and ApplyGroupingCore finds
                                // the matching column in each set by that column's field name.
                                var groupComboBoxItem = new DmsComboBoxItem<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty>(VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.Dynamic, originColumn.Caption);
                                groupComboBoxItem.Column = originColumn;
                                this.GroupComboBoxEdit.Properties.Items.Add(groupComboBoxItem);
                            }
                        }
                    }
                    // The flag is set whether or not DmsGrouping exists, so only the first pass
                    // can ever add dynamic entries.
                    this._dynamicGroupingLoaded = true;
                    // The origin column and its group entry need at least one data source.
                    if (this.ListEditor.DmsDataSources?.Count > 0) {
                        columns.OriginObjectIdColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                        columns.OriginObjectIdColumn.FieldName = nameof(VELTETOR.Enterprise.BusinessModelling.DocumentLink.OriginObjectId);
                        columns.OriginObjectIdColumn.VisibleIndex = -1;
                        columns.OriginObjectIdColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.DocumentLink), nameof(VELTETOR.Enterprise.BusinessModelling.DocumentLink.OriginObject));
                        columns.OriginObjectIdColumn.MinWidth = 70;
                        columns.OriginObjectIdColumn.MaxWidth = 120;
                        var repository = new DevExpress.ExpressApp.Win.Editors.RepositoryItemStringEdit();
                        columns.OriginObjectIdColumn.ColumnEdit = repository;
                        repository.CustomDisplayText += this.RepositoryItemOriginCustomDisplayText;
                        if (this._groupComboBoxItemOrigin == null) {
                            this._groupComboBoxItemOrigin = new DmsComboBoxItem<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty>(VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsGroupProperty.Origin, VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.DocumentLink), nameof(VELTETOR.Enterprise.BusinessModelling.DocumentLink.OriginObject)));
                            this.GroupComboBoxEdit.Properties.Items.Add(this._groupComboBoxItemOrigin);
                        }
                    }
                }

                columns.TagColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                columns.TagColumn.FieldName = this.TagPropertyName;
                columns.TagColumn.VisibleIndex = INDEX_TAGS;
                columns.TagColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.TagCollection));
                // The tag column is pinned to the right edge while the other columns scroll.
                columns.TagColumn.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Right;
                columns.TagColumn.MinWidth = 150;
                columns.TagColumn.MaxWidth = 350;
                var repositoryItemStringEdit = new DevExpress.ExpressApp.Win.Editors.RepositoryItemStringEdit();
                columns.TagColumn.ColumnEdit = repositoryItemStringEdit;
                // Tag values are TagCollection objects, and TagRepositoryItemCustomDisplayText
                // turns them into their display name.
                repositoryItemStringEdit.CustomDisplayText += this.TagRepositoryItemCustomDisplayText;
                repositoryItemStringEdit.CustomHighlightText += this.TagRepositoryItemCustomHighlightText;

                // The Id and Guid columns are only created when the current user has a system
                // account. Even then they start hidden.
                if (this.ListEditor?.CollectionSource!.ObjectSpace.ToElrivioObjectSpace().HasCurrentUserSystemAccount() == true) {
                    columns.IdColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                    columns.IdColumn.FieldName = this.IdPropertyName;
                    columns.IdColumn.VisibleIndex = -1;
                    columns.IdColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.Id));
                    columns.IdColumn.MinWidth = 50;
                    columns.IdColumn.MaxWidth = 60;
                    columns.GuidColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                    columns.GuidColumn.FieldName = this.GuidPropertyName;
                    columns.GuidColumn.VisibleIndex = -1;
                    columns.GuidColumn.Caption = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(typeof(VELTETOR.Enterprise.BusinessModelling.Document), nameof(VELTETOR.Enterprise.BusinessModelling.Document.Guid));
                    columns.GuidColumn.MinWidth = 100;
                    columns.GuidColumn.MaxWidth = 120;
                }
                columns.IsInitialized = true;
            }

            // The column chooser menu is built once, from the grid column set. Its check states
            // come from the grid columns' current visibility.
            if (!isExplorerView && this.ColumnsDropDownButton.DropDownControl == null) {
                var popupMenu = new DevExpress.Utils.Menu.DXPopupMenu();
                popupMenu.ItemClick += this.Menu_ItemClick2;
                this.UpdateVisibleColumns();
                if (columns.AnnotationColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.AnnotationColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Annotation)) { Tag = VisibleDmsColumn.Annotation };
                    popupMenu.Items.Add(item);
                }
                if (columns.DocumentTypeColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.DocumentTypeColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.DocumentType)) { Tag = VisibleDmsColumn.DocumentType };
                    popupMenu.Items.Add(item);
                }
                if (columns.FileTypeColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.FileTypeColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.FileType)) { Tag = VisibleDmsColumn.FileType };
                    popupMenu.Items.Add(item);
                }
                if (columns.FileExtensionColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.FileExtensionColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.FileExtension)) { Tag = VisibleDmsColumn.FileExtension };
                    popupMenu.Items.Add(item);
                }
                if (columns.SizeColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.SizeColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Size)) { Tag = VisibleDmsColumn.Size };
                    popupMenu.Items.Add(item);
                }
                // A single Date entry stands for one column: the created date if it exists,
                // otherwise the insert date. Menu_ItemClick2 and UpdateVisibleColumns use the same
                // preference.
                if (columns.DateCreatedColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.DateCreatedColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Date)) { Tag = VisibleDmsColumn.Date };
                    popupMenu.Items.Add(item);
                } else if (columns.DateInsertColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.DateInsertColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Date)) { Tag = VisibleDmsColumn.Date };
                    popupMenu.Items.Add(item);
                }
                if (columns.OriginalNameColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.OriginalNameColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.OriginalName)) { Tag = VisibleDmsColumn.OriginalName };
                    popupMenu.Items.Add(item);
                }
                if (columns.OriginObjectIdColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.OriginObjectIdColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Origin)) { Tag = VisibleDmsColumn.Origin };
                    popupMenu.Items.Add(item);
                }
                if (columns.TagColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.TagColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Tags)) { Tag = VisibleDmsColumn.Tags };
                    popupMenu.Items.Add(item);
                }
                if (columns.IdColumn is not null) {
                    // BeginGroup draws a separator before Id, setting Id and Guid apart from the
                    // other choices.
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.IdColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Id)) { Tag = VisibleDmsColumn.Id, BeginGroup = true };
                    popupMenu.Items.Add(item);
                }
                if (columns.GuidColumn is not null) {
                    var item = new DevExpress.Utils.Menu.DXMenuCheckItem(columns.GuidColumn.Caption, this.VisibleColumns.HasFlag(VisibleDmsColumn.Guid)) { Tag = VisibleDmsColumn.Guid };
                    popupMenu.Items.Add(item);
                }
                this.ColumnsDropDownButton.DropDownControl = popupMenu;
            }
            this.UpdateShowSourceButtonState();
        }

        private void FileTypeRepositoryItemCustomDisplayText(object? sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e) {
            if (e.Value is VELTETOR.Enterprise.BusinessModelling.FileType fileType) {
                e.DisplayText = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation<VELTETOR.Enterprise.BusinessModelling.FileType>(fileType);
            }
        }

        /// <summary>
        /// The chooser only changes grid view columns. A VisibleIndex of -1 hides a column, and the
        /// INDEX_ constants give its slot when shown.
        /// </summary>
        private void Menu_ItemClick2(object? sender, DevExpress.Utils.Menu.DXMenuItemEventArgs e) {
            if (e.Item?.Tag is VisibleDmsColumn item) {
                if (e.Item is DevExpress.Utils.Menu.DXMenuCheckItem checkItem) {
                    switch (item) {
                    case VisibleDmsColumn.Annotation:
                        this.GridViewColumns.AnnotationColumn!.VisibleIndex = checkItem.Checked ? INDEX_ANNOTATION_IDENTIFIER : -1;
                        break;
                    case VisibleDmsColumn.DocumentType:
                        this.GridViewColumns.DocumentTypeColumn!.VisibleIndex = checkItem.Checked ? INDEX_DOCUMENT_TYPE : -1;
                        break;
                    case VisibleDmsColumn.FileType:
                        this.GridViewColumns.FileTypeColumn!.VisibleIndex = checkItem.Checked ? INDEX_FILE_TYPE : -1;
                        break;
                    case VisibleDmsColumn.FileExtension:
                        this.GridViewColumns.FileExtensionColumn!.VisibleIndex = checkItem.Checked ? INDEX_FILE_EXTENSION : -1;
                        break;
                    case VisibleDmsColumn.Size:
                        // Example: unchecking Size sets VisibleIndex to -1. Checking it again
                        // places it at 50, after the file extension at 40 and before the date at
                        // 60.
                        this.GridViewColumns.SizeColumn!.VisibleIndex = checkItem.Checked ? INDEX_FILE_SIZE : -1;
                        break;
                    case VisibleDmsColumn.Date:
                        if (this.GridViewColumns.DateCreatedColumn is not null) {
                            this.GridViewColumns.DateCreatedColumn.VisibleIndex = checkItem.Checked ? INDEX_DATE : -1;
                        }
                        else if (this.GridViewColumns.DateInsertColumn is not null) {
                            this.GridViewColumns.DateInsertColumn.VisibleIndex = checkItem.Checked ? INDEX_DATE : -1;
                        }
                        break;
                    case VisibleDmsColumn.Origin:
                        this.GridViewColumns.OriginObjectIdColumn!.VisibleIndex = checkItem.Checked ? INDEX_ORIGIN : -1;
                        break;
                    case VisibleDmsColumn.OriginalName:
                        this.GridViewColumns.OriginalNameColumn!.VisibleIndex = checkItem.Checked ? INDEX_ORIGIN : -1;
                        break;
                    case VisibleDmsColumn.Tags:
                        this.GridViewColumns.TagColumn!.VisibleIndex = checkItem.Checked ? INDEX_TAGS : -1;
                        break;
                    case VisibleDmsColumn.Id:
                        this.GridViewColumns.IdColumn!.VisibleIndex = checkItem.Checked ? INDEX_ID : -1;
                        break;
                    case VisibleDmsColumn.Guid:
                        this.GridViewColumns.GuidColumn!.VisibleIndex = checkItem.Checked ? INDEX_GUID : -1;
                        break;
                    }
                    // VisibleColumns is recomputed from the columns after every change, so the
                    // flags follow the grid.
                    this.UpdateVisibleColumns();
                }
            }
        }

        private void UpdateVisibleColumns() {
            if (this.GridViewColumns.IsInitialized) {
                // Example: with Name, DocumentType and Tags visible, the result is DocumentType |
                // Tags. Name is always left out because it has no flag here.
                var columnType = VisibleDmsColumn.None;
                var columns = this.GridViewColumns;
                this.UpdateVisibleColumn(columns.AnnotationColumn, VisibleDmsColumn.Annotation, ref columnType);
                this.UpdateVisibleColumn(columns.DocumentTypeColumn, VisibleDmsColumn.DocumentType, ref columnType);
                this.UpdateVisibleColumn(columns.FileTypeColumn, VisibleDmsColumn.FileType, ref columnType);
                this.UpdateVisibleColumn(columns.FileExtensionColumn, VisibleDmsColumn.FileExtension, ref columnType);
                this.UpdateVisibleColumn(columns.SizeColumn, VisibleDmsColumn.Size, ref columnType);
                this.UpdateVisibleColumn(columns.DateCreatedColumn ?? columns.DateInsertColumn, VisibleDmsColumn.Date, ref columnType);
                this.UpdateVisibleColumn(columns.OriginObjectIdColumn, VisibleDmsColumn.Origin, ref columnType);
                this.UpdateVisibleColumn(columns.TagColumn, VisibleDmsColumn.Tags, ref columnType);
                this.UpdateVisibleColumn(columns.OriginalNameColumn, VisibleDmsColumn.OriginalName, ref columnType);
                this.UpdateVisibleColumn(columns.IdColumn, VisibleDmsColumn.Id, ref columnType);
                this.UpdateVisibleColumn(columns.GuidColumn, VisibleDmsColumn.Id, ref columnType);
                this.VisibleColumns = columnType;
            }
        }

        /// <summary>
        /// Rebuilds the flag set one column at a time: visible columns OR their flag in, hidden
        /// ones XOR it out only if it was present. Because both Id and Guid report Id, the later
        /// Guid call decides the Id flag.
        /// </summary>
        private void UpdateVisibleColumn(DevExpress.XtraGrid.Columns.GridColumn? column, VisibleDmsColumn type, ref VisibleDmsColumn calculatedColumnType) {
            if (column is not null && column.Visible == true) {
                if (calculatedColumnType == VisibleDmsColumn.None) {
                    calculatedColumnType = type;
                }
                else {
                    calculatedColumnType = calculatedColumnType | type;
                }
            }
            else {
                if (calculatedColumnType.HasFlag(type)) {
                    calculatedColumnType = calculatedColumnType ^ type;
                }
            }
        }

        private void TagRepositoryItemCustomHighlightText(object? sender, DevExpress.XtraEditors.TextEditCustomHighlightTextEventArgs e) {
        }

        /// <summary>
        /// Tag cells holding a TagCollection show its display name, and other values keep their
        /// default text.
        /// </summary>
        private void TagRepositoryItemCustomDisplayText(object? sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e) {
            if (e.Value is VELTETOR.Enterprise.BusinessModelling.Tags.TagCollection tagCollection) {
                e.DisplayText = tagCollection.ToDisplayName();
            }
        }

        private void RepositoryItemOriginCustomDisplayText(object? sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e) {
            if (e.Value is Guid guid) {
                // The origin object's type is read from a document link in memory that has this
                // OriginObjectId, and the object is then looked up by Guid within that type.
                if (!this._customDisplayTextCacheOrigin.TryGetValue(guid, out string? cachedDisplayKey)) {
                    DevExpress.Data.Filtering.CriteriaOperator criteria = new DevExpress.Data.Filtering.BinaryOperator(nameof(VELTETOR.Enterprise.BusinessModelling.IGuidIdentifiedObject.Guid), guid);
                    var docLink = this.ListEditor!.CollectionSource.ObjectSpace.ToElrivioObjectSpace().FindObjectInMemory<VELTETOR.Enterprise.BusinessModelling.DocumentLink>(x => x.OriginObjectId == guid, false);
                    var o = this.ListEditor!.CollectionSource.ObjectSpace.ToElrivioObjectSpace().FindObjectInMemory(docLink.OriginObjectType.SystemType, criteria, false);
                    cachedDisplayKey = o?.ToString();
                    if (string.IsNullOrWhiteSpace(cachedDisplayKey)) {
                        cachedDisplayKey = guid.ToString();
                    }
                    this._customDisplayTextCacheOrigin[guid] = cachedDisplayKey;
                }
                e.DisplayText = cachedDisplayKey;
            }
        }

        /// <summary>
        /// Sizes are shown with binary units.
        /// </summary>
        private void SizeEditRepositoryItemCustomDisplayText(object? sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e) {
            var value = VELTETOR.Enterprise.Xaf.Win.Editors.FileSize.FileSizeEdit.ConvertToSize(e.Value);
            // Only the display text changes, so sorting by Size still uses the raw value.
            e.DisplayText = value.ToString(VELTETOR.Utils.Binary.BinaryPostfix.B);
        }

        /// <summary>
        /// The grid's default menu is cleared. Row and column menus are replaced with the action
        /// items, and every other menu type is left empty.
        /// </summary>
        private void GridViewPopupMenuShowing(object? sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e) {
            // Only handled in grid mode. In thumbnail mode this handler leaves the menu untouched.
            if (this.ViewType == DmsViewType.Grid) {
                e.Menu?.Items?.Clear();
                if (e.MenuType == DevExpress.XtraGrid.Views.Grid.GridMenuType.Row || e.MenuType == DevExpress.XtraGrid.Views.Grid.GridMenuType.Column) {
                    if (e.Menu == null) {
                        // When the grid supplies no menu for a row or column click, a new
                        // GridViewMenu is created so the action items still appear.
                        e.Menu = new DevExpress.XtraGrid.Menu.GridViewMenu(this.GridView!);
                    }
                    this.InitPopupMenuItems(e.Menu);
                }
            }
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps a reused menu from running an action twice. Menus
        /// are rebuilt from _popupMenuItems on every show, so enabled state and captions are
        /// current. Entries with children become submenus.
        /// </summary>
        private void InitPopupMenuItems(DevExpress.Utils.Menu.DXPopupMenu popupMenu) {
            popupMenu.ItemClick -= this.PopupMenu_ItemClick;
            popupMenu.ItemClick += this.PopupMenu_ItemClick;
            popupMenu.Items.Clear();
            foreach (var item in this._popupMenuItems) {
                // Entries with children become a DXSubMenuItem, so their children show as a
                // cascading menu.
                DevExpress.Utils.Menu.DXSubMenuItem? item1 = item.Items.Count > 0 ? new DevExpress.Utils.Menu.DXSubMenuItem() : null;
                DevExpress.Utils.Menu.DXMenuItem item2 = item1 ?? new DevExpress.Utils.Menu.DXMenuItem();
                item2.BeginGroup = item.BeginGroup;
                item2.Tag = item;
                // Each Assign delegate may be null, in which case that property keeps its default.
                item.AssignCaption?.Invoke(item2);
                item.AssignImage?.Invoke(item2);
                item.AssignEnabled?.Invoke(item2);
                item.AssignTooltip?.Invoke(item2);
                if (item1 != null) {
                    foreach (var childItem in item.Items) {
                        var childItem2 = new DevExpress.Utils.Menu.DXMenuItem();
                        childItem2.BeginGroup = childItem.BeginGroup;
                        childItem2.Tag = childItem;
                        childItem.AssignCaption?.Invoke(childItem2);
                        childItem.AssignImage?.Invoke(childItem2);
                        childItem.AssignEnabled?.Invoke(childItem2);
                        childItem.AssignTooltip?.Invoke(childItem2);
                        item1.Items.Add(childItem2);
                    }
                }
                popupMenu.Items.Add(item2);
            }
        }

        private void PopupMenu_ItemClick(object? sender, DevExpress.Utils.Menu.DXMenuItemEventArgs e) {
            // Runs the entry's Execute callback when one is set. Entries are identified by the
            // DmsPopupMenuItem in Tag.
            if (e.Item?.Tag is VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem item) {
                item?.Execute?.Invoke();
            }
        }

        private void GridMouseDoubleClick(object? sender, MouseEventArgs e) {
            // Acts only in grid mode and only on a cell of a data row, so header and group row
            // clicks are ignored.
            if (this.DmsDoubleClick != null && this.GridView != null && this.ViewType == DmsViewType.Grid) {
                var hi = this.GridView!.CalcHitInfo(e.Location);
                if (hi.InRowCell && hi.InDataRow && hi.RowHandle >= 0) {
                    if (this.GridView?.GetRow(hi.RowHandle) is VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject row) {
                        this.DmsDoubleClick.Invoke(this, new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsRowDoubleClickArgs(row));
                    }
                }
            }
        }

        /// <summary>
        /// Nested list views take actions only from these controllers. Top-level views also allow
        /// delete and the modifications controller.
        /// </summary>
        public static bool IsSupportedControllerForXafActions(DevExpress.ExpressApp.Controller controller, bool isNestedListView) {
            if (isNestedListView) {
                return controller is VELTETOR.Enterprise.Xaf.Win.Controllers.IDocumentProviderWinViewController || controller is DevExpress.ExpressApp.SystemModule.DialogController || controller is DevExpress.ExpressApp.SystemModule.DiagnosticInfoController || controller is DevExpress.ExpressApp.SystemModule.RefreshController;
            }
            return controller is VELTETOR.Enterprise.Xaf.Win.Controllers.IDocumentProviderWinViewController || controller is DevExpress.ExpressApp.SystemModule.DeleteObjectsViewController || controller is DevExpress.ExpressApp.Win.SystemModule.WinModificationsController || controller is DevExpress.ExpressApp.SystemModule.DialogController || controller is DevExpress.ExpressApp.SystemModule.DiagnosticInfoController || controller is DevExpress.ExpressApp.SystemModule.RefreshController;
        }

        /// <summary>
        /// Each call replaces the popup entries and stores the frame for DoMasterDetailButtonClick.
        /// </summary>
        public void InitXafActionsFromFrame(DevExpress.ExpressApp.Frame frame, bool isNested) {
            this._frame = frame;
            this._popupMenuItems.Clear();
            // Actions are taken in two model containers, ObjectsManipulation and Edit. Indexed
            // links come first in index order, then unindexed ones. Each list is reversed because
            // AddXafActionsForGroup inserts at position 0 and the toolbar inserts to the left,
            // which reverses the order again. The Id dictionary keeps the last action seen for a
            // duplicate Id.
            if (frame.Application.Model.ActionDesign is DevExpress.ExpressApp.SystemModule.IModelActionDesignContainerMapping actionModel) {
                var actionsTmp = new Dictionary<string, DevExpress.ExpressApp.Actions.ActionBase>(50);
                foreach (var controller in frame.Controllers) {
                    if (controller.Actions.Count > 0 && IsSupportedControllerForXafActions(controller, true)) {
                        foreach (var action in controller.Actions) {
                            // In nested views, "ReplaceDocumentContentAction" is left out.
                            if (!isNested || action.Id != "ReplaceDocumentContentAction") {
                                actionsTmp[action.Id] = action;
                            }
                        }
                    }
                }
                var actionsOm = new List<DevExpress.ExpressApp.Actions.ActionBase>();
                var actionsE = new List<DevExpress.ExpressApp.Actions.ActionBase>();
                foreach (var link in actionModel.ActionToContainerMapping["ObjectsManipulation"].OrderBy(x => x.Index)) {
                    if (!string.IsNullOrWhiteSpace(link.ActionId) && actionsTmp.TryGetValue(link.ActionId, out var action)) {
                        if (link.Index.HasValue) {
                            actionsOm.Add(action);
                        }
                    }
                }
                foreach (var link in actionModel.ActionToContainerMapping["ObjectsManipulation"].Where(x => !x.Index.HasValue)) {
                    if (!string.IsNullOrWhiteSpace(link.ActionId) && actionsTmp.TryGetValue(link.ActionId, out var action)) {
                        actionsOm.Add(action);
                    }
                }
                foreach (var link in actionModel.ActionToContainerMapping["Edit"].OrderBy(x => x.Index)) {
                    if (!string.IsNullOrWhiteSpace(link.ActionId) && actionsTmp.TryGetValue(link.ActionId, out var action)) {
                        if (link.Index.HasValue) {
                            actionsE.Add(action);
                        }
                    }
                }
                foreach (var link in actionModel.ActionToContainerMapping["Edit"].Where(x => !x.Index.HasValue)) {
                    if (!string.IsNullOrWhiteSpace(link.ActionId) && actionsTmp.TryGetValue(link.ActionId, out var action)) {
                        actionsE.Add(action);
                    }
                }
                // Example: links B with index 2, A with index 1 and C with no index give A, B, C.
                // Reversed, that is C, B, A, and the insert at position 0 in AddXafActionsForGroup
                // brings the menu back to A, B, C.
                if (actionsOm.Count > 0) {
                    actionsOm.Reverse();
                }
                if (actionsE.Count > 0) {
                    actionsE.Reverse();
                }
                var popupItems_OM = new List<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem>(5);
                var popupItems_E = new List<VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem>(5);
                // _popupMenuItems is reused as scratch space per group, then rebuilt in the order:
                // ObjectsManipulation, Edit, then the view, filter and master-detail toggles.
                this.AddXafActionsForGroup(actionsOm, isNested);
                // Each group's entries are copied out before the list is cleared, so the next
                // group starts with an empty list.
                popupItems_OM.AddRange(this._popupMenuItems);
                this._popupMenuItems.Clear();
                this.AddXafActionsForGroup(actionsE, isNested);
                popupItems_E.AddRange(this._popupMenuItems);
                this._popupMenuItems.Clear();
                this._popupMenuItems.AddRange(popupItems_OM);
                this._popupMenuItems.AddRange(popupItems_E);
                // The view, filter and master-detail toggles become menu entries built from their
                // buttons and run the same methods as a click on them. The first of them starts a
                // new group.
                var popupItem = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem(this.ButtonView, this.ChangeViewType);
                popupItem.BeginGroup = true;
                this._popupMenuItems.Add(popupItem);
                popupItem = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem(this.FilterCheckBoxButton, this.DoExecuteFilterCheckBoxButton);
                this._popupMenuItems.Add(popupItem);
                popupItem = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem(this.MasterDetailButton, this.DoMasterDetailButtonClick);
                this._popupMenuItems.Add(popupItem);
            }
        }

        /// <summary>
        /// In nested views, each action gets a toolbar button inserted to the left of the previous
        /// one, starting left of the view button after a separator. Buttons follow the action's
        /// Changed event for enabled state, visibility and tooltip.
        /// </summary>
        private void AddXafActionsForGroup(List<DevExpress.ExpressApp.Actions.ActionBase> actions, bool isNested) {
            if (actions.Count > 0) {
                var previousItem = this.layoutControlItem5;
                if (isNested) {
                    var firstSeparator = new DevExpress.XtraLayout.SimpleSeparator();
                    firstSeparator.Spacing = new DevExpress.XtraLayout.Utils.Padding(4, 4, 0, 0);
                    previousItem = this.LayoutGroupView.AddItem(firstSeparator, this.layoutControlItem5, DevExpress.XtraLayout.Utils.InsertType.Left);
                    previousItem.TextVisible = false;
                }
                var actionManager = VELTETOR.Enterprise.Xaf.Win.Actions.WinActionManager.GetActionManagerInstance();
                VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem? popupItem = null;
                foreach (var action in actions) {
                    if (isNested) {
                        // Example: for actions C, B, A, C lands left of the separator, B left of C
                        // and A left of B, so the toolbar reads A, B, C, separator, view button.
                        previousItem = this.LayoutGroupView.AddItem(previousItem, DevExpress.XtraLayout.Utils.InsertType.Left);
                    }
                    if (action is DevExpress.ExpressApp.Actions.SimpleAction simpleAction) {
                        popupItem = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem(simpleAction, actionManager);
                        this._popupMenuItems.Insert(0, popupItem);
                        if (isNested) {
                            var actionLayoutItem = previousItem;
                            var button = new DevExpress.XtraEditors.SimpleButton();
                            // The Tag lets Button_Click run the action and lets the tooltip
                            // handler find it.
                            button.Tag = action;
                            button.Text = action.Caption;
                            button.ImageOptions.AssignImage(action.ImageName, 16);
                            button.Click += this.Button_Click;
                            button.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
                            button.Padding = new System.Windows.Forms.Padding(0);
                            if (button.ImageOptions.HasSvgImage || button.ImageOptions.HasImage) {
                                button.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
                                // Buttons with an icon are fixed at 24 pixels wide, scaled for the
                                // screen DPI. Without an icon no width limit is set, so the
                                // caption decides the width.
                                button.MinimumSize = this.ScaleDPI.ScaleSize(new System.Drawing.Size(24, 0));
                                button.MaximumSize = this.ScaleDPI.ScaleSize(new System.Drawing.Size(24, 0));
                            }
                            previousItem.Control = button;
                            this.UpdateButtonOptions(button);
                            // The start state copies the action: disabled actions give disabled
                            // buttons, and inactive actions hide both the button and its layout
                            // item.
                            button.Enabled = action.Enabled;
                            button.Visible = action.Active;
                            previousItem.Visibility = button.Visible ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                            button.SuperTip = actionManager.EvaluateToolTip(action);
                            // The handler captures this button and layout item, so later changes
                            // to the action's Enabled or Active state update the toolbar. The
                            // tooltip is evaluated again each time.
                            action.Changed += (object? sender, DevExpress.ExpressApp.Actions.ActionChangedEventArgs e) => {
                                if (sender is DevExpress.ExpressApp.Actions.SimpleAction actionTmp) {
                                    button.Enabled = actionTmp.Enabled;
                                    button.Visible = actionTmp.Active;
                                    actionLayoutItem.Visibility = button.Visible ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                                    button.SuperTip = actionManager.EvaluateToolTip(action);
                                }
                            };
                        }
                    }
                    else if (action is DevExpress.ExpressApp.Actions.SingleChoiceAction singleChoiceAction) {
                        popupItem = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem(singleChoiceAction, actionManager);
                        foreach (var subItem in singleChoiceAction.Items!) {
                            // Each choice item becomes a child entry, so the context menu shows
                            // the choices as a submenu.
                            var popupItem2 = new VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core.DmsPopupMenuItem(singleChoiceAction, subItem);
                            popupItem.Items.Add(popupItem2);
                        }
                        this._popupMenuItems.Insert(0, popupItem);
                        if (isNested) {
                            var actionLayoutItem = previousItem;
                            var button = new DevExpress.XtraEditors.DropDownButton();
                            button.Tag = action;
                            button.Text = action.Caption;
                            button.ImageOptions.AssignImage(action.ImageName, 16);
                            button.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
                            button.Padding = new System.Windows.Forms.Padding(0);
                            if (button.ImageOptions.HasSvgImage || button.ImageOptions.HasImage) {
                                button.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
                                // Drop-down buttons with an icon are 45 pixels wide, scaled for
                                // DPI, and their arrow is hidden.
                                button.MinimumSize = this.ScaleDPI.ScaleSize(new System.Drawing.Size(45, 0));
                                button.MaximumSize = this.ScaleDPI.ScaleSize(new System.Drawing.Size(45, 0));
                                button.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
                                button.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
                            }
                            // The drop-down carries the action in its Tag, so Menu_ItemClick1 can
                            // execute it with the clicked choice.
                            var dropDown = new DevExpress.Utils.Menu.DXPopupMenu();
                            dropDown.Tag = action;
                            dropDown.BeforePopup += this.Menu_BeforePopup;
                            dropDown.ItemClick += this.Menu_ItemClick1;
                            foreach (var subItem in singleChoiceAction.Items!) {
                                var menuItem = new DevExpress.Utils.Menu.DXMenuItem(subItem.Caption);
                                menuItem.Tag = subItem;
                                menuItem.BeginGroup = subItem.BeginGroup;
                                menuItem.Enabled = subItem.Enabled;
                                // The first visibility follows the whole action. Menu_BeforePopup
                                // replaces it with each item's own state when the menu opens.
                                menuItem.Visible = action.Active;
                                menuItem.ImageOptions.AssignSmallImage(subItem.ImageName);
                                dropDown.Items.Add(menuItem);
                            }
                            button.DropDownControl = dropDown;
                            previousItem.Control = button;
                            this.UpdateButtonOptions(button);
                            button.Enabled = action.Enabled;
                            button.Visible = action.Active;
                            action.Changed += (object? sender, DevExpress.ExpressApp.Actions.ActionChangedEventArgs e) => {
                                if (sender is DevExpress.ExpressApp.Actions.ActionBase actionTmp) {
                                    button.Enabled = actionTmp.Enabled;
                                    button.Visible = actionTmp.Active;
                                    actionLayoutItem.Visibility = button.Visible ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                                    button.SuperTip = actionManager.EvaluateToolTip(action);
                                }
                            };
                            previousItem.Visibility = button.Visible ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                            button.SuperTip = actionManager.EvaluateToolTip(action);
                        }
                    }
                    if (isNested) {
                        // style
                        previousItem.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
                        previousItem.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
                        previousItem.TextVisible = false;
                        previousItem.Padding = new DevExpress.XtraLayout.Utils.Padding(1);
                        previousItem.Spacing = new DevExpress.XtraLayout.Utils.Padding(0);
                    }
                }
                // popupItem is the last one inserted, which ends up first after the insert-at-0,
                // so it starts a menu group that is separated from the previous group.
                if (popupItem != null) {
                    popupItem.BeginGroup = true;
                }
            }
        }

        /// <summary>
        /// Executes the SimpleAction that AddXafActionsForGroup stored in the button's Tag.
        /// </summary>
        private void Button_Click(object? sender, EventArgs e) {
            (((sender as DevExpress.XtraEditors.SimpleButton)!).Tag as DevExpress.ExpressApp.Actions.SimpleAction)!.DoExecute();
        }

        /// <summary>
        /// Executes the drop-down's SingleChoiceAction with the ChoiceActionItem from the clicked
        /// menu item's Tag.
        /// </summary>
        private void Menu_ItemClick1(object? sender, DevExpress.Utils.Menu.DXMenuItemEventArgs e) {
            (((sender as DevExpress.Utils.Menu.DXPopupMenu)!).Tag as DevExpress.ExpressApp.Actions.SingleChoiceAction)!.DoExecute(e.Item.Tag as DevExpress.ExpressApp.Actions.ChoiceActionItem);
        }

        /// <summary>
        /// Choice item state is refreshed each time the menu opens, because the items were captured
        /// when the menu was built.
        /// </summary>
        private void Menu_BeforePopup(object? sender, EventArgs e) {
            var menu = sender as DevExpress.Utils.Menu.DXPopupMenu;
            // The items are copied with ToArray before their state is changed.
            foreach (var item in menu!.Items.OfType<DevExpress.Utils.Menu.DXMenuItem>().ToArray()) {
                if (item.Tag is DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem) {
                    item.Enabled = choiceActionItem.Enabled;
                    item.Visible = choiceActionItem.Active;
                }
            }
        }

        /// <summary>
        /// Returns null in grid mode. Only the explorer view's focus is reported here.
        /// </summary>
        public object? GetFocusedObject() {
            if (this.ViewType == DmsViewType.Thumbnails) {
                // Returns the explorer's focused row object as it is, with no type filtering.
                return this.WinExplorerView!.GetFocusedRow();
            }
            return null;
        }

        /// <summary>
        /// The flag is stored so that views created later also start in single-selection mode.
        /// </summary>
        public void SetSingleSelection() {
            this.IsSingleSelection = true;
            if (this.WinExplorerView != null) {
                this.WinExplorerView.OptionsSelection.MultiSelect = false;
            }
            if (this.GridView != null) {
                this.GridView.OptionsSelection.MultiSelect = false;
            }
        }

        /// <summary>
        /// Builds an HTML-enabled super tooltip with a 16 by 16 title icon. When no text is given,
        /// the title is repeated as the body.
        /// </summary>
        private DevExpress.Utils.SuperToolTip CreateTooltip(DevExpress.Utils.Svg.SvgImage image, string title, string? text = null) {
            var setupArgs = new DevExpress.Utils.SuperToolTipSetupArgs();
            setupArgs.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            setupArgs.Title.ImageOptions.SvgImage = image;
            setupArgs.Title.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            setupArgs.Title.Text = title;
            setupArgs.Contents.Text = text ?? title;
            var superTip = new DevExpress.Utils.SuperToolTip();
            superTip.Setup(setupArgs);
            return superTip;
        }

        /// <summary>
        /// Disposes the designer's component container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The toolbar group sits at the top with height 25, the filter
        /// group below it with height 28, and the placeholder fills the rest, where InitGridControl
        /// later adds the grid.
        /// </summary>
        private void InitializeComponent() {
            this.LayoutControl = new DevExpress.XtraLayout.LayoutControl();
            this.MasterDetailButton = new DevExpress.XtraEditors.SimpleButton();
            this.DataSourceButton = new DevExpress.XtraEditors.DropDownButton();
            this.ColumnsDropDownButton = new DevExpress.XtraEditors.DropDownButton();
            this.FilterCheckBoxButton = new DevExpress.XtraEditors.CheckButton();
            this.dropDownButton1 = new DevExpress.XtraEditors.DropDownButton();
            this.GroupComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.DocumentTypeLookupEdit = new DevExpress.XtraEditors.SearchLookUpEdit();
            this.searchLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.FileTypeComboBoxEdit = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.ButtonView = new DevExpress.XtraEditors.SimpleButton();
            this.searchControl1 = new DevExpress.XtraEditors.SearchControl();
            this.TagLookupEdit = new VELTETOR.Enterprise.Xaf.Win.Editors.TokenEditor.ElrivioTokenEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.LayoutGroupFilter = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.SimpleSplitterFilterGroup = new DevExpress.XtraLayout.SimpleSeparator();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.EmptySpaceItemPlaceHolder = new DevExpress.XtraLayout.EmptySpaceItem();
            this.LayoutGroupView = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.LayoutControlItemColumnsChooser = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.LayoutControlItemDataSource = new DevExpress.XtraLayout.LayoutControlItem();
            this.MasterDetailLayoutItem = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutControl)).BeginInit();
            this.LayoutControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GroupComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DocumentTypeLookupEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchLookUpEdit1View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FileTypeComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchControl1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TagLookupEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutGroupFilter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimpleSplitterFilterGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmptySpaceItemPlaceHolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutGroupView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutControlItemColumnsChooser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutControlItemDataSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MasterDetailLayoutItem)).BeginInit();
            this.SuspendLayout();
            //
            // LayoutControl
            //
            this.LayoutControl.Controls.Add(this.MasterDetailButton);
            this.LayoutControl.Controls.Add(this.DataSourceButton);
            this.LayoutControl.Controls.Add(this.ColumnsDropDownButton);
            this.LayoutControl.Controls.Add(this.FilterCheckBoxButton);
            this.LayoutControl.Controls.Add(this.dropDownButton1);
            this.LayoutControl.Controls.Add(this.GroupComboBoxEdit);
            this.LayoutControl.Controls.Add(this.DocumentTypeLookupEdit);
            this.LayoutControl.Controls.Add(this.FileTypeComboBoxEdit);
            this.LayoutControl.Controls.Add(this.ButtonView);
            this.LayoutControl.Controls.Add(this.searchControl1);
            this.LayoutControl.Controls.Add(this.TagLookupEdit);
            this.LayoutControl.Dock = DockStyle.Fill;
            this.LayoutControl.Location = new Point(0, 0);
            this.LayoutControl.Margin = new Padding(0);
            this.LayoutControl.Name = "LayoutControl";
            this.LayoutControl.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(532, 601, 650, 400);
            this.LayoutControl.Root = Root;
            this.LayoutControl.Size = new Size(851, 513);
            this.LayoutControl.TabIndex = 0;
            this.LayoutControl.Text = "layoutControl1";
            //
            // MasterDetailButton
            //
            this.MasterDetailButton.Location = new Point(63, 2);
            this.MasterDetailButton.Margin = new Padding(0);
            this.MasterDetailButton.Name = "MasterDetailButton";
            this.MasterDetailButton.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.MasterDetailButton.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.MasterDetailButton.Size = new Size(31, 22);
            this.MasterDetailButton.StyleController = LayoutControl;
            this.MasterDetailButton.TabIndex = 15;
            this.MasterDetailButton.Text = "Master Detail";
            //
            // DataSourceButton
            //
            this.DataSourceButton.Location = new Point(378, 3);
            this.DataSourceButton.Margin = new Padding(0);
            this.DataSourceButton.MinimumSize = new Size(111, 0);
            this.DataSourceButton.Name = "DataSourceButton";
            this.DataSourceButton.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.DataSourceButton.Size = new Size(111, 20);
            this.DataSourceButton.StyleController = LayoutControl;
            this.DataSourceButton.TabIndex = 14;
            this.DataSourceButton.Text = "dropDownButton2";
            //
            // ColumnsDropDownButton
            //
            this.ColumnsDropDownButton.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.ColumnsDropDownButton.Location = new Point(94, 2);
            this.ColumnsDropDownButton.Margin = new Padding(0);
            this.ColumnsDropDownButton.Name = "ColumnsDropDownButton";
            this.ColumnsDropDownButton.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.ColumnsDropDownButton.Size = new Size(55, 22);
            this.ColumnsDropDownButton.StyleController = LayoutControl;
            this.ColumnsDropDownButton.TabIndex = 13;
            this.ColumnsDropDownButton.Text = "Columns";
            //
            // FilterCheckBoxButton
            //
            this.FilterCheckBoxButton.Location = new Point(32, 2);
            this.FilterCheckBoxButton.Margin = new Padding(0);
            this.FilterCheckBoxButton.Name = "FilterCheckBoxButton";
            this.FilterCheckBoxButton.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.FilterCheckBoxButton.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.FilterCheckBoxButton.Size = new Size(31, 22);
            this.FilterCheckBoxButton.StyleController = LayoutControl;
            this.FilterCheckBoxButton.TabIndex = 12;
            this.FilterCheckBoxButton.Text = "Filter";
            //
            // dropDownButton1
            //
            this.dropDownButton1.Location = new Point(150, 4);
            this.dropDownButton1.Margin = new Padding(0);
            this.dropDownButton1.Name = "dropDownButton1";
            this.dropDownButton1.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.dropDownButton1.Size = new Size(105, 18);
            this.dropDownButton1.StyleController = LayoutControl;
            this.dropDownButton1.TabIndex = 10;
            this.dropDownButton1.Text = "button";
            //
            // GroupComboBoxEdit
            //
            this.GroupComboBoxEdit.Location = new Point(255, 3);
            this.GroupComboBoxEdit.Margin = new Padding(0);
            this.GroupComboBoxEdit.MinimumSize = new Size(115, 0);
            this.GroupComboBoxEdit.Name = "GroupComboBoxEdit";
            this.GroupComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.GroupComboBoxEdit.Properties.NullValuePrompt = "Group by";
            this.GroupComboBoxEdit.Size = new Size(118, 20);
            this.GroupComboBoxEdit.StyleController = LayoutControl;
            this.GroupComboBoxEdit.TabIndex = 9;
            //
            // DocumentTypeLookupEdit
            //
            this.DocumentTypeLookupEdit.Location = new Point(238, 29);
            this.DocumentTypeLookupEdit.MaximumSize = new Size(110, 0);
            this.DocumentTypeLookupEdit.MinimumSize = new Size(110, 0);
            this.DocumentTypeLookupEdit.Name = "DocumentTypeLookupEdit";
            this.DocumentTypeLookupEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.DocumentTypeLookupEdit.Properties.NullText = "";
            this.DocumentTypeLookupEdit.Properties.NullValuePrompt = "Document Type";
            this.DocumentTypeLookupEdit.Properties.PopupView = this.searchLookUpEdit1View;
            this.DocumentTypeLookupEdit.Size = new Size(110, 20);
            this.DocumentTypeLookupEdit.StyleController = LayoutControl;
            this.DocumentTypeLookupEdit.TabIndex = 6;
            //
            // searchLookUpEdit1View
            //
            this.searchLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
            this.searchLookUpEdit1View.Name = "searchLookUpEdit1View";
            this.searchLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.searchLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            //
            // FileTypeComboBoxEdit
            //
            this.FileTypeComboBoxEdit.Location = new Point(352, 29);
            this.FileTypeComboBoxEdit.MaximumSize = new Size(110, 0);
            this.FileTypeComboBoxEdit.MinimumSize = new Size(110, 0);
            this.FileTypeComboBoxEdit.Name = "FileTypeComboBoxEdit";
            this.FileTypeComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FileTypeComboBoxEdit.Properties.NullValuePrompt = "File Type";
            this.FileTypeComboBoxEdit.Size = new Size(110, 20);
            this.FileTypeComboBoxEdit.StyleController = LayoutControl;
            this.FileTypeComboBoxEdit.TabIndex = 5;
            //
            // ButtonView
            //
            this.ButtonView.AllowFocus = false;
            this.ButtonView.Location = new Point(3, 2);
            this.ButtonView.Margin = new Padding(0);
            this.ButtonView.Name = "ButtonView";
            this.ButtonView.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.ButtonView.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ButtonView.Size = new Size(29, 22);
            this.ButtonView.StyleController = LayoutControl;
            this.ButtonView.TabIndex = 0;
            this.ButtonView.Text = "View";
            //
            // searchControl1
            //
            this.searchControl1.Location = new Point(4, 29);
            this.searchControl1.MaximumSize = new Size(230, 0);
            this.searchControl1.MinimumSize = new Size(210, 0);
            this.searchControl1.Name = "searchControl1";
            this.searchControl1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Repository.ClearButton(),
            new DevExpress.XtraEditors.Repository.SearchButton()});
            this.searchControl1.Size = new Size(230, 20);
            this.searchControl1.StyleController = LayoutControl;
            this.searchControl1.TabIndex = 2;
            //
            // TagLookupEdit
            //
            this.TagLookupEdit.EnableDigits = true;
            this.TagLookupEdit.EnableLetters = true;
            this.TagLookupEdit.Location = new Point(466, 29);
            this.TagLookupEdit.MaximumSize = new Size(200, 0);
            this.TagLookupEdit.MinimumSize = new Size(200, 0);
            this.TagLookupEdit.Name = "TagLookupEdit";
            this.TagLookupEdit.Properties.Separators.AddRange(new string[] {
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            " ",
            "\u0020",
            " ",
            " ",
            ","});
            this.TagLookupEdit.Size = new Size(200, 20);
            this.TagLookupEdit.StyleController = LayoutControl;
            this.TagLookupEdit.TabIndex = 7;
            this.TagLookupEdit.UseLowerCaseLetters = true;
            //
            // Root
            //
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.LayoutGroupFilter,
            this.EmptySpaceItemPlaceHolder,
            this.LayoutGroupView});
            this.Root.Name = "Root";
            this.Root.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.Root.Size = new Size(851, 513);
            this.Root.TextVisible = false;
            //
            // LayoutGroupFilter
            //
            this.LayoutGroupFilter.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.LayoutGroupFilter.GroupBordersVisible = false;
            this.LayoutGroupFilter.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.LayoutGroupFilter.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem6,
            this.layoutControlItem1,
            this.SimpleSplitterFilterGroup,
            this.layoutControlItem7});
            this.LayoutGroupFilter.Location = new Point(0, 25);
            this.LayoutGroupFilter.Name = "LayoutGroupFilter";
            this.LayoutGroupFilter.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 0, 2);
            this.LayoutGroupFilter.Size = new Size(851, 28);
            this.LayoutGroupFilter.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.LayoutGroupFilter.TextVisible = false;
            //
            // layoutControlItem2
            //
            this.layoutControlItem2.Control = this.FileTypeComboBoxEdit;
            this.layoutControlItem2.Location = new Point(348, 2);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new Size(114, 24);
            this.layoutControlItem2.TextVisible = false;
            //
            // layoutControlItem6
            //
            this.layoutControlItem6.Control = this.DocumentTypeLookupEdit;
            this.layoutControlItem6.Location = new Point(234, 2);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new Size(114, 24);
            this.layoutControlItem6.TextVisible = false;
            //
            // layoutControlItem1
            //
            this.layoutControlItem1.Control = this.searchControl1;
            this.layoutControlItem1.Location = new Point(0, 2);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new Size(234, 24);
            this.layoutControlItem1.TextVisible = false;
            //
            // SimpleSplitterFilterGroup
            //
            this.SimpleSplitterFilterGroup.Location = new Point(0, 0);
            this.SimpleSplitterFilterGroup.Name = "SimpleSplitterFilterGroup";
            this.SimpleSplitterFilterGroup.Size = new Size(847, 2);
            this.SimpleSplitterFilterGroup.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 1);
            //
            // layoutControlItem7
            //
            this.layoutControlItem7.Control = this.TagLookupEdit;
            this.layoutControlItem7.Location = new Point(462, 2);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Size = new Size(385, 24);
            this.layoutControlItem7.TextVisible = false;
            //
            // EmptySpaceItemPlaceHolder
            //
            this.EmptySpaceItemPlaceHolder.Location = new Point(0, 53);
            this.EmptySpaceItemPlaceHolder.Name = "EmptySpaceItemPlaceHolder";
            this.EmptySpaceItemPlaceHolder.Size = new Size(851, 460);
            //
            // LayoutGroupView
            //
            this.LayoutGroupView.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.LayoutGroupView.GroupBordersVisible = false;
            this.LayoutGroupView.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            this.LayoutGroupView.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem3,
            this.layoutControlItem5,
            this.layoutControlItem3,
            this.simpleSeparator1,
            this.layoutControlItem8,
            this.LayoutControlItemColumnsChooser,
            this.layoutControlItem4,
            this.LayoutControlItemDataSource,
            this.MasterDetailLayoutItem});
            this.LayoutGroupView.Location = new Point(0, 0);
            this.LayoutGroupView.Name = "LayoutGroupView";
            this.LayoutGroupView.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 0, 0);
            this.LayoutGroupView.Size = new Size(851, 25);
            this.LayoutGroupView.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 1, 0);
            this.LayoutGroupView.TextVisible = false;
            //
            // emptySpaceItem3
            //
            this.emptySpaceItem3.Location = new Point(488, 0);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.emptySpaceItem3.Size = new Size(357, 24);
            //
            // layoutControlItem5
            //
            this.layoutControlItem5.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.layoutControlItem5.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.layoutControlItem5.Control = this.ButtonView;
            this.layoutControlItem5.Location = new Point(0, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItem5.Size = new Size(29, 24);
            this.layoutControlItem5.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSizeInLayoutControl;
            this.layoutControlItem5.TextToControlDistance = 0;
            this.layoutControlItem5.TextVisible = false;
            //
            // layoutControlItem3
            //
            this.layoutControlItem3.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.layoutControlItem3.Control = this.GroupComboBoxEdit;
            this.layoutControlItem3.Location = new Point(252, 0);
            this.layoutControlItem3.MaxSize = new Size(118, 20);
            this.layoutControlItem3.MinSize = new Size(118, 20);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItem3.Size = new Size(118, 24);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.TextVisible = false;
            //
            // simpleSeparator1
            //
            this.simpleSeparator1.Location = new Point(146, 0);
            this.simpleSeparator1.Name = "simpleSeparator1";
            this.simpleSeparator1.Size = new Size(1, 24);
            //
            // layoutControlItem8
            //
            this.layoutControlItem8.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.layoutControlItem8.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.layoutControlItem8.Control = this.FilterCheckBoxButton;
            this.layoutControlItem8.Location = new Point(29, 0);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItem8.Size = new Size(31, 24);
            this.layoutControlItem8.TextVisible = false;
            //
            // LayoutControlItemColumnsChooser
            //
            this.LayoutControlItemColumnsChooser.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.LayoutControlItemColumnsChooser.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.LayoutControlItemColumnsChooser.Control = this.ColumnsDropDownButton;
            this.LayoutControlItemColumnsChooser.Location = new Point(91, 0);
            this.LayoutControlItemColumnsChooser.MaxSize = new Size(55, 0);
            this.LayoutControlItemColumnsChooser.MinSize = new Size(55, 1);
            this.LayoutControlItemColumnsChooser.Name = "LayoutControlItemColumnsChooser";
            this.LayoutControlItemColumnsChooser.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.LayoutControlItemColumnsChooser.Size = new Size(55, 24);
            this.LayoutControlItemColumnsChooser.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.LayoutControlItemColumnsChooser.TextVisible = false;
            //
            // layoutControlItem4
            //
            this.layoutControlItem4.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.layoutControlItem4.Control = this.dropDownButton1;
            this.layoutControlItem4.Location = new Point(147, 0);
            this.layoutControlItem4.MaxSize = new Size(105, 18);
            this.layoutControlItem4.MinSize = new Size(105, 18);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItem4.Size = new Size(105, 24);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextVisible = false;
            //
            // LayoutControlItemDataSource
            //
            this.LayoutControlItemDataSource.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.LayoutControlItemDataSource.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.LayoutControlItemDataSource.Control = this.DataSourceButton;
            this.LayoutControlItemDataSource.Location = new Point(370, 0);
            this.LayoutControlItemDataSource.MaxSize = new Size(118, 0);
            this.LayoutControlItemDataSource.MinSize = new Size(118, 20);
            this.LayoutControlItemDataSource.Name = "LayoutControlItemDataSource";
            this.LayoutControlItemDataSource.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 2, 2, 2);
            this.LayoutControlItemDataSource.Size = new Size(118, 24);
            this.LayoutControlItemDataSource.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.LayoutControlItemDataSource.TextVisible = false;
            //
            // MasterDetailLayoutItem
            //
            this.MasterDetailLayoutItem.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.MasterDetailLayoutItem.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.MasterDetailLayoutItem.Control = this.MasterDetailButton;
            this.MasterDetailLayoutItem.Location = new Point(60, 0);
            this.MasterDetailLayoutItem.MaxSize = new Size(31, 24);
            this.MasterDetailLayoutItem.MinSize = new Size(31, 24);
            this.MasterDetailLayoutItem.Name = "MasterDetailLayoutItem";
            this.MasterDetailLayoutItem.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.MasterDetailLayoutItem.Size = new Size(31, 24);
            this.MasterDetailLayoutItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.MasterDetailLayoutItem.TextVisible = false;
            //
            // DmsListViewControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.LayoutControl);
            this.Margin = new Padding(0);
            this.Name = "DmsListViewControl";
            this.Size = new Size(851, 513);
            ((System.ComponentModel.ISupportInitialize)(this.LayoutControl)).EndInit();
            this.LayoutControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GroupComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DocumentTypeLookupEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchLookUpEdit1View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FileTypeComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchControl1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TagLookupEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutGroupFilter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimpleSplitterFilterGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmptySpaceItemPlaceHolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutGroupView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutControlItemColumnsChooser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LayoutControlItemDataSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MasterDetailLayoutItem)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
