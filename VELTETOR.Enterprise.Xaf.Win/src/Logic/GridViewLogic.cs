/*
 * Adds behaviour to non-banded grid list views: it wires grid and grid control events in
 * OnViewControlsCreated, applies defaults and application model settings, and removes its handlers
 * in OnDeactivated. Mouse, key and focus handlers share per-view state, namely the last clicked
 * cell, the ShowEditor decision and the up/down flags, which together decide whether a click opens
 * an inline editor and when focus may jump to the first data row. The Excel filter popup handlers
 * work as a round trip: popup data is rebuilt, stored criteria are parsed back into popup values,
 * and checked values become criteria, using pipe-wrapped tags and shared workflow status metadata.
 * Column context menus get extra items that write to the list view model, some in a language
 * chosen in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Filtering.Internal;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Customization;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Filtering.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PopupMenuShowingEventArgs = DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs;
using DevExpress.XtraGrid.Views.Grid.Customization;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.UI;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Formatting;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelListView;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.BusinessObjects;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.DoubleAsTimeSpan;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.UI;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Formatters;
using VELTETOR.Utils.Logging;
using VELTETOR.Utils.Metadata;
using System.ComponentModel;
using DevExpress.Data.Filtering.Exceptions;
using System.Windows.Forms;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Drawing.Design;
using System.Drawing;
using IOPath = System.IO.Path;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraNavBar;
using DevExpress.ExpressApp.Model;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using ListView = DevExpress.ExpressApp.ListView;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    /// <summary>
    /// An instance works for one view at a time; the fields below carry state from one grid event
    /// to the next. Only the translation cache further down is static and shared by all instances.
    /// </summary>
    public class GridViewLogic : BaseGridLikeViewLogic
    {

        /// <summary>
        /// Field name of the tags column, taken with nameof from IHasTags; every tag-specific
        /// branch in the filter handlers compares a column's field name with it.
        /// </summary>
        public const string TAGS_PROPERTY_NAME = nameof(IHasTags.TagCollection);

        /// <summary>
        /// Set once when controls are created; most handlers fetch the wrapper again through
        /// IsGridListEditor instead of reading this property.
        /// </summary>
        private IGridListWrapper GridListWrapper { get; set; }

        /// <summary>
        /// Holds information whether popupEditorMode is set to ElrivioPopupEditorMode.
        /// </summary>
        private PopupEditorMode PopupEditorMode { get; set; }

        /// <summary>
        /// Row handle and field name of the last cell the mouse hit inside a row. Mouse down
        /// compares each new hit with it to tell a second click from a first, ShowingEditor reads
        /// the row from its key, and arrow-key focus changes update only its key. Its default is
        /// row 0 with a null field name.
        /// </summary>
        private KeyValuePair<int, string> LastCellFocused;
        /// <summary>
        /// True only while FocusedRowChanged is moving focus itself; the nested FocusedRowChanged
        /// that this move raises sees the flag and returns at once.
        /// </summary>
        private bool _focusingFirstDataRow = false;

        /// <summary>
        /// Set on mouse down and cleared on mouse up; while it or _isKeyDown is true, a focus
        /// change counts as user-driven and does not trigger the jump to the first data row.
        /// </summary>
        private bool _isMouseDown = false;
        private bool _isKeyDown = false;

        /// <summary>
        /// Index of the new item row image in the indicator image collection. Null means no lookup
        /// has run since the controls were created; -1 means a lookup ran without adding an image.
        /// </summary>
        private int? NewItemRowImageIndex { get; set; }
        /// <summary>
        /// Set by a column chooser click on a Delayed property and cleared by the next column
        /// position change, after that change has refreshed the view.
        /// </summary>
        private bool IsDisplayedDelayedPropertyByCustomizationForm = false;

        public GridViewLogic() : base() { }

        /// <summary>
        /// True only when the base check passes and the holder's tag names the GridView list
        /// editor; a null tag gives false.
        /// </summary>
        public override bool IsRelevant(ViewHolder viewHolder)
        {
            if (base.IsRelevant(viewHolder) && viewHolder.Tag != null && viewHolder.Tag.ListEditorType == KnownListEditorType.GridView)
            {
                return true;
            }
            return false;
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // The image cache is cleared for every new set of controls, so the indicator image is
            // looked up again for the new grid.
            this.NewItemRowImageIndex = null;

            IGridListWrapper wrapper;
            // Banded grid views are left untouched by this logic.
            if (this.IsGridListEditor(out wrapper) == true && (wrapper.GridView is XafBandedGridView) == false)
            {
                this.GridListWrapper = wrapper;
                // The model is used right after the as cast without a null check, so list views
                // that reach this branch must have an IElrivioModelListViewWin model.
                IElrivioModelListViewWin elrivioModel = wrapper.ListView.Model as IElrivioModelListViewWin;
                this.PopupEditorMode = elrivioModel.PopupEditorMode;

                // Fixed defaults come first, then tag column options, model-driven options and
                // summary formatters; each step sets different grid options, so none overwrites
                // another.
                UpdateGridViewOptionsAndBehaviour(wrapper);
                UpdateTagColumn(wrapper.GridView);
                UpdateGridByApplicationModel(wrapper);
                HandleGridSummariesOnViewControlsCreated(wrapper);

                // A column move, including a drop from the chooser, triggers the server-mode find
                // column update and any pending delayed-property refresh.
                wrapper.GridView.ColumnPositionChanged += GridView_ColumnPositionChanged;

                // Both the menu event and the chooser event go to methods that pass the list
                // view's model on.
                wrapper.GridView.PopupMenuShowing += gridView_PopupMenuShowing;
                wrapper.GridView.ShowCustomizationForm += gridView_ShowCustomizationForm;

                // Custom drawing covers the empty-grid hint text and the new item row indicator
                // image.
                wrapper.GridView.CustomDrawEmptyForeground += GridView_CustomDrawEmptyForeground;
                wrapper.GridView.CustomDrawRowIndicator += GridView_CustomDrawRowIndicator;

                // The mouse and key up/down handlers keep the flags that FocusedRowChanged reads
                // to tell user input from programmatic focus changes.
                wrapper.GridView.MouseUp += GridView_MouseUp;


                wrapper.GridView.MouseDown += gridView_MouseDown;

                wrapper.GridView.FocusedRowChanged += GridView_FocusedRowChanged;

                wrapper.GridView.KeyDown += GridView_KeyDown; ;

                wrapper.GridView.KeyUp += GridView_KeyUp;

                // ShowingEditor makes the final decision on inline editing, using the ShowEditor
                // value that mouse down has just set.
                wrapper.GridView.ShowingEditor += GridView_ShowingEditor;

                // The Excel filter popup round trip: ParseFilterCriteria and FilterPopupExcelData
                // shape what the popup shows, ShowFilterPopupExcel picks its tabs,
                // QueryFilterCriteria turns checked values back into criteria, and
                // CustomizeTemplate re-checks tag items.
                wrapper.GridView.FilterPopupExcelParseFilterCriteria += GridView_FilterPopupExcelParseFilterCriteria;
                wrapper.GridView.FilterPopupExcelData += GridView_FilterPopupExcelData;

                wrapper.GridView.ShowFilterPopupExcel += GridView_ShowFilterPopupExcel;
                wrapper.GridView.FilterPopupExcelQueryFilterCriteria += GridView_FilterPopupExcelQueryFilterCriteria;
                wrapper.GridView.FilterPopupExcelCustomizeTemplate += GridView_FilterPopupExcelCustomizeTemplate;

                // Both cell edit events give date editors to columns whose display format is "d".
                wrapper.GridView.CustomRowCellEdit += GridView_CustomRowCellEdit;
                wrapper.GridView.CustomRowCellEditForEditing += GridView_CustomRowCellEditForEditing;

                // The Ctrl+Shift+F shortcut is caught on the grid control, not on the view.
                wrapper.GridControl.ProcessGridKey += GridControl_ProcessGridKey;
                wrapper.GridView.RowCellClick += GridView_RowCellClick;

                // This second ShowCustomizationForm handler, together with the hide handler,
                // attaches and detaches the chooser list mouse-up that watches for Delayed
                // properties.
                wrapper.GridView.ShowCustomizationForm += GridView_ShowCustomizationFormAndRefreshIfDelayedPropertyDisplayed;
                wrapper.GridView.HideCustomizationForm += GridView_HideCustomizationForm;

                // The focused column from the model is only passed on for the ElrivioGridListEditor.
                if (string.IsNullOrWhiteSpace(elrivioModel.FocusedCoulmn) == false && wrapper.GridListEditor is ElrivioGridListEditor elrivioGridlist)
                {
                    // The initial focused column is passed on only when the model names one.
                    elrivioGridlist.InitFocusedColumn = elrivioModel.FocusedCoulmn;
                }
            }
        }

        private void GridView_KeyUp(object sender, KeyEventArgs e)
        {
            // Clearing the flag on key up lets later focus changes made without input jump to the
            // first data row again.
            _isKeyDown = false;
        }

        private void GridView_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the flag on mouse up lets later focus changes made without input jump to
            // the first data row again.
            _isMouseDown = false;
        }

        protected override void OnDeactivated()
        {
            // The wrapper is fetched again here, and handlers are removed from the grid and grid
            // control it holds now.
            if (this.IsGridListEditor(out IGridListWrapper wrapper) == true)
            {
                GridView grid = wrapper.GridView;
                var gridControl = wrapper.GridControl;
                if (grid != null)
                {
                    // An open column chooser is closed first, so it does not stay on screen after
                    // the view is deactivated.
                    if (grid.CustomizationForm != null)
                    {
                        grid.CustomizationForm.Close();
                    }

                    grid.ColumnPositionChanged -= GridView_ColumnPositionChanged;
                    grid.PopupMenuShowing -= gridView_PopupMenuShowing;
                    grid.ShowCustomizationForm -= gridView_ShowCustomizationForm;

                    grid.CustomDrawEmptyForeground -= GridView_CustomDrawEmptyForeground;
                    grid.CustomDrawRowIndicator -= GridView_CustomDrawRowIndicator;

                    grid.MouseUp -= GridView_MouseUp;
                    grid.MouseDown -= gridView_MouseDown;
                    grid.FocusedRowChanged -= GridView_FocusedRowChanged;
                    grid.KeyDown -= GridView_KeyDown;

                    grid.ShowingEditor -= GridView_ShowingEditor;

                    grid.FilterPopupExcelData -= GridView_FilterPopupExcelData;

                    grid.ShowFilterPopupExcel -= GridView_ShowFilterPopupExcel;
                    grid.FilterPopupExcelQueryFilterCriteria -= GridView_FilterPopupExcelQueryFilterCriteria;
                    grid.FilterPopupExcelCustomizeTemplate -= GridView_FilterPopupExcelCustomizeTemplate;

                    grid.CustomRowCellEdit -= GridView_CustomRowCellEdit;
                    grid.CustomRowCellEditForEditing -= GridView_CustomRowCellEditForEditing;

                    grid.RowCellClick -= GridView_RowCellClick;

                    grid.ShowCustomizationForm -= GridView_ShowCustomizationFormAndRefreshIfDelayedPropertyDisplayed;
                    grid.HideCustomizationForm -= GridView_HideCustomizationForm;
                    // The summary collection handler is removed from each column separately.
                    this.HandleGridSummariesOnDeactivated(grid);
                }
                if (gridControl != null)
                {
                    // The key handler sits on the grid control, so it is removed from the control
                    // only when one exists.
                    gridControl.ProcessGridKey -= GridControl_ProcessGridKey;
                }
            }
			// Base deactivation runs last, once this logic's handlers are detached.
			base.OnDeactivated();
        }

        /// <summary>
        /// Sets fixed defaults: localized new item row text, editors opening on mouse down (whether
        /// they actually open is decided in ShowingEditor), the editing navigator buttons hidden,
        /// header hints shown and the find panel disabled.
        /// </summary>
        private void UpdateGridViewOptionsAndBehaviour(IGridListWrapper wrapper)
        {
            //Nadpis pro 'Nový záznam' tooltip
            wrapper.GridView.NewItemRowText = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_OnViewControlsCreated_NewItemRowTest;

            //Behaviour
            wrapper.GridView.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;

            //EmbeddedNavigator
            wrapper.GridControl.EmbeddedNavigator.Buttons.Append.Visible = false;
            // Together with Append above, every editing button of the embedded navigator is
            // hidden, leaving only navigation.
            wrapper.GridControl.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            wrapper.GridControl.EmbeddedNavigator.Buttons.Edit.Visible = false;
            wrapper.GridControl.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            wrapper.GridControl.EmbeddedNavigator.Buttons.Remove.Visible = false;

            //OptionsHint
            wrapper.GridView.OptionsHint.ShowColumnHeaderHints = true;

            //OptionsFind
            wrapper.GridView.OptionsFind.AllowFindPanel = false;
        }

        /// <summary>
        /// Sets up the tags column, when the view has one, for filtering by display text with a
        /// Contains auto filter; checking items in its popups does not apply the filter until the
        /// user confirms.
        /// </summary>
        private void UpdateTagColumn(DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            // Columns are looked up by field name; a view without the tags column gets null and is
            // left as it is.
            GridColumn tagsColumn = gridView.Columns[TAGS_PROPERTY_NAME];
            if (tagsColumn != null)
            {
                tagsColumn.OptionsFilter.ImmediateUpdatePopupDateFilterOnCheck = DefaultBoolean.False;
                tagsColumn.OptionsFilter.ImmediateUpdatePopupExcelFilter = DefaultBoolean.False;
                tagsColumn.OptionsFilter.ImmediateUpdatePopupDateFilterOnCheck = DefaultBoolean.False;
                tagsColumn.FilterMode = ColumnFilterMode.DisplayText;
                tagsColumn.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
            }
        }



        private void UpdateGridByApplicationModel(IGridListWrapper wrapper)
        {
            // A locked-columns model turns quick hide, grouping and column moving off together; an
            // unlocked one turns all three back on.
            IModelListViewColumnsLocked columnLocked = wrapper.ListView.Model as IModelListViewColumnsLocked;
            if (columnLocked != null)
            {
                wrapper.GridView.OptionsCustomization.AllowQuickHideColumns = !columnLocked.AreColumnsLocked;
                wrapper.GridView.OptionsCustomization.AllowGroup = !columnLocked.AreColumnsLocked;
                wrapper.GridView.OptionsCustomization.AllowColumnMoving = !columnLocked.AreColumnsLocked;
            }

            // Preview line count and its automatic calculation follow the model only when the
            // model supports them.
            IModelListViewPreviewLineCount previewModel = wrapper.ListView.Model as IModelListViewPreviewLineCount;
            if (previewModel != null)
            {
                wrapper.GridView.PreviewLineCount = previewModel.PreviewLineCount;
                wrapper.GridView.OptionsView.AutoCalcPreviewLineCount = previewModel.AutoCalcPreviewLineCount;
            }

            
            // Focused row highlighting and the embedded navigator follow the Elrivio model flags.
            if (this.View.Model is IElrivioModelListViewWin elrivioModel)
            {
                wrapper.GridView.OptionsSelection.EnableAppearanceFocusedRow = elrivioModel.EnableAppearanceFocusedRow;
                wrapper.GridControl.UseEmbeddedNavigator = elrivioModel.UseEmbeddedNavigator;
            }
        }

        /// <summary>
        /// Runs after a column changes position, including when it is dragged into the grid from
        /// the column chooser. In server mode the find filter columns are updated to the new
        /// layout; then a refresh left pending by a Delayed property pick is done.
        /// </summary>
        private void GridView_ColumnPositionChanged(object sender, EventArgs e)
        {
            if (this.IsGridListEditor(out IGridListWrapper wrapper) == true)
            {
                wrapper.UpdateFindFilterColumnsInServerDataAccessMode();
            }
            RefreshFrameViewIfDisplayedDelayedPropertyByCustomizationForm();
        }

        // https://www.devexpress.com/Support/Center/Question/Details/T338877
        // https://supportcenter.devexpress.com/ticket/details/t984395/xtragrid-can-the-summary-footer-display-time-spans-in-the-format-of-%D0%B4-%D1%87-%D0%BC-as-seen-in-the-elrivio2-user-interface
        private void GridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.MenuType == GridMenuType.Column)
            {
                // Remove group row category menu as it creates group row after recreating the view
                var items = ((DXSubMenuItem)e.Menu).Items.OfType<DXMenuItem>();
                foreach (var item in items)
                {
                    if ((GridStringId)(item.Tag) == GridStringId.CustomizationFormColumns)
                    {
                        item.Visible = false;
                        break;
                    }
                }
            }
            else if (e.MenuType == GridMenuType.Summary && e.HitInfo.Column != null)
            {
                // TimeSpanEdit columns have every summary item enabled so they can be summed or
                // averaged.
                if (e.HitInfo.Column.ColumnEdit.EditorTypeName == "TimeSpanEdit")
                {
                    var items = ((DXSubMenuItem)e.Menu).Items.OfType<DXMenuItem>();
                    foreach (var item in items)
                    {
                        item.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks visible rows from the top and returns the handle of the first row that is not a
        /// group row, or -1 when the view is empty or every visible row is a group row. Example: a
        /// group row at visible index 0 and data at index 1 give the data row's handle.
        /// </summary>
        private int FindFirstDataRow(ElrivioGridView gridView)
        {
            int rowCount = gridView.RowCount;
            for (int i = 0; i < rowCount; i++)
            {
                int rowHandle = gridView.GetVisibleRowHandle(i);
                if (!gridView.IsGroupRow(rowHandle))
                    return rowHandle;
            }
            return -1;
        }

        // https://www.devexpress.com/Support/Center/Question/Details/T338877
        private void HandleGridSummariesOnViewControlsCreated(IGridListWrapper wrapper)
        {
            // Runs once when controls are created and sets formatters only on columns that
            // IsColumnWithDoubleAsTimeSpan accepts; summaries on other columns keep their own
            // formats.
            foreach (GridColumn column in wrapper.GridView.Columns)
            {
                if (this.IsColumnWithDoubleAsTimeSpan(column) == true)
                {
                    // Filtering is turned off for these columns.
                    column.OptionsFilter.AllowFilter = false;

                    // Summary items added later are caught by this event and get the same
                    // formatter.
                    column.Summary.CollectionChanged += DoubleAsTimeSpanSummary_CollectionChanged;
                    foreach (GridColumnSummaryItem item in column.Summary)
                    {
                        this.UpdateGridSummaryItemForDoubleAsTimeSpan(wrapper, item);
                    }
                }
            }
        }

        /// <summary>
        /// Called for any change of a watched summary collection; the wrapper is fetched again
        /// because the event brings only the changed element. Elements that are not
        /// GridColumnSummaryItem are ignored, and items that are already formatted are skipped
        /// inside the update.
        /// </summary>
        private void DoubleAsTimeSpanSummary_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (e.Element is GridColumnSummaryItem summaryItem && this.IsGridListEditor(out IGridListWrapper wrapper) == true)
            {
                this.UpdateGridSummaryItemForDoubleAsTimeSpan(wrapper, summaryItem);
            }
        }

        private void UpdateGridSummaryItemForDoubleAsTimeSpan(IGridListWrapper wrapper, GridColumnSummaryItem summaryItem)
        {
            // Count summaries keep the default format; any other summary gets a time-span
            // formatter once. Without an editor options attribute, a 24-hour day with hour units
            // is assumed.
            if (summaryItem.SummaryType != SummaryItemType.Count && summaryItem.Format is not TimeSpanFormatProvider)
            {
                // The member is found through the wrapper's column for the summary's field;
                // without a model member, the summary keeps its current format.
                IMemberInfo memberInfo = wrapper.FindColumn(summaryItem.FieldName)?.ModelColumn?.ModelMember?.MemberInfo;
                if (memberInfo != null)
                {
                    var timeSpanEditorOptions = memberInfo.FindAttribute<TimeSpanEditorOptionsAttribute>() ?? new TimeSpanEditorOptionsAttribute(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false);

                    // A nullable member type gives a nullable converter.
                    Type columnType = memberInfo.MemberType;
                    bool isNullable = TypeUtils.IsNullable(columnType);
                    // Only the hours per day and the unit come from the options; the format passed
                    // to the converter is always the fixed "0h" text.
                    summaryItem.Format = new TimeSpanFormatProvider(new VELTETOR.Utils.Converters.TimeSpanConverter(isNullable, timeSpanEditorOptions.NumberOfHoursInOneDay, "0h", timeSpanEditorOptions.TimeSpanUnit));
                }
            }
        }
        /// <summary>
        /// Removing a handler that was never added does nothing, so every column can be visited,
        /// not only the time-span ones.
        /// </summary>
        private void HandleGridSummariesOnDeactivated(GridView gridView)
        {
            foreach (GridColumn column in gridView.Columns)
            {
                column.Summary.CollectionChanged -= DoubleAsTimeSpanSummary_CollectionChanged;
            }
        }

        /// <summary>
        /// Tests only the column's editor type; a null column or a null editor gives false.
        /// </summary>
        private bool IsColumnWithDoubleAsTimeSpan(GridColumn column) => column?.ColumnEdit is DoubleAsJiraTimeSpanEditRepositoryItem;


        #region Filtering ControllPopup
        /// <summary>
        /// For the tags column the Excel popup shows no filters tab and opens with the
        /// null-or-blank filter type.
        /// </summary>
        private void GridView_ShowFilterPopupExcel(object sender, FilterPopupExcelEventArgs e)
        {
            if (e.Column?.FieldName == TAGS_PROPERTY_NAME)
            {
                e.ShowFiltersTab = false;
                e.DefaultFilterType = CustomUIFilterType.NullOrBlankValues;
            }
        }

        /// <summary>
        /// Runs when the user applies an Excel popup filter and may replace the criteria the popup
        /// built. Tags, business model types and workflow statuses are rewritten here; other
        /// columns keep the popup's criteria.
        /// </summary>
        private void GridView_FilterPopupExcelQueryFilterCriteria(object sender, FilterPopupExcelQueryFilterCriteriaEventArgs e)
        {
            if (e.Column?.FieldName == TAGS_PROPERTY_NAME)
            {
                // The chosen tags are read from the criteria text, not from its operator tree, so
                // any criteria shape holding pipe-wrapped quoted values works.
                var critieriaString = e.FilterCriteria?.ToString();
                HashSet<string> tags = GetTagsFromFilter(critieriaString);

                // When no tag is found, the popup's own criteria stay, which also covers a choice
                // of only the no-tag item.
                if (tags.Count > 0 && this.IsListView(out var listView))
                {
                    // Each Contains check targets the column path given by the event.
                    var operand = new OperandProperty(e.Path);

                    // Outside client mode the tags keep their pipes, so the check looks for text
                    // such as "|A|" inside the stored value.
                    if (listView.Model.DataAccessMode == CollectionSourceDataAccessMode.Client)
                    {
                        // In client mode the tag value splits on '|' and exactly three parts are
                        // needed; the middle part is the bare tag. Example: "|A|" splits into "",
                        // "A", "" and gives "A". Other shapes are dropped.
                        var rawTags = tags.ToArray();
                        // The same set is refilled in place, so tags that are equal after
                        // stripping collapse into one.
                        tags.Clear();
                        foreach (var item in rawTags)
                        {
                            var parts = item.Split('|');
                            if (parts.Length == 3)
                            {
                                tags.Add(parts[1]);
                            }
                        }
                    }

                    // The chosen tags become an OR of Contains checks, so a row matches when it
                    // carries any one of them.
                    e.FilterCriteria = CriteriaOperator.Or(tags.Select(x => new FunctionOperator(FunctionOperatorType.Contains, operand, new OperandValue(x))));
                    // The "no tag" choice shows up as an IsNullOrEmpty call in the criteria text
                    // and is kept here as an extra OR branch.
                    if (critieriaString.Contains("IsNullOrEmpty"))
                    {
                        // The criteria text cannot be null here, since tags were read from it; the
                        // no-tag branch goes first in the OR.
                        e.FilterCriteria = CriteriaOperator.Or(CriteriaOperator.Parse("IsNullOrEmpty([Tags])"), e.FilterCriteria);
                    }
                }

                // For the tags column, nothing below this point runs.
                return; // Uzivatelovi se to nemusi zobrazovat
            }

            // For other columns the member info of an ElrivioGridColumn picks the conversion; a
            // plain column gives null and no branch runs.
            ElrivioMemberInfo elrivioMemberProperty = (e.Column as ElrivioGridColumn)?.MemberInfo;

            // Popup values for business model types are full-name strings, as built in
            // FilterPopupExcelData, so each chosen string is turned back into the type through
            // BusinessModelType.Get.
            if (elrivioMemberProperty?.UnderlyingMemberType == typeof(BusinessModelType))
            {
                if (e.FilterCriteria is BinaryOperator binaryOperator)
                {
                    if (binaryOperator.RightOperand is OperandValue operandValue)
                    {
                        if (operandValue.Value is string stringValue)
                        {
                            var value = BusinessModelType.Get(stringValue);
                            // A single choice becomes an Equal with the same left operand,
                            // whatever the original operator type was.
                            e.FilterCriteria = new BinaryOperator(binaryOperator.LeftOperand, new OperandValue(value), BinaryOperatorType.Equal);
                        }
                    }
                }
                else if (e.FilterCriteria is InOperator inOperator)
                {
                    // Operands that are not string values are left out of the rebuilt In list.
                    var list = new List<OperandValue>(inOperator.Operands.Count);
                    foreach (CriteriaOperator operand in inOperator.Operands)
                    {
                        if (operand is OperandValue operandValue)
                        {
                            if (operandValue.Value is string stringValue)
                            {
                                var value = BusinessModelType.Get(stringValue);
                                list.Add(new OperandValue(value));
                            }
                        }
                    }
                    // If every operand was left out, the result is an In over an empty list.
                    e.FilterCriteria = new InOperator(inOperator.LeftOperand, list);
                }
            }
            else if (elrivioMemberProperty?.UnderlyingMemberType == typeof(WorkflowStatus))
            {
                // Workflow status criteria are changed only when the event's value is a
                // CollectionValueBox of statuses, which holds the checked items.
                if (e.FilterCriteria != null)
                {
                    if (e.Value is CollectionValueBox<WorkflowStatus> collectionValueBox)
                    {
                        if (collectionValueBox.Values.Count == 1)
                        {
                            if (e.FilterCriteria is BinaryOperator binaryOperator)
                            {
                                // The single chosen status may stand for several statuses that
                                // share its name, gathered when the popup data was built; if so,
                                // the equality becomes an In over all of them.
                                if (collectionValueBox.Values.First().TryGetMetadataValue("grid_filter_statuses", out HashSet<WorkflowStatus> statuses))
                                {
                                    if (statuses.Count > 1)
                                    {
                                        // Example: a checked "Open" item whose metadata lists X1
                                        // and X2 turns Equal X1 into In (X1, X2).
                                        e.FilterCriteria = new InOperator(binaryOperator.LeftOperand, statuses.Select(x => new OperandValue(x)));
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (e.FilterCriteria is InOperator inOperator)
                            {
                                var newStatuses = new List<WorkflowStatus>(collectionValueBox.Values.Count);
                                // statusesInGrid is read only for its count, as a sign that some
                                // item stood for several statuses. Example: checked A, with
                                // metadata {A, A2}, and checked B give newStatuses A, A2, B.
                                var statusesInGrid = new List<WorkflowStatus>(collectionValueBox.Values.Count);
                                foreach (var workflowStatus in collectionValueBox.Values)
                                {
                                    if (workflowStatus.TryGetMetadataValue("grid_filter_statuses", out HashSet<WorkflowStatus> statuses) && statuses.Count > 1)
                                    {
                                        newStatuses.AddRange(statuses);
                                        statusesInGrid.AddRange(statuses);
                                    }
                                    else
                                    {
                                        newStatuses.Add(workflowStatus);
                                    }
                                }
                                // The criteria are only rebuilt when at least one chosen status
                                // stood for more than one status.
                                if (statusesInGrid.Count > 0)
                                {
                                    e.FilterCriteria = new InOperator(inOperator.LeftOperand, newStatuses.Select(x => new OperandValue(x)));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the popup opens over an existing filter. Stored BusinessModelType values are
        /// turned into their full names, the same values FilterPopupExcelData gives the popup
        /// items, so those items show as checked.
        /// </summary>
        private void GridView_FilterPopupExcelParseFilterCriteria(object sender, FilterPopupExcelParseFilterCriteriaEventArgs e)
        {
            ElrivioGridColumn elrivioColumn = e.Column as ElrivioGridColumn;
            // This check uses the model member's exact type, while the data and query handlers
            // compare UnderlyingMemberType.
            if (elrivioColumn != null && elrivioColumn.ModelColumn != null && elrivioColumn.ModelColumn.ModelMember.MemberInfo.MemberType == typeof(BusinessModelType))
            {
                if (e.FilterCriteria is BinaryOperator binaryOperator)
                {
                    if (binaryOperator.RightOperand is OperandValue operandValue)
                    {
                        if (operandValue.Value is BusinessModelType value)
                        {
                            e.SetValue(value.GetFullName());
                        }
                    }
                }
                else if (e.FilterCriteria is InOperator inOperator)
                {
                    // Operands that are not BusinessModelType values are left out of the values
                    // set on the popup.
                    List<object> list = new List<object>(inOperator.Operands.Count);
                    foreach (CriteriaOperator operand in inOperator.Operands)
                    {
                        if (operand is OperandValue operandValue)
                        {
                            if (operandValue.Value is BusinessModelType value)
                            {
                                list.Add(value.GetFullName());
                            }
                        }
                    }
                    e.SetValues(list);
                }
            }
        }

        /// <summary>
        /// Collects every piece of text between an opening "'|" and the next "|'", pipes kept.
        /// Example: "Contains([T], '|A|') Or Contains([T], '|B|')" gives "|A|" and "|B|". Null or
        /// blank text gives an empty set.
        /// </summary>
        private HashSet<string> GetTagsFromFilter(string criteria)
        {
            var set = new HashSet<string>();
            if (string.IsNullOrWhiteSpace(criteria) == false)
            {
                // Each tag in the criteria text is wrapped as '|tag|'. The substring taken keeps
                // both pipes, so "'|A|'" adds "|A|", the same form the filter popup values use.
                int pos = criteria.IndexOf("'|");
                while (pos >= 0)
                {
                    int endpos = criteria.IndexOf("|'", pos);
                    if (endpos >= 0)
                    {
                        var tag = criteria.Substring(pos + 1, endpos - pos);
                        if (string.IsNullOrWhiteSpace(tag) == false)
                        {
                            set.Add(tag);
                        }
                        // The next search starts at the closing "|'" of the tag just read, so a
                        // pipe inside that closing mark is never taken as the start of another
                        // tag.
                        pos = criteria.IndexOf("'|", endpos);
                    }
                    else
                    {
                        // An opening mark without a closing one ends the scan; any text after it
                        // is ignored.
                        pos = -1;
                    }
                }
            }
            return set;
        }




        /// <summary>
        /// The language and the translation cache are static, so all grids share one cache; it is
        /// dropped whenever a call comes with a language other than the previous call's.
        /// </summary>
        private static string LastLanguageCode = null;
        private static Dictionary<Type, Dictionary<string, string>> fullPathTranslationDictionary = null;

        /// <summary>
        /// Creates the cache on first read; clearing is done by setting the backing field to null,
        /// after which the next read starts a new empty cache.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, string>> FullPathTranslationDictionary
        {
            get
            {
                if (fullPathTranslationDictionary == null)
                {
                    fullPathTranslationDictionary = new Dictionary<Type, Dictionary<string, string>>();
                }

                return fullPathTranslationDictionary;
            }
        }

        /// <summary>
        /// Translates a dot-separated member path of type into captions for languageCode, segment
        /// by segment, joined with dots; with returnFullPath false only the last caption is
        /// returned. Segments met while type info is null are copied unchanged.
        /// </summary>
        public static string FindTranslationForFullPath(Type type, string propertyPath, string languageCode, bool returnFullPath)
        {
            // Alternating between two languages therefore rebuilds the cache on every switch.
            if (LastLanguageCode != languageCode)
            {
                fullPathTranslationDictionary = null;
                LastLanguageCode = languageCode;
            }

            // A type unknown to XafTypesInfo gives null type info, and then the whole path passes
            // through untranslated.
            ITypeInfo typeInfo = XafTypesInfo.Instance.FindTypeInfo(type);
            string restOfPath = propertyPath;
            bool firstIteration = true;

            StringBuilder builder = new StringBuilder();
            // The loop runs once per dot-separated segment: a dot found means another segment
            // follows, none means this is the last one. Example: "Customer.Address.City" runs
            // three times and walks the type info from Customer to Address.
            while (firstIteration)
            {
                int nextIndexOfDot = restOfPath.IndexOf('.');

                firstIteration = nextIndexOfDot >= 0;
                string propertyName = firstIteration ? restOfPath.Substring(0, nextIndexOfDot) : restOfPath;
                string translatedPropertyName = propertyName;

                if (typeInfo != null)
                {
                    Dictionary<string, string> dict;
                    // The cache is keyed by the current segment's owner type and then by the raw
                    // segment text, so the same member name on two types is cached twice.
                    if (FullPathTranslationDictionary.TryGetValue(typeInfo.Type, out dict))
                    {
                        string translatedName;
                        if (dict.TryGetValue(propertyName, out translatedName))
                        {
                            translatedPropertyName = translatedName;
                        }
                        else
                        {
                            // A segment may carry a type in angle brackets; the translation is
                            // then looked up on that descendant type, using only the text after
                            // '>'.
                            Type underlyingTypeIfUpCastingIsUsed = FindUnderlyingTypeIfUpcastingIsUsed(typeInfo, propertyName);
                            string upTranslatableProperty = propertyName;
                            if (underlyingTypeIfUpCastingIsUsed != typeInfo.Type)
                            {
                                int upcastingSuffixIndex = propertyName.IndexOf('>');
                                upTranslatableProperty = propertyName.Substring(upcastingSuffixIndex + 1);
                            }


                            translatedPropertyName = XpoCache.FindTranslation(underlyingTypeIfUpCastingIsUsed, upTranslatableProperty, languageCode);
                            // Each translation is cached per type info and per raw segment,
                            // angle-bracket part included, so later calls skip the lookup.
                            dict[propertyName] = translatedPropertyName;
                        }
                    }
                    else
                    {
                        // First translation for this type: looked up the same way as a cache miss
                        // above and stored in a new dictionary for the type.
                        var underlyingTypeIfUpCastingIsUsed = FindUnderlyingTypeIfUpcastingIsUsed(typeInfo, propertyName);
                        var upTranslatableProperty = propertyName;
                        if (underlyingTypeIfUpCastingIsUsed != typeInfo.Type)
                        {
                            int upcastingSuffixIndex = propertyName.IndexOf('>');
                            upTranslatableProperty = propertyName.Substring(upcastingSuffixIndex + 1);
                        }

                        translatedPropertyName = XpoCache.FindTranslation(underlyingTypeIfUpCastingIsUsed, upTranslatableProperty, languageCode);
                        dict = new Dictionary<string, string>();
                        dict[propertyName] = translatedPropertyName;
                        FullPathTranslationDictionary[typeInfo.Type] = dict;
                    }
                }

                // Example: "Customer.City" with returnFullPath true gives the Customer caption, a
                // dot, and then the City caption found on Customer's member type.
                builder.Append(translatedPropertyName);
                if (firstIteration)
                {
                    if (typeInfo != null)
                    {
                        // The next segment is resolved against the member's type; a segment that
                        // is not a member of the current type makes FindMember return null and
                        // this line throws.
                        typeInfo = typeInfo.FindMember(propertyName).MemberTypeInfo;
                    }
                    // The rest drops the segment just handled and its dot: "Customer.Address.City"
                    // becomes "Address.City".
                    restOfPath = restOfPath.Substring(nextIndexOfDot + 1);
                    builder.Append('.');
                }
                else if (!returnFullPath)
                {
                    // Earlier segments were still translated and cached; only the last caption is
                    // returned.
                    return translatedPropertyName;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Reads a type name between '&lt;' and '&gt;' in a segment and returns the descendant of
        /// typeInfo with that short name, or typeInfo's own type when no marker or no match exists.
        /// Example: "&lt;Employee&gt;Salary" on a type with a descendant named Employee gives
        /// Employee, and the caller then translates "Salary" on it.
        /// </summary>
        private static Type FindUnderlyingTypeIfUpcastingIsUsed(ITypeInfo typeInfo, string propertyName)
        {
            Type result = typeInfo.Type;

            int upcastingPrefixIndex = propertyName.IndexOf('<');
            int upcastingSuffixIndex = -1;

            if (upcastingPrefixIndex >= 0)
            {
                upcastingSuffixIndex = propertyName.IndexOf('>');
            }

            // The type name is only used when '<' comes before '>' and the name holds no space; it
            // must match the short Name of a descendant, otherwise the current type is kept.
            if (upcastingPrefixIndex >= 0 && upcastingSuffixIndex > upcastingPrefixIndex)
            {
                //successfuly found upcasting syntax at end of the property name
                string upcastingTypeName = propertyName.Substring(upcastingPrefixIndex + 1, upcastingSuffixIndex - (upcastingPrefixIndex + 1));

                if (!upcastingTypeName.Contains(' '))
                {
                    // Only the short Name is compared, so among descendants that share a name
                    // across namespaces the first one found wins.
                    ITypeInfo descendantTypeInfoCandidate = typeInfo.Descendants.FirstOrDefault(x => x.Type.Name == upcastingTypeName);

                    if (descendantTypeInfoCandidate != null)
                    {
                        result = descendantTypeInfoCandidate.Type;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs as the popup template is built. When the view's active filter already holds tags,
        /// the values list is told to check those tag items again each time it resets its checks.
        /// </summary>
        private void GridView_FilterPopupExcelCustomizeTemplate(object sender, FilterPopupExcelCustomizeTemplateEventArgs e)
        {
            if (e.Column?.FieldName == TAGS_PROPERTY_NAME && this.IsListView(out ListView listView))
            {
                // Tags come from the whole view's active filter text, not only from this column's
                // part of it.
                string filterFromView = listView.GetActiveFilter();
                HashSet<string> tags = GetTagsFromFilter(filterFromView);
                if (tags.Count > 0)
                {
                    // The values list is reached by its fixed position in the popup template, so a
                    // change in the template's layout breaks this cast.
                    var valuesControl = e.Template.Controls[0].Controls[5] as FilterValuesControl;
                    // Items are matched by their description wrapped in pipes, the same form
                    // GetTagsFromFilter returns, so the item "A" matches "|A|".
                    EventHandler resetCheckItemsEvent = (resetSender, resetArgs) =>
                    {
                        var filterValuesControl = resetSender as FilterValuesControl;
                        for (int i = 0; i < filterValuesControl.Items.Count; i++)
                        {
                            // An item with no description but with a tag is the no-tag entry; it
                            // is checked only while the view's active filter holds IsNullOrEmpty.
                            if (string.IsNullOrEmpty(filterValuesControl.Items[i].Description) && filterValuesControl.Items[i].Tag != null)
                            {
                                var activeFilter = listView.GetActiveFilter();
                                filterValuesControl.SetItemChecked(i, activeFilter?.Contains("IsNullOrEmpty") ?? false);
                            }
                            else if (tags.Contains("|" + filterValuesControl.Items[i].Description + "|"))
                            {
                                filterValuesControl.SetItemChecked(i, true);
                            }
                        }
                    };

                    // The handler is declared before it is assigned so the lambda can refer to
                    // itself and remove itself.
                    EventHandler disposedHandler = null;
                    // Both handlers are removed when the control is disposed, so the closure over
                    // the tag set does not outlive the popup.
                    disposedHandler = (disposedSender, disposedArgs) =>
                    {
                        (disposedSender as FilterValuesControl).ResetItemsCheck -= resetCheckItemsEvent;
                        (disposedSender as FilterValuesControl).Disposed -= disposedHandler;
                    };

                    valuesControl.ResetItemsCheck += resetCheckItemsEvent;
                    valuesControl.Disposed += disposedHandler;
                }
            }
        }

        /// <summary>
        /// separator splits client-mode tag text joined with ", "; separatorArray splits the
        /// pipe-joined text of other modes.
        /// </summary>
        private static readonly string[] separator = new[] { ", " };
        private static readonly string[] separatorArray = new[] { "|" };

        /// <summary>
        /// Shapes the values an Excel filter popup offers: the null item is renamed for all
        /// columns, then the items of the tags, business model type and workflow status columns are
        /// rebuilt.
        /// </summary>
        private void GridView_FilterPopupExcelData(object sender, FilterPopupExcelDataEventArgs e)
        {
            e.ChangeText(null, LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_FilterPopupExcelData_NullDataItem);
            ElrivioGridColumn elrivioColumn = e.Column as ElrivioGridColumn;
            if (elrivioColumn != null)
            {
                if (elrivioColumn.FieldName == TAGS_PROPERTY_NAME)
                {
                    if (this.IsListView(out ListView listView))
                    {
                        var tags = new System.Collections.Generic.HashSet<string>();
                        // Example in client mode: values "A, B" and "B" give the tags A and B.
                        bool isClientMode = listView.Model.DataAccessMode == CollectionSourceDataAccessMode.Client;
                        // Client mode joins tags with ", " and other modes with "|", so each mode
                        // splits on its own separator. Null and empty values are skipped, and the
                        // set removes duplicates.
                        foreach (string itemsString in e.DataItems.Where(x => x.Value != null).Select(x => x.Value).OfType<string>().Where(x => string.IsNullOrEmpty(x) == false))
                        {
                            if (isClientMode)
                            {
                                string[] strings = itemsString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string item in strings)
                                {
                                    tags.Add(item);
                                }
                            }
                            else
                            {
                                string[] strings = itemsString.Split(separatorArray, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string item in strings)
                                {
                                    tags.Add(item);
                                }
                            }
                        }

                        e.ClearData();
                        // Every value is cleared and rebuilt: first the no-tag item with an empty
                        // value, then each tag wrapped in pipes to match what GetTagsFromFilter
                        // reads.
                        e.AddData(string.Empty, "Bez štítku", false);

                        foreach (var tag in tags)
                        {
                            // Each item's value is "|tag|", and its shown text is the bare tag.
                            e.AddData("|" + tag + "|", tag, false);
                        }
                    }
                }
                else
                {
                    ElrivioMemberInfo elrivioMemberProperty = elrivioColumn.MemberInfo;
                    if (elrivioMemberProperty != null)
                    {
                        if (elrivioMemberProperty.UnderlyingMemberType == typeof(BusinessModelType))
                        {
                            // The items are copied to an array before clearing, then re-added with
                            // the full name as value and their original text.
                            ExcelFilterDataItem[] dataItems = e.DataItems.ToArray();
                            e.ClearData();
                            foreach (ExcelFilterDataItem item in dataItems)
                            {
                                // Items whose value is not a BusinessModelType, such as the null
                                // item, are not added back.
                                if (item.Value is BusinessModelType businessModelType)
                                {
                                    e.AddData(businessModelType.GetFullName(), item.Text, false);
                                }
                            }
                        }
                        else if (elrivioColumn.ModelColumn.ModelMember.MemberInfo.MemberType == typeof(WorkflowStatus))
                        {
                            ExcelFilterDataItem[] dataItems = e.DataItems.ToArray();
                            e.ClearData();
                            // Maps each status Name to the first status met with it. Example: X1
                            // and X2 both named "Open" give one item "Open" with the value X1, and
                            // X1's metadata set holds X1 and X2.
                            var usedWorkflowStatuses = new Dictionary<string, WorkflowStatus>();
                            foreach (ExcelFilterDataItem item in dataItems)
                            {
                                if (item.Value is WorkflowStatus workflowStatus)
                                {
                                    // Statuses with the same Name appear as a single item, the
                                    // first one met. Later ones are stored in that item's
                                    // "grid_filter_statuses" metadata, which the criteria handler
                                    // above expands.
                                    if (usedWorkflowStatuses.TryGetValue(workflowStatus.Name, out WorkflowStatus usedWorkflowStatus) == false)
                                    {
                                        usedWorkflowStatuses[workflowStatus.Name] = workflowStatus;
                                        // The item's value is the status object itself and its
                                        // text is the status Name.
                                        e.AddData(workflowStatus, workflowStatus.Name, false);
                                    }
                                    else
                                    {
                                        // The set is kept as metadata of the first status under
                                        // the same key the query handler reads, and the HashSet
                                        // keeps a status from being listed twice.
                                        if (usedWorkflowStatus.TryGetMetadataValue("grid_filter_statuses", out HashSet<WorkflowStatus> workflowStatuses) == false)
                                        {
                                            workflowStatuses = new HashSet<WorkflowStatus>(2);
                                            usedWorkflowStatus.SetMetadataValue("grid_filter_statuses", workflowStatuses);
                                            // The set is created on the first duplicate and holds
                                            // the first status too, so it lists every status that
                                            // shares the name.
                                            workflowStatuses.Add(usedWorkflowStatus);
                                        }
                                        workflowStatuses.Add(workflowStatus);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// ShowEditor is decided on mouse down and read in ShowingEditor; NavigationKeyClicked
        /// records whether the last key down was an arrow key and is cleared by the next mouse
        /// down.
        /// </summary>
        private bool ShowEditor { get; set; }
        private bool NavigationKeyClicked { get; set; }

        /// <summary>
        /// Marks a key as down and records whether it is one of the four arrow keys; the
        /// non-short-circuit | gives the same result as || here.
        /// </summary>
        private void GridView_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                _isKeyDown = true;
                NavigationKeyClicked =
                    e.KeyCode == Keys.Left |
                    e.KeyCode == Keys.Right |
                    e.KeyCode == Keys.Up |
                    e.KeyCode == Keys.Down;
            }
            catch
            {
                // The flag is cleared before rethrowing, so a failed handler does not leave the
                // key counted as held.
                _isKeyDown = false;
                throw;
            }
        }

        private void GridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (_focusingFirstDataRow)
            {
                return;
            }

            // The first data row is focused only when focus moves without a mouse or key press,
            // and only when no row is focused yet. The guard flag stops the focus change made here
            // from running this handler again.
            if (!_isMouseDown && !_isKeyDown)
            {
                try
                {
                    _focusingFirstDataRow = true;
                    ElrivioGridView gridView = sender as ElrivioGridView;
                    // Reading Handle makes sure the grid control's window exists before focus is
                    // set.
                    IntPtr handle = gridView.GridControl.Handle;

                    // A negative focused handle covers no focused row as well as a focused group,
                    // new item or filter row; each case moves focus to the first data row.
                    if (gridView.RowCount > 0 && gridView.FocusedRowHandle < 0)
                    {
                        int dataRowHandle = FindFirstDataRow(gridView);
                        if (dataRowHandle >= 0)
                        {
                            gridView.FocusedRowHandle = dataRowHandle;
                            // The row is selected as well as focused, so it shows as chosen when
                            // several rows may be selected.
                            gridView.SelectRow(dataRowHandle);
                        }
                    }
                }
                finally
                {
                    _focusingFirstDataRow = false;
                }
            }

            // Arrow-key moves record the new row but keep the last column, so a later click on
            // that cell counts as a second click.
            if (NavigationKeyClicked && e.FocusedRowHandle > 0)
            {
                // The > 0 test leaves handle 0 out, so arrowing onto the first row does not update
                // the stored row.
                LastCellFocused = new KeyValuePair<int, string>(e.FocusedRowHandle, LastCellFocused.Value);
            }
        }

        

        /// <summary>
        /// While the grid is not in Excel popup mode, a cell editor opens on a click only when the
        /// same row and column were hit last time. New item and filter rows (negative handles) and
        /// bool columns open at once, and columns without an editor never do.
        /// </summary>
        private void gridView_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                _isMouseDown = true;
                if (PopupEditorMode != PopupEditorMode.Excel)
                {
                    ElrivioGridView gridView = sender as ElrivioGridView;
                    if (gridView != null)
                    {
                        // Hit info is calculated from the click point in view coordinates.
                        GridHitInfo hitInfo = gridView.CalcHitInfo(e.X, e.Y);
                        if (hitInfo.InRow && hitInfo.Column != null)
                        {
                            if (hitInfo.RowHandle < 0)
                            {
                                ShowEditor = true;
                            }
                            else if (hitInfo.Column.ColumnEdit != null && hitInfo.Column.ColumnType == typeof(bool))
                            {
                                //All boolean columns will use ShowEditor = true
                                ShowEditor = true;
                            }
                            else if (hitInfo.Column.ColumnEdit != null)
                            {
                                // Example: a first click on row 3, column Name stores (3, Name)
                                // and gives false; a second click on that cell gives true, and the
                                // editor opens.
                                ShowEditor = (hitInfo.RowHandle == LastCellFocused.Key) && (hitInfo.Column.FieldName == LastCellFocused.Value);
                            }
                            else
                            {
                                ShowEditor = false;
                            }

                            // Stored for every in-row hit whatever the decision, so the next click
                            // is compared with this one.
                            LastCellFocused = new KeyValuePair<int, string>(hitInfo.RowHandle, hitInfo.Column.FieldName);

                        }
                        else
                        {
                            ShowEditor = false;
                        }
                    }
                }
                else
                {
                    ShowEditor = true;
                }

                // Any mouse press ends an arrow-key run, so FocusedRowChanged stops moving the
                // stored row until the next arrow key.
                NavigationKeyClicked = false;
            }
            catch
            {
                _isMouseDown = false;
                throw;
            }
        }

        /// <summary>
        /// Last check before an inline editor opens. Besides ShowEditor and the view's AllowEdit,
        /// it blocks editing of a record that is open in a detail view window, and alerts the user.
        /// </summary>
        private void GridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            if (ShowEditor && this.View.AllowEdit)
            {
                // Views of dashboard data types skip the open-window check.
                if (this.View?.ObjectTypeInfo?.Type != null && this.View.ObjectTypeInfo.Implements<IElrivioDashboardData>() == false)
                {
                    // The row is taken from the last recorded cell and not from the focused row.
                    if ((sender as GridView).GetRow(LastCellFocused.Key) is IGuidIdentifiedObject rowIdentifiedObject)
                    {
                        // The show view strategy is cast to WinShowViewStrategyBase to reach the
                        // list of open windows.
                        var windows = ((WinShowViewStrategyBase)Application.ShowViewStrategy).Windows;
                        for (int i = 0; i < windows.Count; i++)
                        {
                            WinWindow window = windows[i];
                            // Any open detail view whose type is assignable to this view's type
                            // and whose object has the same Guid blocks inline editing.
                            if (window.View is DetailView && window.View.ObjectTypeInfo != null && this.View.ObjectTypeInfo.IsAssignableFrom(window.View.ObjectTypeInfo))
                            {
                                if (window.View.CurrentObject is IGuidIdentifiedObject windowIdentifiedObject && windowIdentifiedObject.Guid == rowIdentifiedObject.Guid)
                                {
                                    ShowEditor = false;

                                    string alertHeader = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_AlreadyOpenInAnotherWindow;
                                    string alertText = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_CannotEditOpenedInAnotherWindow;
                                    var info = new ElrivioAlertInfo(alertHeader, alertText);
                                    // The go-to button is added only when the window has a form;
                                    // its action checks the form again because it runs later, when
                                    // the form may be gone.
                                    if (window.Form != null)
                                    {
                                        var button = new ElrivioAlertButton(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_GoToRecord, "Alert_GoToObject", () =>
                                        {
                                            if (window.Form != null && window.Form.IsDisposed == false)
                                            {
                                                window.Form.Activate();
                                            }
                                        });
                                        info.Buttons.Add(button);
                                    }
                                    // The alert key joins the object Guid and the type name, so
                                    // repeated alerts for the same record share one key.
                                    this.Application.ShowAlert(info, windowIdentifiedObject.Guid.ToString() + this.View.ObjectTypeInfo.Type.Name);

                                    // Setting the index to the count ends the window loop after
                                    // the first match.
                                    i = windows.Count; //break cycle
                                }
                            }
                        }
                    }
                }
            }
            // This handler always runs and always decides cancel from ShowEditor; when the row is
            // already open in a detail window elsewhere, ShowEditor has just been cleared.
            e.Cancel = !ShowEditor || this.View.AllowEdit == false;
        }

        /// <summary>
        /// Attaches the chooser list box mouse-up while the view shows data; the hide handler
        /// detaches it.
        /// </summary>
        private void GridView_ShowCustomizationFormAndRefreshIfDelayedPropertyDisplayed(object sender, EventArgs e)
        {
            if (this.Frame.View.IsInDataViewMode() && this.IsGridListEditor(out IGridListWrapper wrapper) == true)
            {
                CustomizationForm form = wrapper.GridView.CustomizationForm;
                if (form != null)
                {
                    // The hide handler removes a new delegate built the same way; delegates with
                    // the same target and method are equal, so that removal finds this one.
                    form.ActiveListBox.MouseUp += new MouseEventHandler(this.GridView_CustomizationForm_OnColumnCustomizationListBoxMouseUp);
                }
            }
        }

        /// <summary>
        /// Detaches the handler attached by the show handler, under the same data-view check.
        /// </summary>
        private void GridView_HideCustomizationForm(object sender, EventArgs e)
        {
            if (this.Frame.View.IsInDataViewMode() && this.IsGridListEditor(out IGridListWrapper wrapper) == true)
            {
                CustomizationForm form = wrapper.GridView.CustomizationForm;
                if (form != null)
                {
                    form.ActiveListBox.MouseUp -= new MouseEventHandler(this.GridView_CustomizationForm_OnColumnCustomizationListBoxMouseUp);
                }
            }
        }

        private void GridView_CustomizationForm_OnColumnCustomizationListBoxMouseUp(object sender, MouseEventArgs e)
        {
            // The flag is reset on each chooser click and set again only for a delayed property,
            // so only the last click counts.
            this.IsDisplayedDelayedPropertyByCustomizationForm = false;
            CustomCustomizationListBox activeListBox = sender as CustomCustomizationListBox;
            // Only clicks made while the grid is in customization state count.
            if (activeListBox != null && activeListBox.View != null && activeListBox.View.State == GridState.Customization)
            {
                var selectedColumn = activeListBox.SelectedValue as GridColumn;
                if (selectedColumn != null)
                {
                    // The property is looked up by field name on the view's object type; a nested
                    // path with dots finds no property and is ignored.
                    PropertyInfo propertyInfo = this.Frame.View.ObjectTypeInfo.Type.GetProperty(selectedColumn.FieldName);
                    if (propertyInfo != null)
                    {
                        // Delayed properties are loaded only when read, so the view is refreshed
                        // after such a column is dragged in from the chooser.
                        object[] attributes = propertyInfo.GetCustomAttributes(typeof(DevExpress.Xpo.DelayedAttribute), true);
                        if (attributes != null && attributes.Length > 0)
                        {
                            this.IsDisplayedDelayedPropertyByCustomizationForm = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called from the column position change handler, so the refresh waits until the picked
        /// column has been placed.
        /// </summary>
        private void RefreshFrameViewIfDisplayedDelayedPropertyByCustomizationForm()
        {
            if (this.IsDisplayedDelayedPropertyByCustomizationForm)
            {
                // The view is refreshed once after a delayed property is placed, then the flag is
                // cleared.
                this.View.Refresh();
                this.IsDisplayedDelayedPropertyByCustomizationForm = false;
            }
        }
        //Overriding of CustomRowCellEditForEditing handler fixes problem of excel filter calling OLE for instance.
        private void GridView_CustomRowCellEditForEditing(object sender, CustomRowCellEditEventArgs e)
        {
            // A new RepositoryItemDateEdit is made on every call for such a column.
            if (e.Column != null &&
                e.Column.DisplayFormat != null &&
                e.Column.ColumnEdit != null &&
                e.Column.DisplayFormat.FormatString == "d" &&
                e.Column.ColumnEdit is not RepositoryItemDateEdit)
            {
                // Columns with the "d" display format get a date editor for the filter popup
                // editor.
                e.RepositoryItem = new RepositoryItemDateEdit();
            }
        }


        //Overriding of CustomRowCellEdit handler fixes problem with columns which are edited in gridView itself.
        //Otherwise there would be masked a string even for nullable DateTimeField. This problem is caused by 'd' format FormatString
        //which is set as DisplayFormat of DateTimeField somehow.
        private void GridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // Same test and editor swap as the editing handler above, applied here to the cell's
            // own editor.
            if (e.Column != null &&
                e.Column.DisplayFormat != null &&
                e.Column.ColumnEdit != null &&
                e.Column.DisplayFormat.FormatString == "d" &&
                e.Column.ColumnEdit is not RepositoryItemDateEdit)
            {
                e.RepositoryItem = new RepositoryItemDateEdit();
            }
        }

        /// <summary>
        /// A left click on a hyperlink column opens the cell text as a URL through ProcessUtils; a
        /// null cell does nothing.
        /// </summary>
        private void GridView_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.Column != null && e.Column.ColumnEdit is RepositoryItemHyperLinkEdit)
            {
                if (e.CellValue != null)
                {
                    string urlString = e.CellValue.ToString();
                    ProcessUtils.OpenUrl(urlString, false);
                }
            }
        }

        private void GridControl_ProcessGridKey(object sender, KeyEventArgs e)
        {
            // Ctrl+Shift+F opens the filter editor; an InvalidOperationException from it is only
            // logged.
            if (e.Control && e.Shift && e.KeyCode == Keys.F && this.IsGridListEditor(out IGridListWrapper wrapper) == true)
            {
                // Handled is set before the editor opens, so the key is consumed even when opening
                // fails.
                e.Handled = true;

                try
                {
                    wrapper.ShowFilterEditor();
                }
                catch (InvalidOperationException x)
                {
                    ElrivioLogger.Get(this).LogDebug(x, "Error in CTRL+SHIFT+F on the GridControl");
                }
            }
        }

        #region Custom drawings

        /// <summary>
        /// Gives the top of the empty-grid hint area when the auto filter row is shown.
        /// </summary>
        private int GetNewItemRowBottom(GridView view)
        {
            // The row bottom is read from the auto filter row; 0 when it is not laid out.
            GridRowInfo rowInfo = (view.GetViewInfo() as GridViewInfo).GetGridRowInfo(GridControl.AutoFilterRowHandle);
            if (rowInfo == null)
                return 0;
            return rowInfo.Bounds.Bottom;
        }

        /// <summary>
        /// When there is a no-data text, draws it centered over the default empty background in the
        /// area below the header or the auto filter row, then marks the event handled. An empty
        /// text leaves default drawing alone.
        /// </summary>
        private void GridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
        {
            string noDataText = GetNoDataText();
            if (noDataText.Length > 0)
            {
                // Default drawing runs first, so the text is drawn on top of the normal empty
                // background.
                e.DefaultDraw();
                GridView gridView = sender as GridView;
                // The text color is worked out once, from the skin caption color or from the
                // default SVG palette, and then reused.
                if (TextColor == null)
                {
                    var cc = GridSkins.GetSkin(gridView.GridControl.LookAndFeel.ActiveLookAndFeel)[GridSkins.SkinViewCaption].Color;
                    TextColor = cc.GetBackColor();
                    Skin skin = CommonSkins.GetSkin(gridView.GridControl.LookAndFeel.ActiveLookAndFeel);
                    if (skin != null && skin.SvgPalettes != null && skin.SvgPalettes.Count > 0)
                    {
                        // The default SVG palette's color for black replaces the caption color
                        // whenever the skin has palettes.
                        var p = skin.SvgPalettes[Skin.DefaultSkinPaletteName];
                        if (p != null)
                        {
                            TextColor = p.GetColor(Color.Black);
                        }
                    }
                }

                // When the auto filter row is shown the hint starts under it, so the filter row
                // stays uncovered.
                int top = gridView.OptionsView.ShowAutoFilterRow ? GetNewItemRowBottom(gridView) : e.Bounds.Top;
                // Example: bounds 0, 0, 400, 300 without an auto filter row give text bounds 5, 5,
                // 395, 295.
                var textBounds = new Rectangle(e.Bounds.Left + 5, top + 5, e.Bounds.Width - 5, e.Bounds.Height - 5);
                var stringFormat = new System.Drawing.StringFormat()
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                e.Appearance.DrawString(e.Cache, noDataText, textBounds, new SolidBrush((Color)TextColor), stringFormat);
                e.Handled = true;
            }
        }

        private void GridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Only the new item row's indicator is changed; every other row keeps its default
            // image.
            if ((sender as GridView).IsNewItemRow(e.RowHandle))
            {
                // The index is stored once added. A value of -1 means no image could be made, and
                // since it is not above zero the lookup below is tried again on the next draw.
                if (NewItemRowImageIndex > 0)
                {
                    e.Info.ImageIndex = NewItemRowImageIndex.Value;
                    return;
                }
                ImageCollection images = e.Info.ImageCollection as ImageCollection;
                if (images != null)
                {
                    // The collection's image size is set to 16 by 16, the same size the SVG is
                    // rendered at.
                    images.ImageSize = new Size(16, 16);
                    string imageName = "Grid_NewItemRowIndicator";
                    var image = images.Images[imageName];
                    if (image == null)
                    {
                        var imageInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo(imageName);

                        // Only SVG image info is rendered; other image info leaves image null, and
                        // nothing is added.
                        if (imageInfo.IsSvgImage)
                        {
                            using (var stream = new MemoryStream(imageInfo.ImageBytes))
                            {
                                image = DevExpress.Utils.Svg.SvgBitmap.FromStream(stream).Render(new Size(16, 16));
                            }
                        }

                        if (image != null)
                        {
                            // Add returns the new index, which is used at once for this draw and
                            // cached for later ones.
                            e.Info.ImageIndex = images.Images.Add(image);
                            this.NewItemRowImageIndex = e.Info.ImageIndex;
                        }
                    }
                }
                // -1 marks that the lookup ran without finding an image.
                if (!NewItemRowImageIndex.HasValue) NewItemRowImageIndex = -1;
            }
        }

        #endregion

        #region Custom PopupMenu


        /// <summary>
        /// Passes the list view's model on; a view that is not a list view gets no changes.
        /// </summary>
        private void gridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (this.IsListView(out var listView))
            {
                HandlePopupMenuShowing(listView.Model, e);
            }
        }

        /// <summary>
        /// Each time the grid shows its chooser, this logic's ShowCustomizationForm is called.
        /// </summary>
        private void gridView_ShowCustomizationForm(object sender, EventArgs e)
        {
            this.ShowCustomizationForm();
        }

        /// <summary>
        /// Public entry for any grid popup menu: images go on built-in items first, then column or
        /// group items are handled by menu type. For a summary menu on a TimeSpanEdit column every
        /// item is enabled.
        /// </summary>
        public void HandlePopupMenuShowing(IModelListView model, PopupMenuShowingEventArgs e)
        {
            if (e.Menu != null)
            {
                HandleDefaultImages(e.Menu);
            }

            if (e.MenuType == GridMenuType.Column)
            {
                HandleColumn(model, e.Menu);
            }
            else if (e.MenuType == GridMenuType.Group)
            {
                HandleGroup(model, e.Menu);
            }
            else if (e.MenuType == GridMenuType.Summary && e.HitInfo.Column != null)
            {
                if (e.HitInfo.Column.ColumnEdit?.EditorTypeName == "TimeSpanEdit")
                {
                    foreach (DXMenuItem item in e.Menu.Items)
                    {
                        item.Enabled = true;
                    }
                }
            }
        }
        private void HandleGroup(IModelListView model, GridViewMenu menu)
        {
            if (menu is GridViewGroupPanelMenu groupMenu)
            {
                if (model is IModelListViewColumnsLocked columnLocked && columnLocked.AreColumnsLocked)
                {
                    // Every item of the group panel menu is disabled while columns are locked; the
                    // items are copied to an array first.
                    foreach (DXMenuItem item in groupMenu.Items.ToArray())
                    {
                        item.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adds custom items to a column menu in blocks: caption and format items, layout items
        /// (anchor, move, preview), model-wide actions, and items placed right after built-in ones.
        /// Creators return null when an item does not apply and TryAdd skips nulls, so each block's
        /// separator lands on its first real item.
        /// </summary>
        private void HandleColumn(IModelListView model, GridViewMenu menu)
        {
            GridViewColumnMenu columnMenu = menu as GridViewColumnMenu;
            // column is null when the menu is not for an ElrivioGridColumn; the items needing it
            // are then left out, while the move and remove-to-the-right items take the plain
            // GridColumn.
            ElrivioGridColumn column = columnMenu?.Column as ElrivioGridColumn;
            DXMenuItem menuItem;

            // Each "group = true" starts a new separated block; TryAdd puts the separator only on
            // the first item actually added.
            bool group = true;

            group = true;
            menuItem = CreateRenameItem(column);
            TryAdd(menu, menuItem, ref group);

            menuItem = CreateHideFooterItem(model);
            TryAdd(menu, menuItem, ref group);

            menuItem = CreateShowFooterItem(model);
            TryAdd(menu, menuItem, ref group);

            menuItem = CreateChangeDisplayFormatItem(column);
            TryAdd(menu, menuItem, ref group);

            // The locked state is read from this.View.Model, not from the model parameter.
            bool columnsLocked = this.View.Model is IModelListViewColumnsLocked columnslocked && columnslocked.AreColumnsLocked;

            group = true;
            menuItem = CreateAnchorItem(column, model, columnsLocked);
            TryAdd(menu, menuItem, ref group);
            menuItem = CreateAnchorCancelItem(column, model, columnsLocked);
            TryAdd(menu, menuItem, ref group);
            menuItem = CreateMoveItem(columnMenu?.Column, model, columnsLocked);
            TryAdd(menu, menuItem, ref group);

            menuItem = CreateShowPreviewItem(column, model, columnsLocked);
            TryAdd(menu, menuItem, ref group);
            menuItem = CreateHidePreviewItem(model, columnsLocked);
            TryAdd(menu, menuItem, ref group);

            // Locked columns also disable the built-in hide, group and group box items.
            if (columnsLocked)
            {
                foreach (DXMenuItem item in menu.Items)
                {
                    // Built-in items are recognised by their Tag, which holds the item's
                    // GridStringId.
                    if (object.Equals(item.Tag, GridStringId.MenuColumnRemoveColumn) ||
                        object.Equals(item.Tag, GridStringId.MenuColumnGroup) ||
                        object.Equals(item.Tag, GridStringId.MenuColumnGroupBox))
                    {
                        item.Enabled = false;
                    }
                }
            }

            group = true;
            menuItem = CreateUpdateByExpressionItem(column, model);
            TryAdd(menu, menuItem, ref group);

            menuItem = CreateShowIdItem(column);
            TryAdd(menu, menuItem, ref group);

            // These items go right after a built-in item and are not added at the end; no
            // separator.
            group = false;
            // Both items go right after the built-in column chooser item; the second is inserted
            // at the same place, so it ends up before the first.
            menuItem = CreateAutoColumnWidth(model, columnsLocked);
            TryAdd(menu, menuItem, GridStringId.MenuColumnColumnCustomization, ref group);

            menuItem = CreateAddCustomColumn(model, columnsLocked);
            TryAdd(menu, menuItem, GridStringId.MenuColumnColumnCustomization, ref group);

            // The built-in hide item is read first, since the remove-to-the-right item is offered
            // only when that item is visible and copies its enabled state.
            DXMenuItem hideColumnItem = menu.Find(GridStringId.MenuColumnRemoveColumn);
            menuItem = CreateRemoveColumnsToTheRight(columnMenu?.Column, hideColumnItem);
            TryAdd(menu, menuItem, GridStringId.MenuColumnRemoveColumn, ref group);
        }

        /// <summary>
        /// Appends a non-null item; the pending BeginGroup flag goes to the first item added, and
        /// later ones in the block get none.
        /// </summary>
        private void TryAdd(GridViewMenu menu, DXMenuItem item, ref bool group)
        {
            if (item != null)
            {
                item.BeginGroup = group;
                group = false;
                menu.Items.Add(item);
            }
        }

        /// <summary>
        /// Example: with the built-in item at index 4 the new item goes to index 5.
        /// </summary>
        private void TryAdd(GridViewMenu menu, DXMenuItem item, GridStringId previousItemId, ref bool group)
        {
            if (item != null)
            {
                DXMenuItem previousItem = menu.Find(previousItemId);
                int index = menu.Items.IndexOf(previousItem);
                item.BeginGroup = group;
                // A missing built-in item gives an index of -1, so the item is inserted first.
                menu.Items.Insert(index + 1, item);
                group = false;
            }
        }

        /// <summary>
        /// Hides the built-in column chooser item and puts images on built-in items; ids that this
        /// menu does not contain are passed over.
        /// </summary>
        private void HandleDefaultImages(GridViewMenu menu)
        {
            var item = menu.Find(GridStringId.CustomizationFormColumns);
            {
                if (item != null)
                {
                    item.Visible = false;
                }
            }
            item = AssignSmallImage(menu, GridStringId.MenuColumnRemoveColumn, "Menu_RemoveThisColumn");
            item = AssignSmallImage(menu, GridStringId.MenuColumnAutoFilterRowHide, "Menu_AutoFilterRow");
            item = AssignSmallImage(menu, GridStringId.MenuColumnAutoFilterRowShow, "Menu_AutoFilterRow");
            item = AssignSmallImage(menu, GridStringId.MenuColumnFilterEditor, "Menu_FilterEditor");
            item = AssignSmallImage(menu, GridStringId.MenuColumnColumnCustomization, "Menu_ColumnChooser");
            item = AssignSmallImage(menu, GridStringId.MenuColumnSortAscending, "Menu_SortAscending");
            item = AssignSmallImage(menu, GridStringId.MenuColumnSortDescending, "Menu_SortDescending");
            item = AssignSmallImage(menu, GridStringId.MenuColumnClearSorting, "Menu_ClearSorting");
            item = AssignSmallImage(menu, GridStringId.MenuGroupPanelFullExpand, "Menu_ColumnExpandAll");
            // Band adding and removing items share the expand and collapse images.
            item = AssignSmallImage(menu, GridStringId.PopupBandAdding, "Menu_ColumnExpandAll");
            item = AssignSmallImage(menu, GridStringId.MenuGroupPanelFullCollapse, "Menu_ColumnCollapseAll");
            item = AssignSmallImage(menu, GridStringId.PopupBandRemoving, "Menu_ColumnCollapseAll");
            item = AssignSmallImage(menu, GridStringId.MenuColumnGroup, "Menu_ColumnGroup");
            item = AssignSmallImage(menu, GridStringId.MenuColumnUnGroup, "Menu_ClearGrouping");
            item = AssignSmallImage(menu, GridStringId.MenuColumnEditGroupSummary, "Menu_GroupSummaryEditor");
            item = AssignSmallImage(menu, GridStringId.MenuGroupPanelClearGrouping, "Menu_ClearGrouping");
            item = AssignSmallImage(menu, GridStringId.MenuGroupPanelShow, "Menu_GroupPanelShow");
            item = AssignSmallImage(menu, GridStringId.MenuGroupPanelHide, "Menu_GroupPanelHide");
            item = AssignSmallImage(menu, GridStringId.MenuColumnGroupBox, "Menu_ColumnGroupBox");
            item = AssignSmallImage(menu, GridStringId.MenuColumnBestFit, "Menu_ColumnBestFit");
            item = AssignSmallImage(menu, GridStringId.MenuColumnBestFitAllColumns, "Menu_ColumnBestFitAllColumns");
        }

        /// <summary>
        /// Offered for any ElrivioGridColumn. Clicking opens a modal rename dialog prefilled with
        /// the column model's caption and tooltip, and its accept handler applies the change.
        /// </summary>
        private DXMenuItem CreateRenameItem(ElrivioGridColumn column)
        {
            if (column == null)
            {
                return null;
            }

            return CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ColumnRenameActionCaption,
                "Menu_ColumnRename",
                () =>
                    {
                        // The model column and the list view are checked again at click time.
                        if (column.ModelColumn != null && this.IsListView())
                        {
                            string caption = column.ModelColumn.Caption;
                            string tooltipText = column.ModelColumn.ToolTip;
                            // The dialog object is created in its own new object space, separate
                            // from the view's.
                            IObjectSpace objectSpace = this.Application.CreateObjectSpace();
                            RenameDialog renameDialog = objectSpace.CreateObject<RenameDialog>();
                            renameDialog.Caption = caption;
                            renameDialog.TooltipText = tooltipText;
                            renameDialog.Column = column;
                            // The language list filled here gives the aspect the accept handler
                            // switches the model to.
                            this.FillLanguageComboBox(renameDialog.Language);
                            ShowViewParameters showViewParameters = new ShowViewParameters();
                            DialogController dc = this.Application.CreateController<DialogController>();
                            // Accept and cancel handlers are attached to a new dialog controller
                            // for each dialog shown.
                            dc.Accepting += this.RenameColumnDialogController_Accepting;
                            dc.Cancelling += this.DialogController_Cancelling;
                            showViewParameters.CreatedView = this.Application.CreateDetailView(objectSpace, renameDialog, true);
                            showViewParameters.CreateAllControllers = true;
                            showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                            showViewParameters.Context = TemplateContext.PopupWindow;
                            showViewParameters.Controllers.Add(dc);
                            this.Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
                        }
                    });
        }

        /// <summary>
        /// Checks and applies a rename. An empty caption shows a warning and cancels the accept, so
        /// the dialog stays open.
        /// </summary>
        private void RenameColumnDialogController_Accepting(object sender, DialogControllerAcceptingEventArgs e)
        {
            RenameDialog renameDialog = (RenameDialog)e.AcceptActionArgs.CurrentObject;

            if (string.IsNullOrEmpty(renameDialog.Caption))
            {
                this.Application.ShowWarning("The Caption must be filled.", "Field must be filled");
                e.Cancel = true;
                return;
            }


            if (renameDialog.Column != null && renameDialog.Column.ModelColumn != null)
            {
                // The model aspect is switched to the chosen language for the edit and switched
                // back in finally, even when the edit throws.
                var modelApplication = (ModelApplicationBase)this.Application.Model;
                // Saving change of culture
                string currentCultureForReturn = modelApplication.CurrentAspect;
                bool isCultureChanged = false;
                bool applicationWasNotReloaded = true;
                // With no language chosen, or with the current aspect chosen, the aspect is left
                // untouched.
                if (renameDialog.Language.SelectedItem != null && currentCultureForReturn != renameDialog.Language.SelectedItem.Value)
                {
                    isCultureChanged = true;
                    modelApplication.SetCurrentAspect(renameDialog.Language.SelectedItem.Value);
                }
                try
                {
                    ListView view = this.View as ListView;

                    IModelColumn columnModel = renameDialog.Column.ModelColumn;
                    // Local writes both the list view column's model and the live grid column.
                    if (renameDialog.ApplicationModelPosition == ApplicationModelPosition.Local)
                    {
                        columnModel.Caption = renameDialog.Caption;
                        columnModel.ToolTip = renameDialog.TooltipText;
                        renameDialog.Column.Caption = renameDialog.Caption;
                        renameDialog.Column.ToolTip = renameDialog.TooltipText;
                        // A local change is set on the live column directly, so the frame is not
                        // recreated.
                        applicationWasNotReloaded = false;
                    }
                    else if (renameDialog.ApplicationModelPosition == ApplicationModelPosition.Global && columnModel.ModelMember != null)
                    {
                        // Global writes the member-level caption and tooltip, then saves the
                        // view's model.
                        columnModel.ModelMember.Caption = renameDialog.Caption;
                        columnModel.ModelMember.ToolTip = renameDialog.TooltipText;

                        view.SaveModel();

                        // A global change recreates the frame only when the language was not
                        // switched.
                        applicationWasNotReloaded = !isCultureChanged;
                    }

                }
                finally
                {
                    if (isCultureChanged)
                    {
                        modelApplication.SetCurrentAspect(currentCultureForReturn);
                    }
                }
                // Example: a global rename in the current language recreates the frame; a global
                // rename in another language or a local one does not. If neither branch ran, for
                // example Global without a model member, the flag stays true and the frame is
                // recreated.
                if (applicationWasNotReloaded)
                {
                    ViewExtension.RecreateFrameView(this.Frame);
                }
            }
        }

        /// <summary>
        /// Offered only while the footer is visible; the show item below is offered only while it
        /// is hidden, so exactly one of the two appears.
        /// </summary>
        private DXMenuItem CreateHideFooterItem(IModelListView model)
        {
            if (model.IsFooterVisible == false)
            {
                return null;
            }

            return CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_HideFooter,
                "Menu_HideFooter",
                () =>
                    {
                        if (this.IsGridLikeListEditor(out IGridLikeListEditorWrapper wrapper) == true)
                        {
                            // The model is saved before the flag changes so current layout changes
                            // are kept when ApplyModel reloads the grid.
                            wrapper.Editor.SaveModel();
                            wrapper.Editor.Model.IsFooterVisible = false;
                            wrapper.Editor.ApplyModel();
                        }
                    });
        }

        /// <summary>
        /// Counterpart of the hide item, with the same save, change and apply order.
        /// </summary>
        private DXMenuItem CreateShowFooterItem(IModelListView model)
        {
            if (model.IsFooterVisible == true)
            {
                return null;
            }

            return CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ShowFooter,
                "Menu_ShowFooter",
                () =>
                    {
                        if (this.IsGridLikeListEditor(out IGridLikeListEditorWrapper wrapper) == true)
                        {
                            wrapper.Editor.SaveModel();
                            wrapper.Editor.Model.IsFooterVisible = true;
                            wrapper.Editor.ApplyModel();
                        }
                    });
        }
        
        /// <summary>
        /// Offered only for member types StringFormatManager has formats for. The dialog lists
        /// those formats and starts from the column's current format and the member's edit mask.
        /// </summary>
        private DXMenuItem CreateChangeDisplayFormatItem(ElrivioGridColumn column)
        {
            Type columnType = column?.ModelColumn?.ModelMember?.MemberInfo?.MemberType;
            if (columnType == null || StringFormatManager.TryGetFormatType(columnType, out StringFormatType stringFormatType) == false)
            {
                return null;
            }

            return CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ChangeDisplayFormatActionCaption,
                "Menu_ChangeDisplayFormat",
                () =>
                    {
                        // The current format is read at click time, not when the menu opened.
                        string currentFormat = column.DisplayFormat.FormatString;

                        IElrivioObjectSpace objectSpace = this.Application.CreateElrivioObjectSpace();
                        objectSpace.AddNonPersistentObjectSpace();
                        DisplayFormatDialog formatDialog = objectSpace.CreateObject<DisplayFormatDialog>();

                        foreach (VELTETOR.Enterprise.UI.Formatting.StringFormat format in StringFormatManager.GetFormatStrings(columnType))
                        {
                            formatDialog.StandardFormatSourceList.Add(new StandardFormatString(format));
                        }
                        // Accounts with system access default to the global position, other users
                        // to local.
                        formatDialog.ApplicationModelPosition = this.ObjectSpace.HasCurrentUserSystemAccount() ? ApplicationModelPosition.Global : ApplicationModelPosition.Local;
                        formatDialog.EditMask = column.ModelColumn.ModelMember.EditMask;
                        formatDialog.DisplayFormat = currentFormat;
                        formatDialog.Column = column;
                        this.FillLanguageComboBox(formatDialog.Language);
                        ShowViewParameters showViewParameters = new ShowViewParameters();
                        DialogController dc = this.Application.CreateController<DialogController>();
                        dc.Accepting += this.DialogController_ChangeDisplayFormatAccepting;
                        dc.Cancelling += this.DialogController_Cancelling;
                        showViewParameters.CreatedView = this.Application.CreateDetailView(objectSpace, formatDialog, true);
                        showViewParameters.CreateAllControllers = true;
                        showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                        showViewParameters.Context = TemplateContext.PopupWindow;
                        showViewParameters.Controllers.Add(dc);
                        this.Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
                    });
        }

        /// <summary>
        /// Follows the same flow as the rename accept: optional language switch, local or global
        /// write, aspect restored in finally, and frame recreation unless the change was local or
        /// made in another language.
        /// </summary>
        private void DialogController_ChangeDisplayFormatAccepting(object sender, DialogControllerAcceptingEventArgs e)
        {
            DisplayFormatDialog displayDialog = (DisplayFormatDialog)e.AcceptActionArgs.CurrentObject;
            // A dialog without a column changes nothing.
            if (displayDialog.Column != null)
            {
                if (string.IsNullOrWhiteSpace(displayDialog.DisplayFormat))
                {
                    // An empty format is refused; the exception keeps the dialog from closing.
                    throw new InvalidOperationException("Nebyl vybrán žádny formatovací řetězec. Prosím vyberte jeden formatovací řetězec.");
                }

                ModelApplicationBase modelApplication = (ModelApplicationBase)this.Application.Model;
                // Saving change of culture
                string currentCultureForReturn = modelApplication.CurrentAspect;
                bool isCultureChanged = false;
                bool applicationWasNotReloaded = true;
                if (displayDialog.Language.SelectedItem != null && currentCultureForReturn != displayDialog.Language.SelectedItem.Value)
                {
                    isCultureChanged = true;
                    modelApplication.SetCurrentAspect(displayDialog.Language.SelectedItem.Value);
                }
                try
                {
                    ListView view = this.View as ListView;

                    var columnModel = displayDialog.Column.ModelColumn;
                    if (displayDialog.Column.ColumnEdit is RepositoryItemTextEdit editor)
                    {
                        // The mask is no longer used as the display format, so the chosen format
                        // takes effect.
                        editor.Mask.UseMaskAsDisplayFormat = false;
                    }
                    // Local writes both the column model's format and the live column's format.
                    if (displayDialog.ApplicationModelPosition == ApplicationModelPosition.Local)
                    {
                        columnModel.DisplayFormat = displayDialog.DisplayFormat;
                        displayDialog.Column.DisplayFormat.FormatString = displayDialog.DisplayFormat;
                        applicationWasNotReloaded = false;
                    }
                    else if (displayDialog.ApplicationModelPosition == ApplicationModelPosition.Global && columnModel.ModelMember != null)
                    {
                        columnModel.ModelMember.DisplayFormat = displayDialog.DisplayFormat;
                        columnModel.ModelMember.EditMask = displayDialog.EditMask;
                        // The column model then takes the member's new format when it differs, so
                        // the column follows the global value.
                        if (columnModel.DisplayFormat != columnModel.ModelMember.DisplayFormat)
                        {
                            columnModel.DisplayFormat = columnModel.ModelMember.DisplayFormat;
                        }
                        view.SaveModel();

                        applicationWasNotReloaded = !isCultureChanged;
                    }
                }
                finally
                {
                    if (isCultureChanged)
                    {
                        modelApplication.SetCurrentAspect(currentCultureForReturn);
                    }
                }
                if (applicationWasNotReloaded)
                {
                    ViewExtension.RecreateFrameView(this.Frame);
                }
            }
        }
        /// <summary>
        /// Builds an anchor submenu with left and right items. The side the column is already fixed
        /// to is disabled, and the whole submenu is disabled while columns are locked.
        /// </summary>
        private DXSubMenuItem CreateAnchorItem(ElrivioGridColumn column, IModelListView model, bool columnsLocked)
        {
            // Grouped columns (GroupIndex 0 or more) get no anchor, move or preview items.
            if (column == null || column.GroupIndex >= 0)
            {
                return null;
            }

            DXSubMenuItem anchorItem = new DXSubMenuItem(LocalizationResource.Menu_Anchor);
            anchorItem.ImageOptions.AssignSmallImage("Menu_Anchor");

            string leftAnchorCaption = LocalizationResource.Menu_Anchor_ToLeft;
            string rightAnchorCaption = LocalizationResource.Menu_Anchor_ToRight;

            DXMenuItem anchorToLeftItem = new DXMenuItem(leftAnchorCaption, (sender, e) =>
            {
                column.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
            });
            anchorToLeftItem.ImageOptions.AssignSmallImage("Menu_ToLeft");
            anchorToLeftItem.Enabled = column.Fixed != DevExpress.XtraGrid.Columns.FixedStyle.Left;

            DXMenuItem anchorToRightItem = new DXMenuItem(rightAnchorCaption, (sender, e) =>
            {
                column.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Right;
            });
            anchorToRightItem.ImageOptions.AssignSmallImage("Menu_ToRight");
            anchorToRightItem.Enabled = column.Fixed != DevExpress.XtraGrid.Columns.FixedStyle.Right;

            anchorItem.Items.Add(anchorToLeftItem);
            anchorItem.Items.Add(anchorToRightItem);

            anchorItem.Enabled = !columnsLocked;

            return anchorItem;
        }

        /// <summary>
        /// Offered only for an anchored, ungrouped column; clicking unfixes it.
        /// </summary>
        private DXMenuItem CreateAnchorCancelItem(ElrivioGridColumn column, IModelListView model, bool columnsLocked)
        {
            if (column == null || column.Fixed == DevExpress.XtraGrid.Columns.FixedStyle.None || column.GroupIndex >= 0)
            {
                return null;
            }

            // Anchor cancel button
            DXMenuItem anchorCancelItem = CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_CancelAnchorColumnActionCaption,
                "Menu_AnchorCancel",
                () =>
                    {
                        column.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.None;
                    });

            anchorCancelItem.Enabled = !columnsLocked;

            return anchorCancelItem;
        }

        /// <summary>
        /// Builds a submenu that moves the column to the start or the end of the unanchored visible
        /// columns.
        /// </summary>
        private DXSubMenuItem CreateMoveItem(GridColumn column, IModelListView model, bool columnsLocked)
        {
            if (column == null || column.GroupIndex >= 0)
            {
                return null;
            }

            DXSubMenuItem moveItem = new DXSubMenuItem(LocalizationResource.Move);
            moveItem.ImageOptions.AssignSmallImage("Menu_MoveColumn");


            string moveToLeftCaption = LocalizationResource.ToStart;
            string moveToRightCaption = LocalizationResource.ToEnd;

            // The column's view is cast with as and read below without a check, so it must be an
            // ElrivioGridView.
            var grid = column.View as ElrivioGridView;
            // The first and last columns are found among unanchored visible columns only, so moves
            // stay inside the scrolling area.
            var firstVisibleColumn = grid.VisibleColumns.FirstOrDefault(x => x.Fixed == FixedStyle.None);
            var lastVisibleColumn = grid.VisibleColumns.LastOrDefault(x => x.Fixed == FixedStyle.None);
            DXMenuItem moveToLeftItem = new DXMenuItem(moveToLeftCaption, (sender, e) =>
            {
                column.VisibleIndex = 0;
                // Holding Ctrl moves the column without focusing it or scrolling to it.
                if (System.Windows.Forms.Control.ModifierKeys != Keys.Control)
                {
                    grid.FocusedColumn = column;
                    // LeftCoord 0 scrolls fully left; the end move sets it to the control width to
                    // scroll fully right.
                    grid.LeftCoord = 0;
                }
            });
            moveToLeftItem.ImageOptions.AssignSmallImage("Menu_ToLeft");
            // Example: unanchored visible indexes 2 to 6 with the column at 4 enable both moves;
            // at 2 only the move to the end is enabled.
            moveToLeftItem.Enabled = column.Fixed == FixedStyle.None && firstVisibleColumn != null && column.VisibleIndex > firstVisibleColumn.VisibleIndex;

            DXMenuItem moveToRightItem = new DXMenuItem(moveToRightCaption, (sender, e) =>
            {
                // Placing the column one past the last unanchored column puts it at the end.
                column.VisibleIndex = lastVisibleColumn.VisibleIndex + 1;
                if (System.Windows.Forms.Control.ModifierKeys != Keys.Control)
                {
                    grid.FocusedColumn = column;
                    grid.LeftCoord = grid.GridControl.Width;
                }
            });
            moveToRightItem.ImageOptions.AssignSmallImage("Menu_ToRight");
            moveToRightItem.Enabled = column.Fixed == FixedStyle.None && lastVisibleColumn != null && column.VisibleIndex < lastVisibleColumn.VisibleIndex;

            moveItem.Items.Add(moveToLeftItem);
            moveItem.Items.Add(moveToRightItem);

            moveItem.Enabled = !columnsLocked;

            return moveItem;
        }

        /// <summary>
        /// Offers to show the column's value in the preview row when the model supports a preview
        /// column and the column has a model column, is ungrouped and is not already the preview
        /// column.
        /// </summary>
        private DXMenuItem CreateShowPreviewItem(ElrivioGridColumn column, IModelListView model, bool columnsLocked)
        {
            Type memberType = column?.ModelColumn?.ModelMember?.MemberInfo?.MemberType;
            // Reference-type members cannot be shown in the preview row.
            if (memberType == null || typeof(ElrivioBaseObject).IsAssignableFrom(memberType))
            {
                return null;
            }
            if (model is IModelListViewPreviewColumn previewModel && column.ModelColumn != null && column.GroupIndex < 0)
            {
                if (previewModel.PreviewColumnName?.PropertyName != column.FieldName)
                {
                    var previewMenuItem = CreateMenuItem(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_ShowColumnInPreviewActionCaption,
                        "Menu_ShowPreviewColumn",
                        () =>
                        {
                            // The model, the live grid and the hide-preview action's active state
                            // change together; the show and hide items use the same active item
                            // key.
                            previewModel.PreviewColumnName = column.ModelColumn;
                            if (column.View is ElrivioGridView gridview)
                            {
                                gridview.PreviewFieldName = column.FieldName;
                                gridview.OptionsView.ShowPreview = true;
                                gridview.OptionsView.AutoCalcPreviewLineCount = true;
                            }
                            var controller = Frame.GetController<GeneralListViewController>();
                            if (controller != null)
                            {
                                controller.HidePreviewColumnAction.Active.SetItemValue("V nahledovem radku je nejaky sloupec", true);
                            }
                        }
                    );
                    previewMenuItem.Enabled = !columnsLocked;
                    return previewMenuItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Offered whenever the model has a preview column set, whichever column was clicked.
        /// </summary>
        private DXMenuItem CreateHidePreviewItem(IModelListView model, bool columnsLocked)
        {
            if (!(model is IModelListViewPreviewColumn previewModel))
            {
                return null;
            }

            if (previewModel.PreviewColumnName != null)
            {
                var menuItem = CreateMenuItem(
                    LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_HideColumnFromPreviewActionCaption,
                    "Menu_HidePreviewColumn",
                    () =>
                    {
                        previewModel.PreviewColumnName = null;
                        if (this.IsGridListEditor(out IGridListWrapper wrapper) == true && wrapper.GridView != null)
                        {
                            wrapper.GridView.PreviewFieldName = null;
                            wrapper.GridView.OptionsView.ShowPreview = false;
                        }
                        var controller = Frame.GetController<GeneralListViewController>();
                        if (controller != null)
                        {
                            controller.HidePreviewColumnAction.Active.SetItemValue("V nahledovem radku je nejaky sloupec", false);
                        }
                    }
                );
                menuItem.Enabled = !columnsLocked;
                return menuItem;
            }
            return null;
        }

        
        private DXMenuItem CreateUpdateByExpressionItem(ElrivioGridColumn column, IModelListView model)
        {
            // Bulk updating is only offered to system-account users in a list view.
            if (column == null || column.ModelColumn == null || this.ObjectSpace == null || this.ObjectSpace.HasCurrentUserSystemAccount() == false || this.IsListView(out var view) == false)
            {
                return null;
            }

            // The member info is read once, when the menu is built, and used when the item is
            // clicked.
            ElrivioMemberInfo memberInfo = column.ModelColumn?.ModelMember?.MemberInfo?.ToElrivioMemberInfo();
            var menuItem = CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_UpdateByExpressionActionCaption,
                "Menu_UpdateByExpression",
                () =>
                {
                    string caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_EnterExpression;
                    string prompt = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_Expression;
                    // Empty or whitespace input does nothing.
                    string str = XtraInputBox.Show(caption, prompt, null);
                    if (string.IsNullOrWhiteSpace(str) == false)
                    {
                        // Only selected objects that are ElrivioBaseObject are updated.
                        var objects = this.GetSelectedObjects<ElrivioBaseObject>().ToArray();
                        try
                        {
                            // Every selected object is set from the evaluated expression and
                            // committed once; any failure rolls back all of them and rethrows.
                            foreach (var item in objects)
                            {
                                // Each object evaluates the same expression for itself, so the
                                // results can differ from row to row.
                                var val = item.Evaluate(str);
                                // A field member is written directly when present; otherwise the
                                // member's own setter is used.
                                if (memberInfo.FieldMember != null)
                                {
                                    memberInfo.FieldMember.SetValue(item, val);
                                }
                                else
                                {
                                    memberInfo.SetValue(item, val);
                                }
                            }
                            ObjectSpace.CommitChanges();
                        }
                        catch (Exception)
                        {
                            ObjectSpace.Rollback(false);
                            throw;
                        }
                    }
                });
            // The item stays disabled while the object space has unsaved changes, or when the
            // member is neither persistent nor backed by a field.
            menuItem.Enabled = memberInfo != null && !ObjectSpace.IsModified && (memberInfo.IsPersistent || memberInfo.FieldMember != null);
            return menuItem;
        }

        /// <summary>
        /// Wraps a parameterless action as a click handler and sets the item's small image by name.
        /// </summary>
        private static DXMenuItem CreateMenuItem(string caption, string imageName, Action handler)
        {
            DXMenuItem result = new DXMenuItem(caption, delegate (object sender, EventArgs e)
            {
                handler();
            });
            result.ImageOptions.AssignSmallImage(imageName);
            return result;
        }

        /// <summary>
        /// Finds a built-in item by id and sets its image; returns null and changes nothing when
        /// the menu does not hold the item.
        /// </summary>
        private static DXMenuItem AssignSmallImage(GridViewMenu menu, GridStringId menuId, string imageName)
        {
            DXMenuItem item = menu.Find(menuId);
            if (item != null)
            {
                item.ImageOptions.AssignSmallImage(imageName);
            }
            return item;
        }

        /// <summary>
        /// Shows the column model's id in a read-only memo, in a dialog owned by the frame template
        /// when that template is an XtraForm.
        /// </summary>
        private DXMenuItem CreateShowIdItem(ElrivioGridColumn column)
        {
            if(column == null || column.ModelColumn == null)
            {
                return null;
            }

            return CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_ShowColumnIdActionCaption,
                "Menu_ShowID",
                () =>
                    {
                        string editId = column.ModelColumn.Id;
                        string caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_ShowColumnId_ColumnId;
                        var idTextEdit = new MemoEdit { ReadOnly = true, Text = editId };
                        idTextEdit.Properties.Padding = new System.Windows.Forms.Padding(5, 10, 5, 10);
                        idTextEdit.Properties.BorderStyle = BorderStyles.NoBorder;
                        // The as cast gives a null owner when the template is not an XtraForm.
                        var args = new XtraDialogArgs(this.Frame.Template as XtraForm, idTextEdit, caption, new[] { DialogResult.OK }, 0);
                        args.Showing += (sender, e) =>
                        {
                            e.MessageBoxForm.MinimumSize = new Size(280, 150);
                        };
                        XtraDialog.Show(args);
                    }
                );
        }

        /// <summary>
        /// Toggles column auto width in both the model and the live grid; the image shows the state
        /// at the time the menu opened.
        /// </summary>
        private DXMenuItem CreateAutoColumnWidth(IModelListView model, bool columnsLocked)
        {
            if (this.IsGridListEditor(out var wrapper) == false || model is not IElrivioModelListView edfmodel || wrapper.GridView == null)
            {
                return null;
            }

            DXMenuItem result = CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_EnableColumnAutoWidthActionCaption,
                edfmodel.IsColumnAutoWidthEnabled ? "Menu_ColumnAutoWidthEnabled" : "Menu_ColumnAutoWidthDisabled",
                () =>
                {
                    // The click flips the model flag and copies the new value onto the live grid
                    // option.
                    if (edfmodel.IsColumnAutoWidthEnabled)
                    {
                        edfmodel.IsColumnAutoWidthEnabled = false;
                        wrapper.GridView.OptionsView.ColumnAutoWidth = false;
                    }
                    else
                    {
                        edfmodel.IsColumnAutoWidthEnabled = true;
                        wrapper.GridView.OptionsView.ColumnAutoWidth = true;
                    }
                });

            result.Enabled = !columnsLocked;

            return result;
        }

        /// <summary>
        /// Reuses the list view controller's add-custom-column popup action, opening its popup view
        /// and dialog controller in a new modal window.
        /// </summary>
        private DXMenuItem CreateAddCustomColumn(IModelListView model, bool columnsLocked)
        {
            if (this.IsGridListEditor(out var wrapper) == false || model is not IElrivioModelListView edfmodel || wrapper.GridView == null)
            {
                return null;
            }

            var controller = this.Frame.GetController<GeneralListViewController>();
            if (controller == null)
            {
                return null;
            }

            DXMenuItem result = CreateMenuItem(controller.AddCustomColumnAction.Caption, "Menu_AddCustomColumn", () =>
            {
                CustomizePopupWindowParamsEventArgs args = controller.AddCustomColumnAction.GetPopupWindowParams();
                ShowViewParameters showViewParameters = new ShowViewParameters(args.View) { Context = args.Context };
                showViewParameters.Controllers.Add(args.DialogController);
                showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                this.Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(this.Frame, controller.AddCustomColumnAction));
            });

            // While the action is disabled, its evaluated tooltip is shown on the menu item;
            // otherwise the tooltip is cleared.
            result.Enabled = !columnsLocked && controller.AddCustomColumnAction.Enabled;
            if (controller.AddCustomColumnAction.Enabled == false)
            {
                result.SuperTip = WinActionManager.GetActionManagerInstance().EvaluateToolTip(controller.AddCustomColumnAction);
            }
            else
            {
                result.SuperTip = null;
            }

            return result;
        }

        private DXMenuItem CreateRemoveColumnsToTheRight(GridColumn column, DXMenuItem hideColumnItem)
        {
            // Needs an ungrouped column of an ElrivioGridView and a visible built-in hide item.
            if (column == null || column.View is not ElrivioGridView gridView || column.GroupIndex >= 0 || hideColumnItem == null || hideColumnItem.Visible == false)
            {
                return null;
            }

            DXMenuItem result = CreateMenuItem(
                LocalizationResource.VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_RemoveColumnsToTheRight,
                "Menu_RemoveColumnsToTheRight",
                () =>
                {
                    // Example: visible columns A, B, C, D with B clicked hide C and D, and B stays
                    // visible.
                    bool hidingStarted = false;
                    // A copy of the visible columns is looped over, since hiding columns changes
                    // the live collection; only columns after the clicked one are hidden.
                    foreach (GridColumn item in gridView.VisibleColumns.ToArray())
                    {
                        if (hidingStarted)
                        {
                            item.Visible = false;
                        }
                        if (column == item)
                        {
                            hidingStarted = true;
                        }
                    }
                });

            // This item follows the enabled state of the built-in hide-column item.
            result.Enabled = hideColumnItem.Enabled;

            return result;
        }

        #endregion
    }
}
